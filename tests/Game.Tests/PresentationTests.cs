using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PresentationTests
{
	// Level 1 as the host program builds it, with a cursor for the screenshot to hide.
	static void StartLevel() {
		TestHost.Start(false);
		EngineHost.LoadScene(Scenes.Level);
		if (Cursor.Current == null) new GameObject("Cursor").AddComponent<Cursor>();
		EngineHost.Frame();
	}

	static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

	[Fact]
	public void ScreenshotKeySavesAPictureFlashesAndIgnoresRepeatsWithinTheCooldown() {
		string config = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")), pictures = Path.Combine(config, "Pictures");
		Directory.CreateDirectory(pictures);
		File.WriteAllText(Path.Combine(config, "user-dirs.dirs"), "XDG_PICTURES_DIR=\"" + pictures + "\"\n");
		string old = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
		try {
			StartLevel();
			Light flash = Find<Light>("Screenshot Taker");
			Assert.Equal(0f, flash.intensity);
			TestHost.Press(KeyCode.C);
			Assert.True(Cursor.Current.IsHidden);
			string[] shots = Directory.GetFiles(Path.Combine(pictures, "WAY Screenshots"), "Screenshot_*.png");
			Assert.Single(shots);
			EngineHost.Frame();
			Assert.NotNull(TestHost.Drawn("Screenshot saved to " + shots[0]));
			Assert.False(Cursor.Current.IsHidden);
			Assert.Equal(8f, flash.intensity);
			Assert.Single(EngineHost.Sounds, s => s.StartsWith("Screenshot Taker: camera shutter"));
			EngineHost.Seconds(0.25f);
			Assert.InRange(flash.intensity, 3.9f, 4.1f);   // half way down the falloff curve
			EngineHost.Seconds(0.5f);
			Assert.Equal(0f, flash.intensity);

			EngineHost.Seconds(1);
			TestHost.Press(KeyCode.C);
			EngineHost.Frames(2);
			Assert.Single(EngineHost.Sounds, s => s.StartsWith("Screenshot Taker"));
			Assert.Equal(0f, flash.intensity);
			EngineHost.Seconds(4);
			TestHost.Press(KeyCode.C);
			EngineHost.Frames(2);
			Assert.Equal(2, EngineHost.Sounds.Count(s => s.StartsWith("Screenshot Taker")));
		} finally {
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", old);
		}
	}

	[Fact]
	public void GizmosOfEveryObjectAndTheSelectedOnesLinks() {
		StartLevel();
		GameObject glow = GameObject.Find("Lamp Glow"), lamp = GameObject.Find("Lamp");
		EngineHost.DrawGizmos();
		Assert.Contains(EngineHost.Gizmos, g => g.StartsWith("icon:light intensity.png " + glow.transform.position));
		Assert.DoesNotContain(EngineHost.Gizmos, g => g.StartsWith("line "));
		EngineHost.DrawGizmos(glow);
		Assert.Contains("line " + glow.transform.position + " " + lamp.transform.position + " " + Color.yellow, EngineHost.Gizmos);
		Assert.Contains(EngineHost.Gizmos, g => g.StartsWith("sphere " + glow.transform.position + " (6"));
		// an action links to the triggers that start it
		GameObject torch = GameObject.Find("Torch"), trigger = GameObject.Find("Torch Proximity Trigger");
		EngineHost.DrawGizmos(torch);
		Assert.Contains(EngineHost.Gizmos, g => g.StartsWith("line " + torch.transform.position + " " + trigger.transform.position));
	}

	[Fact]
	public void MouseToneHumsWhileTheRightButtonDragsAndMusicFadesIn() {
		StartLevel();
		AudioSource hum = Find<AudioSource>("Mouse Tone");
		EngineHost.Mouse(100, 100);
		EngineHost.MouseButton(1, true);
		EngineHost.Frame();
		Assert.False(hum.isPlaying);
		EngineHost.Mouse(130, 140);
		EngineHost.Frame();
		Assert.True(hum.isPlaying);
		Assert.Equal(50 * 0.03f, hum.volume, 3);
		Assert.Equal(1.4f, hum.pitch, 3);
		EngineHost.Mouse(130, 50);
		EngineHost.Frame();
		Assert.Equal(1 / 1.5f, hum.pitch, 3);
		EngineHost.MouseButton(1, false);
		EngineHost.Frame();
		Assert.False(hum.isPlaying);
		Assert.Single(EngineHost.Sounds, s => s.StartsWith("Mouse Tone: hum"));

		AudioSource music = Find<AudioSource>("Music");
		Assert.True(music.isPlaying);
		EngineHost.Seconds(2);
		Assert.InRange(music.volume, 0.5f, 0.6f);
	}
}
