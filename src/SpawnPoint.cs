/*
 * A place where a character can spawn. GameLogic picks the one with the highest Priority for the
 * character; editor spawns count 1000 more, and only when running in the editor.
 */
using UnityEngine;

[AddComponentMenu("Miscellaneous/Spawn Point")]
public class SpawnPoint : BaseScript {
	public WhichCharacter Character;
	public int Priority = 0;
	public bool IsEditorSpawn = false;
}
