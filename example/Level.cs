// The playable level ("Level 1"), built from code as a designer would place it. Each part of the
// level is added by its own file.
using UnityEngine;

public static partial class Scenes
{
	public static void BuildLevel() {
		BuildLevelWorld();
		AddLevelGui();
		AddLevelCameraPieces();
		AddLevelTriggers();
		AddLevelPresentation();
	}

	// GameLogic, the characters, spawn points, ground, platforms, pullables, killers, cameras.
	static void BuildLevelWorld() {
		MainCamera();
	}

	static partial void AddLevelGui();            // LevelGui.cs: CharacterGUI, GameMenu, Cursor, LoadingIcon
	static partial void AddLevelCameraPieces();   // LevelCamera.cs: camera views and events a player meets
	static partial void AddLevelTriggers();       // LevelTriggers.cs: the triggers and actions a player meets
	static partial void AddLevelPresentation();   // LevelPresentation.cs: sounds, looks, lights, helpers
}
