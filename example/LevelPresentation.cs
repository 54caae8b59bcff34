// The level's presentation, placed as a designer would: music, the torch and its fire, a lamp
// that brightens as the characters come near, the fog and the parallax hills, the screenshot
// camera (key C) and the mouse tone. Blank placeholder art and sounds.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// A placeholder sound of the given length in seconds.
	public static AudioClip Sound(string name, float length = 1) { return new AudioClip(name, length); }

	public static RandomSoundEffect SoundEffect(params string[] clips) {
		return new RandomSoundEffect { Clips = clips.Select(c => Sound(c, 0.5f)).ToArray() };
	}

	static GameObject Shown(string name, Vector3 position, string material, Transform parent = null) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = position;
		go.AddComponent<MeshRenderer>().material = new Material(material);
		return go;
	}

	static T Add<T>(GameObject go, Vector3 position) where T : Component {
		go.transform.position = position;
		return go.AddComponent<T>();
	}

	static partial void AddLevelPresentation() {
		// Music fades in while the level runs.
		GameObject music = new GameObject("Music");
		AudioSource musicSource = music.AddComponent<AudioSource>();
		musicSource.clip = Sound("level music", 120);
		musicSource.loop = true;
		musicSource.volume = 0;
		musicSource.enabled = false;
		AudioVolumeAction musicFade = music.AddComponent<AudioVolumeAction>();
		musicFade.Source = musicSource;
		musicFade.CurrentState = true;
		musicFade.UpTime = 4;

		// The torch lights up while the two characters stand close together.
		GameObject torch = new GameObject("Torch");
		torch.transform.position = new Vector3(6, 2, 0);
		torch.AddComponent<AudioSource>();
		TorchAction torchAction = torch.AddComponent<TorchAction>();
		torchAction.TorchLightUp = Sound("torch light up");
		GameObject torchLight = EngineHost.Child(torch, "Torch Light", new Vector3(0, 1, 0));
		torchLight.AddComponent<Light>().intensity = 3;
		torchLight.AddComponent<FireLightControl>();
		torchLight.light.enabled = false;
		GameObject flame = Shown("Torch Flame", torch.transform.position + Vector3.up, "flame", torch.transform);
		TextureAnimation flameAnimation = flame.AddComponent<TextureAnimation>();
		flameAnimation.Sequence = new TextureSequence { Textures = new[] { Tex("flame1"), Tex("flame2"), Tex("flame3") }, Interval = 0.1f };
		flameAnimation.InterpolateTextures = true;
		flameAnimation.enabled = false;
		flame.renderer.enabled = false;
		GameObject fire = Shown("Torch Fire", torch.transform.position + Vector3.up, "fire", torch.transform);
		fire.AddComponent<AudioSource>();
		fire.AddComponent<FirePlay>().FireStartSound = Sound("fire crackle", 3);
		CharacterProximityTrigger together = Add<CharacterProximityTrigger>(new GameObject("Torch Proximity Trigger"), torch.transform.position);
		together.Proximity = 3;
		together.Actions = new Action[] { torchAction };

		// A lamp whose light grows as a character comes near it.
		GameObject lamp = new GameObject("Lamp");
		lamp.transform.position = new Vector3(-6, 4, -2);
		lamp.AddComponent<Light>().intensity = 0.5f;
		LightLogic lampLogic = lamp.AddComponent<LightLogic>();
		PositionalLightIntensity lampGlow = Add<PositionalLightIntensity>(new GameObject("Lamp Glow"), new Vector3(-6, 1, 0));
		lampGlow.Lights = new[] { lampLogic };
		lampGlow.InnerRadius = 2;
		lampGlow.OuterRadius = 6;
		lampGlow.IntensityToAdd = 1.5f;

		// Fog drifting in front, hills behind at half parallax, a sign kept on the play plane.
		Shown("Fog", new Vector3(0, 0, -3), "fog").AddComponent<FogPlane>().ScrollSpeed = new Vector2(0.05f, 0);
		GameObject hills = Shown("Hills", new Vector3(0, 5, 0), "hills");
		ParallaxHelper parallax = new GameObject("Hills Parallax").AddComponent<ParallaxHelper>();
		parallax.ObjectToAdjust = hills.transform;
		parallax.ParallaxSpeed = 0.5f;
		lamp.AddComponent<LockZAxis>().ZValue = -2;

		// The screenshot camera: key C saves a picture, flashes its light and clicks.
		GameObject camera = new GameObject("Screenshot Taker");
		camera.AddComponent<Light>().intensity = 8;
		camera.AddComponent<AudioSource>().clip = Sound("camera shutter", 0.4f);
		ScreenshotTaker screenshot = camera.AddComponent<ScreenshotTaker>();
		screenshot.CameraFlashLight = camera.light;
		screenshot.LightFalloff = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 0));
		KeyTrigger screenshotKey = camera.AddComponent<KeyTrigger>();
		screenshotKey.Key = KeyCode.C;
		screenshotKey.Actions = new Action[] { screenshot };

		// The mouse tone: dragging with the right button hums.
		GameObject tone = new GameObject("Mouse Tone");
		AudioSource toneSource = tone.AddComponent<AudioSource>();
		toneSource.clip = Sound("hum", 2);
		toneSource.loop = true;
		tone.AddComponent<ToneController>().AudioSource = toneSource;
	}
}

/// What the presentation shows the player under the drawn items: the sounds played since the
/// last print and the lights that are on.
public static class PresentationStatus
{
	static int _printedSounds;

	public static IEnumerable<string> Status() {
		if (_printedSounds > EngineHost.Sounds.Count) _printedSounds = 0;
		List<string> lines = EngineHost.Sounds.Skip(_printedSounds).Select(s => "  sound: " + s).ToList();
		_printedSounds = EngineHost.Sounds.Count;
		foreach (Light light in Object.FindObjectsOfType(typeof(Light)))
			if (light.enabled && light.intensity > 0) lines.Add("  light: " + light.name + " " + light.intensity.ToString("F2"));
		return lines;
	}
}
