using System.Linq;
using UnityEngine;
using Xunit;

/// The level (J16–J20) through the host program's "Level 1" and its character prefabs.
public class LevelTests
{
	// Loads the level as the network menu would, with a cursor as the level's GUI places one.
	static void StartLevel(bool editor = false) {
		TestHost.Start();
		EngineHost.IsEditor = editor;
		EngineHost.LoadScene(Scenes.Level);
		if (Object.FindObjectOfType(typeof(Cursor)) == null) new GameObject("Cursor").AddComponent<Cursor>();
		EngineHost.Frames(2);
	}

	static CharacterLogic Snow { get { return CharacterLogic.SnowCharacter; } }
	static CharacterLogic Sand { get { return CharacterLogic.SandCharacter; } }

	static void Hold(KeyCode key, float seconds) {
		EngineHost.Press(key);
		EngineHost.Seconds(seconds);
		EngineHost.Release(key);
	}

	[Fact]
	public void LevelStartSpawnsTheLocalCharacterAndPSpawnsTheOther() {
		StartLevel();
		Assert.True(Network.isServer);
		Assert.Equal(new Vector3(Scenes.SnowSpawnX, 0, 0), Snow.transform.position);
		Assert.Null(Sand);
		Assert.Equal("level_loaded Level 1", MixpanelEventAction.LastCheckpoint);
		TestHost.Press(KeyCode.P);
		Assert.Equal(Scenes.SandSpawnX, Sand.transform.position.x);
		TestHost.Press(KeyCode.O);
		Assert.Same(Sand, CharacterLogic.LocalCharacter);
	}

	[Fact]
	public void WalkingRightThenBrakingThenJumping() {
		StartLevel();
		TestHost.Press(KeyCode.P);
		Sand.transform.position = new Vector3(20, 0, 0);
		Hold(KeyCode.D, 0.5f);
		float walked = Snow.transform.position.x;
		Assert.InRange(walked, 1.5f, 2.5f);
		Assert.Equal(CharacterAnimator.AnimationState.MovingRight, Snow.CharacterAnimator.State);
		EngineHost.Seconds(0.5f);
		Assert.InRange(Snow.transform.position.x - walked, 0.05f, 0.5f);
		Assert.Equal(0, Snow.CurrentVelocity.x, 2);
		Hold(KeyCode.W, 0.1f);
		EngineHost.Seconds(0.4f);
		Assert.InRange(Snow.transform.position.y, 2, 3.5f);
		EngineHost.Seconds(1.5f);
		Assert.Equal(0, Snow.transform.position.y, 3);
		Assert.Contains(EngineHost.Sounds, s => s.Contains("snow land"));
	}
}
