/*
 * Runs the game's "Level 1" through the engine host and checks what the player sees and hears:
 * lights, sounds, animation states, materials, gizmos and GUI drawings. Each test starts from
 * TestHost, moves characters with held keys or by setting their position, advances simulated time
 * through EngineHost, then reads back object state and the host's logs of sounds, gizmos and
 * drawings. The static helpers at the top wrap these steps: timed key holds, walking to an x,
 * listing the playing animation states and counting logged plays of a clip.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PresentationTests
{
	/// <summary>
	/// Holds a key for the given simulated time and releases it, then runs two more frames so the
	/// effects of the release are applied before the caller asserts.
	/// </summary>
	static void Hold(KeyCode key, float seconds) {
		EngineHost.Hold(key, true);
		EngineHost.Seconds(seconds);
		EngineHost.Hold(key, false);
		EngineHost.Frames(2);
	}

	/// <summary>
	/// Picks A when the target lies left of the character and D otherwise, then holds it until the
	/// character reaches or passes x. The loop stops after 300 frames so a blocked character cannot
	/// hang the test, and the final 0.2 s lets the character settle.
	/// </summary>
	static void WalkTo(CharacterLogic c, float x) {
		KeyCode key = x < c.transform.position.x ? KeyCode.A : KeyCode.D;
		EngineHost.Hold(key, true);
		for (int i = 0; i < 300 && (key == KeyCode.A ? c.transform.position.x > x : c.transform.position.x < x); i++) EngineHost.Frame();
		EngineHost.Hold(key, false);
		EngineHost.Seconds(0.2f);
	}

	/// <summary>
	/// Names of the playing animation states in the order the animation reports them; the asserts
	/// below read index 0 as facing, 1 as offset and 2 as the main motion.
	/// </summary>
	static string[] Playing(CharacterLogic c) { return c.animation.PlayingStates.Select(s => s.name).ToArray(); }

	/// <summary>
	/// Log entries end in ": clip" or ": clip (one shot)", so this counts exact plays of one clip
	/// from any object. "snow yell" does not count "snow yell sad", because the suffix must match.
	/// </summary>
	static int Heard(string sound) { return EngineHost.Sounds.Count(s => s.EndsWith(": " + sound) || s.EndsWith(": " + sound + " (one shot)")); }

	/// <summary>
	/// GameObject.Find returns null when no object has the name, so a missing object throws here.
	/// </summary>
	static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

	[Fact]
	public void ScreenshotKeySavesAPictureFlashesAndIgnoresRepeatsWithinTheCooldown() {
		// A throwaway config folder whose user-dirs.dirs points the XDG pictures directory at a
		// fresh Pictures folder, so the test can list the saved picture there; the old
		// XDG_CONFIG_HOME is put back in the finally block.
		string config = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")), pictures = Path.Combine(config, "Pictures");
		Directory.CreateDirectory(pictures);
		File.WriteAllText(Path.Combine(config, "user-dirs.dirs"), "XDG_PICTURES_DIR=\"" + pictures + "\"\n");
		string old = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
		try {
			TestHost.Level();
			Light flash = Find<Light>("Screenshot Taker");
			Assert.Equal(0f, flash.intensity);
			TestHost.Press(KeyCode.C);
			// The cursor is hidden in the frame the picture is taken and shown again one frame
			// later, when the saved path is drawn.
			Assert.True(Cursor.Current.IsHidden);
			string[] shots = Directory.GetFiles(Path.Combine(pictures, "WAY Screenshots"), "Screenshot_*.png");
			Assert.Single(shots);
			EngineHost.Frame();
			Assert.NotNull(TestHost.Drawn("Screenshot saved to " + shots[0]));
			Assert.False(Cursor.Current.IsHidden);
			// The flash starts at intensity 8 and falls to 0 over 0.5 s, while the shutter clip
			// plays.
			Assert.Equal(8f, flash.intensity);
			Assert.Single(EngineHost.Sounds, s => s.StartsWith("Screenshot Taker: camera shutter"));
			Assert.True(flash.audio.isPlaying);
			float stamp = Time.time;
			EngineHost.Seconds(0.1f);
			float t = (Time.time - stamp) / 0.5f;   // down the falloff curve: Hermite with flat ends
			// After about 0.1 s, t is about 0.2 and the curve gives 8 × (0.016 − 0.12 + 1) ≈ 7.17;
			// the measured elapsed time and the 3-digit precision absorb frame timing.
			Assert.Equal(8 * (2 * t * t * t - 3 * t * t + 1), flash.intensity, 3);
			EngineHost.Seconds(0.4f);
			Assert.Equal(0f, flash.intensity);
			Assert.False(flash.audio.isPlaying);   // the 0.4 s shutter is over

			// A press about 1.5 s after the first falls inside the cooldown, so it brings no
			// shutter sound and no flash; a press about 5.5 s after the first is accepted and the
			// count reaches 2.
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
		TestHost.Level();
		GameObject glow = GameObject.Find("Lamp Glow"), lamp = GameObject.Find("Lamp");
		// With nothing selected only icons are drawn, so the glow gets its light icon at its
		// position but no link line.
		EngineHost.DrawGizmos();
		Assert.Contains(EngineHost.Gizmos, g => g.StartsWith("icon:light intensity.png " + glow.transform.position));
		Assert.DoesNotContain(EngineHost.Gizmos, g => g.StartsWith("line " + glow.transform.position));
		// Selecting the glow adds a yellow line from it to the lamp and a sphere of size 2.5
		// around it.
		EngineHost.DrawGizmos(glow);
		Assert.Contains("line " + glow.transform.position + " " + lamp.transform.position + " " + Color.yellow, EngineHost.Gizmos);
		Assert.Contains(EngineHost.Gizmos, g => g.StartsWith("sphere " + glow.transform.position + " " + new Vector3(2.5f, 2.5f, 2.5f)));
		// an action links to the triggers that start it
		GameObject torch = GameObject.Find("Torch"), trigger = GameObject.Find("Torch Area");
		EngineHost.DrawGizmos(torch);
		Assert.Contains(EngineHost.Gizmos, g => g.StartsWith("line " + torch.transform.position + " " + trigger.transform.position));
	}

	[Fact]
	public void MouseToneHumsWhileTheRightButtonDragsAndMusicFadesIn() {
		TestHost.Level();
		AudioSource hum = Find<AudioSource>("Mouse Tone");
		EngineHost.Mouse(100, 100);
		// Pressing the right button without moving does not start the hum; only a drag does.
		EngineHost.MouseButton(1, true);
		EngineHost.Frame();
		Assert.False(hum.isPlaying);
		EngineHost.Mouse(130, 140);
		EngineHost.Frame();
		Assert.True(hum.isPlaying);
		// The first drag step covers 50 pixels from (100,100) to (130,140), giving volume 50 ×
		// 0.03 = 1.5. Pitch is above 1 when the pointer moves up to y 140 and below 1 when it
		// moves down to y 50.
		Assert.Equal(50 * 0.03f, hum.volume, 3);
		Assert.Equal(1.4f, hum.pitch, 3);
		EngineHost.Mouse(130, 50);
		EngineHost.Frame();
		Assert.Equal(1 / 1.5f, hum.pitch, 3);
		EngineHost.MouseButton(1, false);
		EngineHost.Frame();
		Assert.False(hum.isPlaying);
		// Releasing the button stops the hum, and the whole drag logged the hum clip once.
		Assert.Single(EngineHost.Sounds, s => s.StartsWith("Mouse Tone: hum"));

		AudioSource music = Find<AudioSource>("Music");
		Assert.True(music.isPlaying);
		EngineHost.Seconds(2);
		// Music plays from the level's start and is at 0.5–0.6 volume after 2 s of fade-in.
		Assert.InRange(music.volume, 0.5f, 0.6f);
	}

	[Fact]
	public void CharacterAnimationFollowsStandingWalkingJumpingEmotionAndDeath() {
		CharacterLogic snow = TestHost.Level(true);
		Assert.Equal(new[] { "face front", "no offset", "idle" }, Playing(snow));
		EngineHost.Hold(KeyCode.A, true);
		EngineHost.Seconds(0.3f);
		AnimationState run = snow.animation["run"], walk = snow.animation["walk"];
		Assert.Equal(new[] { "move left", "no offset" }, Playing(snow).Take(2));
		// Run and walk blend by horizontal speed. Run weight is clamp01((|vx| − 1) / 4), so a
		// speed of 3 gives 0.5. Walk takes the rest of the weight, and both share one playback
		// speed.
		Assert.Equal(Mathf.Clamp01((Mathf.Abs(snow.CurrentVelocity.x) - 1) / 4), run.weight, 2);
		Assert.Equal(1, run.weight + walk.weight, 3);
		Assert.Equal(run.speed, walk.speed);
		EngineHost.Hold(KeyCode.A, false);
		EngineHost.Seconds(0.5f);
		// After release the main layer goes idle, but the facing layer keeps the last direction
		// until the delay below passes.
		Assert.Equal(new[] { "move left", "no offset", "idle" }, Playing(snow));
		EngineHost.Seconds(2);   // FaceFrontDelay
		Assert.Equal("face front", Playing(snow)[0]);
		snow.Emotioneer.SetEmotionState(EmotionState.Confused);
		EngineHost.Frames(2);
		// An emotion takes the main layer (index 2) in place of idle.
		Assert.Equal("confused", Playing(snow)[2]);
		Hold(KeyCode.W, 0.1f);
		// A jump overrides the emotion, and the emotion returns only after landing, as the next
		// two checks show.
		Assert.Equal("jump_strait", Playing(snow)[2]);
		EngineHost.Seconds(1);
		Assert.Equal("idle", Playing(snow)[2]);   // falling
		EngineHost.Seconds(1);
		Assert.Equal("confused", Playing(snow)[2]);   // landed, still confused
		// Ctrl+Shift+K kills the character, and death takes the main layer.
		EngineHost.Hold(KeyCode.LeftControl, true);
		EngineHost.Hold(KeyCode.LeftShift, true);
		Hold(KeyCode.K, 0.05f);
		Assert.Equal("death", Playing(snow)[2]);
	}

	[Fact]
	public void CharacterSoundsStepOnTheGroundJumpLandAndYellByEmotionAndGesture() {
		CharacterLogic snow = TestHost.Level(true);
		Assert.Equal(1, Heard("snow land"));
		// Only the local character's audio listener is enabled, so Sand's sounds are heard from
		// Snow's position.
		Assert.True(snow.GetComponent<AudioListener>().enabled);
		Assert.False(CharacterLogic.SandCharacter.GetComponent<AudioListener>().enabled);
		Hold(KeyCode.A, 0.45f);
		// A 0.45 s walk on grass logs either grass step clip a few times; the wide 2–20 range
		// allows for frame timing. Sand is standing still and logs no steps.
		Assert.InRange(Heard("step grass 1") + Heard("step grass 2"), 2, 20);
		Assert.Equal(0, EngineHost.Sounds.Count(s => s.StartsWith("Sand(Clone): step")));
		// Snapshot of the whole log size, so any sound while standing fails the next check.
		int steps = EngineHost.Sounds.Count;
		EngineHost.Seconds(1);
		Assert.Equal(steps, EngineHost.Sounds.Count);   // standing still makes no steps
		Hold(KeyCode.W, 0.1f);
		Assert.Equal(1, Heard("snow jump"));
		EngineHost.Seconds(2);
		// The jump's landing adds a second land sound to the one from the level's start.
		Assert.Equal(2, Heard("snow land"));

		// The yell clip depends on emotion (sad) and gesture (arms out), and Heard counts each
		// exact name separately.
		Hold(KeyCode.S, 0.05f);
		Assert.Equal(1, Heard("snow yell"));
		snow.Emotioneer.SetEmotionState(EmotionState.Sad);
		Hold(KeyCode.S, 0.05f);
		Assert.Equal(1, Heard("snow yell sad"));
		// arms out: the right button held beside the character
		Vector3 beside = CameraLogic.LocalCamera.camera.WorldToScreenPoint(snow.transform.position + new Vector3(1.5f, 1.2f, 0));
		EngineHost.Mouse(beside.x, beside.y);
		EngineHost.MouseButton(1, true);
		EngineHost.Frames(3);
		Hold(KeyCode.S, 0.05f);
		EngineHost.MouseButton(1, false);
		Assert.Equal(1, Heard("snow yell arms out"));
		// Three units before the cut scene x the listener volume drops to about half within 1 s.
		snow.transform.position = new Vector3(Scenes.CutSceneX - 3, 0, 0);   // the hush before the end
		EngineHost.Seconds(1);
		Assert.InRange(AudioListener.volume, 0.4f, 0.6f);
	}

	[Fact]
	public void EmotionsSetTheHeadMaterialAndWalkingResetsThem() {
		CharacterLogic snow = TestHost.Level(true);
		Renderer head = snow.transform.Find("Head").renderer;
		// Setting an emotion swaps the head's shared material at once, without waiting a frame.
		snow.Emotioneer.SetEmotionState(EmotionState.Happy);
		Assert.Equal("snow-head-happy", head.sharedMaterial.name);
		Assert.Equal(EmotionState.Happy, snow.Emotioneer.EmotionState);
		// Walking resets the emotion, so the head goes back to neutral.
		Hold(KeyCode.D, 0.1f);
		Assert.Equal("snow-head-neutral", head.sharedMaterial.name);
	}

	[Fact]
	public void TheTorchBurnsWhileACharacterStandsByItAndTheLampGlowsAndFlaresNearby() {
		CharacterLogic snow = TestHost.Level(true);
		Light torch = Find<Light>("Torch Light"), lamp = Find<Light>("Lamp");
		Assert.False(torch.enabled);
		// The lamp's base intensity is 0.5; proximity and flares add to it.
		Assert.Equal(0.5f, lamp.intensity);
		// Standing 0.5 past the torch x lights it, with one light-up, crackle and whoosh each.
		WalkTo(snow, Scenes.TorchX + 0.5f);
		Assert.True(torch.enabled);
		Assert.Equal(1, Heard("torch light up"));
		Assert.True(GameObject.Find("Torch").audio.isPlaying);
		Assert.Equal(1, Heard("fire crackle"));
		Assert.Equal(1, Heard("whoosh"));
		Assert.True(Find<Renderer>("Torch Fire").enabled);
		var seen = new System.Collections.Generic.HashSet<float>();
		// Over 30 frames the torch flickers within 2.5–5 and takes more than three distinct
		// values.
		for (int i = 0; i < 30; i++) { EngineHost.Frame(); Assert.InRange(torch.intensity, 2.5f, 5f); seen.Add(torch.intensity); }
		Assert.True(seen.Count > 3);
		Renderer flame = Find<Renderer>("Torch Flame");
		Assert.True(flame.enabled);
		var frames = new System.Collections.Generic.HashSet<string>();
		for (int i = 0; i < 20; i++) {   // the flame's frames loop every 0.1 s, each blending into the next
			EngineHost.Frame();
			string now = flame.material.mainTexture.name, next = flame.material.GetTexture("_SecondTex").name;
			// Texture names end in a digit 1–3, and the blend target is the next one, wrapping:
			// flame1 gives (1 % 3) + 1 = 2, and flame3 gives (3 % 3) + 1 = 1.
			Assert.Equal("flame" + ((now[5] - '0') % 3 + 1), next);
			frames.Add(now);
		}
		// Twenty frames at 0.1 s per texture cover all three.
		Assert.Equal(3, frames.Count);
		// a yell here, within the lamp's call (3) but outside its glow (2.5), makes it flare after the call's delay
		Assert.InRange((snow.transform.position - GameObject.Find("Lamp Call").transform.position).magnitude, 2.5f, 3);
		Hold(KeyCode.S, 0.05f);
		EngineHost.Seconds(1);
		// The flare adds 3 to the base 0.5.
		Assert.Equal(0.5f + 3, lamp.intensity, 3);
		// Waits out the flare before walking on.
		EngineHost.Seconds(4);

		// nearer the lamp it brightens: distance d gives 0.5 + Hermite(0, 1.5, 1 - (d - 1) / 1.5)
		WalkTo(snow, Scenes.LampX + 0.8f);
		Assert.False(torch.enabled);
		// For example, d = 1.75 gives f = 1 − 0.75 / 1.5 = 0.5; d ≤ 1 gives f = 1, and d ≥ 2.5
		// gives 0.
		float d = (snow.transform.position - GameObject.Find("Lamp Glow").transform.position).magnitude, f = Mathf.Clamp01(1 - (d - 1) / 1.5f);
		// One frame lets the new distance reach the lamp before the check.
		EngineHost.Frame();
		Assert.Equal(0.5f + Mathfx.Hermite(0, 1.5f, f), lamp.intensity, 3);
		// a yell there makes it flare after the call's delay
		Hold(KeyCode.S, 0.05f);
		EngineHost.Seconds(1);
		Assert.Equal(0.5f + 3, lamp.intensity, 3);
	}

	[Fact]
	public void TheTorchChangesTheLooksOfWhatItLights() {
		CharacterLogic snow = TestHost.Level(true);
		Material sign = Find<Renderer>("Torch Sign").material;
		Renderer glow = Find<Renderer>("Torch Sign Glow"), secret = Find<Renderer>("Secret Path");
		Assert.Equal("sign dark", sign.mainTexture.name);
		Assert.Equal(new Color(0.2f, 0.2f, 0.2f, 1), sign.color);
		Assert.False(glow.enabled);
		Assert.False(secret.enabled);
		// Fog alpha starts at 0.6 and drops to 0.1 in the torch's light.
		Assert.Equal(0.6f, Find<Renderer>("Fog").material.color.a, 3);
		WalkTo(snow, Scenes.TorchX + 0.5f);
		EngineHost.Seconds(0.8f);
		Assert.Equal("sign lit", sign.mainTexture.name);
		Assert.InRange(sign.color.r, 0.5f, 0.8f);   // half way through its 2 s fade to white
		Assert.True(glow.enabled);
		Assert.Equal("blue_round_glow", glow.sharedMaterial.name);
		Assert.True(secret.enabled);
		Assert.Equal(0.1f, Find<Renderer>("Fog").material.color.a, 3);
		// The fog's texture offset moves 0.05 per second of game time, checked to two digits.
		Assert.Equal(0.05f * Time.time, Find<Renderer>("Fog").material.mainTextureOffset.x, 2);   // the fog drifts
		Material mural = Find<Renderer>("Mural").material;
		Assert.Equal("mural dark", mural.mainTexture.name);
		Assert.InRange(mural.GetColor("_Interpolate").a, 0.4f, 0.8f);   // part way through its 2 s
		Material podium = Find<Renderer>("Sand Podium").material;
		Assert.Equal("podium sand", podium.GetTexture("_BlendTex").name);
		// The podium blend factor is Sand's invisibility alpha scale, which is above zero here.
		Assert.Equal(CharacterLogic.SandCharacter.InvisibilityAlphaScale, podium.GetFloat("_BlendFactor"));
		Assert.True(podium.GetFloat("_BlendFactor") > 0);
		Assert.True(Find<AudioSource>("Torch Crackle").isPlaying);

		// 0.6 s walking right, then 3 s so the 2 s fades can finish.
		Hold(KeyCode.D, 0.6f);   // away from the torch: the looks go back
		EngineHost.Seconds(3);
		Assert.Equal("sign dark", sign.mainTexture.name);
		Assert.Equal(new Color(0.2f, 0.2f, 0.2f, 1), sign.color);
		Assert.False(glow.enabled);
		Assert.False(secret.enabled);
		Assert.False(Find<AudioSource>("Torch Crackle").isPlaying);
	}

	[Fact]
	public void PlacementHelpersFollowTheirRulesAndTheTorchEventsPlaceThings() {
		CharacterLogic snow = TestHost.Level(true), sand = CharacterLogic.SandCharacter;
		Transform lantern = GameObject.Find("Lantern").transform, hills = GameObject.Find("Hills").transform;
		// The lantern sits 0.5 right of and 1.2 above Sand.
		Assert.Equal(sand.transform.position + new Vector3(0.5f, 1.2f, 0), lantern.position);
		Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), hills.localScale);
		// The hills are halved and pushed back to z −22.5.
		Assert.Equal(-22.5f, hills.position.z);
		Assert.False(Find<Renderer>("Torch Area").enabled);
		Transform box = GameObject.Find("Box").transform;
		// A box moved off the z = 0 plane is put back on it within one frame.
		box.position += new Vector3(0, 0, 1);
		EngineHost.Frame();
		Assert.Equal(0, box.position.z);
		Assert.Null(GameObject.Find("Moth"));

		WalkTo(snow, Scenes.TorchX + 0.5f);
		// Lighting the torch raises its checkpoint's priority to 1 and spawns a moth.
		Assert.Equal(1, Find<SpawnPoint>("Torch Checkpoint").Priority);
		Assert.NotNull(GameObject.Find("Moth(Clone)"));
		Transform wheel = GameObject.Find("Wheel").transform;
		EngineHost.Seconds(1);
		// The wheel turns to 90° over about 2.5 s; at 1 s it is between 45° and 85°.
		Assert.InRange(wheel.localEulerAngles.z, 45, 85);
		EngineHost.Seconds(1.5f);
		Assert.Equal(90, wheel.localEulerAngles.z, 2);
		snow.transform.position = new Vector3(Scenes.CutSceneX, 0, 0);   // in its cut scene Snow takes no input
		EngineHost.Frames(2);
		Assert.False(snow.GetComponent<CharacterInput>().enabled);
		Hold(KeyCode.A, 0.3f);
		// Holding A for 0.3 s leaves x at the cut scene x to one digit.
		Assert.Equal(Scenes.CutSceneX, snow.transform.position.x, 1);
	}

	[Fact]
	public void CharacterButtonsFadeAwayNearTheEndAndComeBackWhenLeft() {
		CharacterLogic snow = TestHost.Level(true);
		snow.transform.position = new Vector3(Scenes.CutSceneX - 3, 0.1f, 0);
		EngineHost.Seconds(0.5f);
		Assert.InRange(TestHost.Drawn("Happy").Color.a, 0.3f, 0.7f);   // half way through its 1 s fade out
		EngineHost.Seconds(1);
		// 1.5 s after the fade started, the button alpha is 0.
		Assert.Equal(0f, CharacterGUI.Current.CurrentAlpha);
		snow.transform.position = new Vector3(Scenes.SnowSpawnX, 0.1f, 0);
		// Back at Snow's spawn x the buttons return to full alpha within 1.5 s.
		EngineHost.Seconds(1.5f);
		Assert.Equal(1f, TestHost.Drawn("Happy").Color.a);
	}
}
