/*
 * The colour a level designer marks a trigger with in the editor; nothing reads it in play.
 */
public enum SignifierColor
{
	None
}
