using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Starts each test from a clean engine with the host program's scenes and a fresh prefs folder.
public static class TestHost
{
	public static void Start(bool loadFirstScene = true, bool development = true) {
		Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
		EngineHost.Reset();
		EngineHost.DevelopmentBuild = development;
		Scenes.RegisterAll();
		if (loadFirstScene) EngineHost.LoadFirstScene();
	}

	/// A scene the test builds, loaded as the host loads one (objects wake after the builder returns).
	public static void Scene(System.Action build) {
		Start(false);
		EngineHost.RegisterScene("Test", build);
		EngineHost.LoadScene("Test");
	}

	/// "Level 1" as the host program builds it (in the editor, or with a partner joined to our server first);
	/// `before` runs before its first frame; with both, P (a development build) spawns the other character
	/// and both land. Returns the local character (Snow).
	public static CharacterLogic Level(bool both = false, bool editor = false, bool partner = false, System.Action before = null) {
		Start();
		EngineHost.IsEditor = editor;
		if (partner) {
			Network.InitializeServer(1, 25000, false);
			EngineHost.PlayerJoins();
		}
		EngineHost.LoadScene(Scenes.Level);
		if (before != null) before();
		EngineHost.Frame();
		if (both) {
			Press(KeyCode.P);
			EngineHost.Seconds(1);
		}
		return CharacterLogic.LocalCharacter;
	}

	public static DrawnItem Drawn(string textOrTexture) {
		return EngineHost.Drawn.FirstOrDefault(d => d.Text == textOrTexture || d.Texture == textOrTexture);
	}

	/// A left click on a GUI position (origin top-left), one frame down and one up.
	public static void Click(float x, float y) {
		EngineHost.Mouse(x, Screen.height - y);
		EngineHost.MouseButton(0, true);
		EngineHost.Frame();
		EngineHost.MouseButton(0, false);
		EngineHost.Frame();
	}

	public static void Click(string text) {
		DrawnItem item = Drawn(text);
		Assert.True(item != null, "nothing drawn with text " + text);
		Click(item.Rect.x + item.Rect.width / 2, item.Rect.y + item.Rect.height / 2);
	}

	public static void Press(KeyCode key) {
		EngineHost.Press(key);
		EngineHost.Frame();
		EngineHost.Release(key);
	}
}
