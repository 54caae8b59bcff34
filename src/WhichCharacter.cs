/*
 * The two playable characters; Snow and Sand index GameLogic's two-slot arrays, None is neither.
 */
public enum WhichCharacter
{
	Snow = 0,
	Sand = 1,
	None = 2
}
