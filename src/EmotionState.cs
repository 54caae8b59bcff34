/*
 * The emotions a character can show; sent over the network as an int.
 */
public enum EmotionState
{
	Neutral = 0,
	Happy = 1,
	Confused = 2,
	Sad = 3
}
