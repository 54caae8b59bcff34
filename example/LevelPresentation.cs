// The level's presentation, placed as a designer would: music, footsteps and yells, the torch and
// what its light changes, a lamp that brightens as the characters come near and flares at a yell,
// Sand's lantern, the fog and the parallax hills, the hush before the end, the lamps of the
// passthrough platform and the box plate, the screenshot camera (key C) and the mouse tone. Blank
// placeholder art and sounds.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// A placeholder sound of the given length in seconds.
	static AudioClip Clip(string name, float length = 1) { return new AudioClip(name, length); }

	static GameObject Shown(string name, Vector3 position, string material, Transform parent = null) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = position;
		go.AddComponent<MeshRenderer>().material = new Material(material);
		return go;
	}

	public const float TorchX = -4, LampX = -6;

	static AnimationEvent Step(float time) { return new AnimationEvent { time = time, functionName = "PlayFootstepSound" }; }

	static partial void AddLevelPresentation() {
		// Music fades in while the level runs.
		GameObject music = new GameObject("Music");
		AudioSource musicSource = music.AddComponent<AudioSource>();
		musicSource.clip = Clip("level music", 120);
		musicSource.loop = true;
		musicSource.volume = 0;
		musicSource.enabled = false;
		AudioVolumeAction musicFade = music.AddComponent<AudioVolumeAction>();
		musicFade.Source = musicSource;
		musicFade.CurrentState = true;
		musicFade.UpTime = 4;

		// Fog drifting in front; it thins while the torch burns.
		GameObject fogPlane = Shown("Fog", new Vector3(0, 0, -3), "fog");
		fogPlane.AddComponent<FogPlane>().ScrollSpeed = new Vector2(0.05f, 0);
		AlphaAction fog = fogPlane.AddComponent<AlphaAction>();
		fog.OnAlpha = 0.1f;
		fog.OffAlpha = 0.6f;

		// The torch lights up while a character stands by it, and with it the sign, its glow, the
		// mural, the podium, the wheel, a moth, a hidden path, and a checkpoint for Snow.
		GameObject torch = new GameObject("Torch");
		torch.transform.position = new Vector3(TorchX, 2, 0);
		torch.AddComponent<AudioSource>();
		TorchAction torchAction = torch.AddComponent<TorchAction>();
		torchAction.TorchLightUp = Clip("torch light up");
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
		fire.AddComponent<FirePlay>().FireStartSound = Clip("fire crackle", 3);

		GameObject sign = Shown("Torch Sign", new Vector3(TorchX - 1, 3, 0.5f), "sign");
		ColorAction signColor = sign.AddComponent<ColorAction>();
		signColor.OffColor = new Color(0.2f, 0.2f, 0.2f, 1);
		signColor.FadeInTime = 2;
		TextureSwapAction signFace = sign.AddComponent<TextureSwapAction>();
		sign.renderer.material.mainTexture = Tex("sign dark");
		signFace.SwapTexture = Tex("sign lit");
		GameObject signGlow = Shown("Torch Sign Glow", sign.transform.position, "glow", sign.transform);
		signGlow.AddComponent<AudioSource>();
		GlowAction glow = signGlow.AddComponent<GlowAction>();
		glow.AudioClip = Clip("glow hum");
		RotationEventAction wheel = Shown("Wheel", new Vector3(TorchX + 1, 3, 0.5f), "wheel").AddComponent<RotationEventAction>();
		wheel.EndRotation = new Vector3(0, 0, 90);
		wheel.Duration = 2;
		GameObject moth = Shown("Moth", torch.transform.position + new Vector3(0, 1.5f, 0), "moth");
		moth.AddComponent<NetworkView>();	// each copy gets the view id the server allocates
		SpawnAction mothSpawn = SceneView(new GameObject("Moth Spawner").AddComponent<SpawnAction>());
		mothSpawn.ObjectToSpawn = moth;
		mothSpawn.Repeats = false;
		GameObject secret = Shown("Secret Path", new Vector3(TorchX - 2, 1, 0), "secret path");
		secret.AddComponent<VisibilityAction>();
		secret.GetComponent<VisibilityController>().ShowToWho = WhichCharacter.Sand;	// Sand's path: the torch reveals it to Snow
		GameObject checkpoint = new GameObject("Torch Checkpoint");
		checkpoint.transform.position = torch.transform.position;
		SpawnPoint point = checkpoint.AddComponent<SpawnPoint>();
		point.Character = WhichCharacter.Snow;
		point.Priority = -5;
		MaxSpawnPriorityAction claim = checkpoint.AddComponent<MaxSpawnPriorityAction>();
		MixpanelEventAction reached = checkpoint.AddComponent<MixpanelEventAction>();
		reached.EventName = "checkpoint_torch";
		reached.Character = WhichCharacter.Snow;
		reached.SendCharacterProperty = reached.SetEventCheckpoint = true;

		GameObject crackle = EngineHost.Child(torch, "Torch Crackle", Vector3.zero);
		AudioSource crackleSource = crackle.AddComponent<AudioSource>();
		crackleSource.clip = Clip("fire loop", 2);
		crackleSource.loop = true;
		ContinuousAudioAction crackling = crackle.AddComponent<ContinuousAudioAction>();
		crackling.AudioSource = crackleSource;
		AudioEventAction whoosh = crackle.AddComponent<AudioEventAction>();
		whoosh.AudioSource = torch.audio;
		whoosh.SoundEffect = new RandomSoundEffect { Clips = new[] { Clip("whoosh", 0.5f) } };
		GameObject mural = Shown("Mural", new Vector3(TorchX, 4, 1), "mural");
		InterpolateTextureEventAction muralFade = mural.AddComponent<InterpolateTextureEventAction>();
		muralFade.FromTex = Tex("mural dark");
		muralFade.ToTex = Tex("mural lit");
		muralFade.Duration = 2;
		muralFade.Repeats = false;
		PodiumAction podium = Shown("Sand Podium", new Vector3(TorchX + 1, 0.25f, 0), "podium").AddComponent<PodiumAction>();
		podium.RendererToBlend = podium.renderer;
		podium.CharacterToReveal = WhichCharacter.Sand;
		podium.SandTexture = Tex("podium sand");
		podium.SnowTexture = Tex("podium snow");
		podium.gameObject.AddComponent<BoxCollider>().size = new Vector3(1, 0.5f, 4);
		podium.collider.isTrigger = true;
		podium.gameObject.AddComponent<AudioSource>();
		podium.gameObject.AddComponent<PodiumSound>().CollisionSoundEffect = new[] { Clip("podium step", 0.3f) };

		GameObject area = Shown("Torch Area", new Vector3(TorchX, 1.5f, 0), "trigger area");
		area.AddComponent<HideOnAwake>();
		area.AddComponent<BoxCollider>().size = new Vector3(2, 3, 4);
		area.collider.isTrigger = true;
		CollisionTrigger byTorch = area.AddComponent<CollisionTrigger>();
		byTorch.LayerMask = (1 << SnowLayer) | (1 << SandLayer);
		byTorch.Actions = new Action[] { torchAction, signColor, signFace, glow, wheel, mothSpawn, secret.GetComponent<VisibilityAction>(), claim, reached,
			crackling, whoosh, muralFade, podium, fog };

		// A lantern Sand carries.
		AttachToCharacter lantern = Shown("Lantern", Vector3.zero, "lantern").AddComponent<AttachToCharacter>();
		lantern.ParentCharacter = WhichCharacter.Sand;
		lantern.LocalPosition = new Vector3(0.5f, 1.2f, 0);
		lantern.gameObject.AddComponent<NetworkOwner>().DesiredOwner = WhichCharacter.Sand;	// its view goes to whoever plays Sand

		// A lamp whose light grows as a character comes near it.
		GameObject lamp = new GameObject("Lamp");
		lamp.transform.position = new Vector3(LampX, 4, -2);
		lamp.AddComponent<Light>().intensity = 0.5f;
		LightLogic lampLogic = lamp.AddComponent<LightLogic>();
		PositionalLightIntensity lampGlow = Place("Lamp Glow", new Vector3(LampX, 1, 0)).gameObject.AddComponent<PositionalLightIntensity>();
		lampGlow.Lights = new[] { lampLogic };
		lampGlow.InnerRadius = 1;
		lampGlow.OuterRadius = 2.5f;
		lampGlow.IntensityToAdd = 1.5f;

		// Yelling by the lamp makes it flare for a while.
		LightIntensityAction flare = lamp.AddComponent<LightIntensityAction>();
		flare.Light = lampLogic;
		flare.IntensityToAdd = 3;
		flare.FadeUpTime = 0.5f;
		CallTrigger call = Place("Lamp Call", lampGlow.transform.position).gameObject.AddComponent<CallTrigger>();
		call.BothCharacters = true;
		call.Duration = 3;
		call.Actions = new Action[] { flare };

		// Before the cut scenes the whole sound and the character buttons fade away, and come back when left.
		GameObject hush = new GameObject("Ending Hush");
		hush.transform.position = new Vector3(CutSceneX - 3, 1.5f, 0);
		hush.AddComponent<BoxCollider>().size = new Vector3(2, 3, 4);
		hush.collider.isTrigger = true;
		GlobalAudioFadeAction fadeAll = hush.AddComponent<GlobalAudioFadeAction>();
		fadeAll.CharacterMatters = false;
		fadeAll.DownTime = 2;
		GuiAlphaAction fadeButtons = hush.AddComponent<GuiAlphaAction>();
		fadeButtons.CurrentState = true;
		fadeButtons.Mode = StateChangeAction.StateChangeMode.HoldInverse;
		CollisionTrigger nearEnd = hush.AddComponent<CollisionTrigger>();
		nearEnd.LayerMask = (1 << SnowLayer) | (1 << SandLayer);
		nearEnd.Actions = new Action[] { fadeAll, fadeButtons };

		// A character reaching its cut scene stops taking input while the screen fades.
		foreach (CutScene cut in new[] { WhichCharacter.Snow, WhichCharacter.Sand }.Select(w => GameObject.Find(w + " Cut Scene").GetComponent<CutScene>())) {
			CharacterInputEnableAction freeze = EngineHost.Child(cut.gameObject, cut.WhoseCut + " Freeze", Vector3.zero).AddComponent<CharacterInputEnableAction>();
			freeze.CharacterToEnable = cut.WhoseCut;
			freeze.CurrentState = true;
			freeze.Mode = StateChangeAction.StateChangeMode.HoldInverse;
			cut.Actions = cut.Actions.Concat(new Action[] { freeze }).ToArray();
		}

		// A lamp over the passthrough platform lit while someone stands on it, and one at the raised
		// platform's foot lit while the box rests on the plate there (the characters don't count).
		GameObject.Find("Passthrough Platform").GetComponent<PlatformPassthrough>().Actions = new Action[] { TriggerLamp("Passthrough Lamp", new Vector3(PassthroughX, 5, 0)) };
		GameObject plate = Box("Box Plate", new Vector3(PlatformX - 2.5f, 0.25f, 0), new Vector3(2, 0.5f, 4));
		plate.collider.isTrigger = true;
		CollisionTrigger boxOnPlate = plate.AddComponent<CollisionTrigger>();
		boxOnPlate.SpecificObjectsOnly = new[] { GameObject.Find("Box") };
		boxOnPlate.Actions = new Action[] { TriggerLamp("Box Plate Lamp", new Vector3(PlatformX - 2.5f, 1, 0)) };

		// Footsteps on the ground, and the characters' clips step twice a cycle.
		GameObject.Find("Ground").AddComponent<FootstepSound>().Sound = new RandomSoundEffect { Clips = new[] { Clip("step grass 1", 0.2f), Clip("step grass 2", 0.2f) } };
		foreach (WhichCharacter which in new[] { WhichCharacter.Snow, WhichCharacter.Sand }) {
			GameObject prefab = CharacterPrefab(which);
			foreach (string clip in new[] { "walk", "run" })
				prefab.animation[clip].clip.events = new[] { Step(0.25f), Step(0.75f) };
			// Yells for the gestures: pointing, waving, arms out, head down.
			string n = which == WhichCharacter.Snow ? "snow" : "sand";
			CharacterAudio audio = prefab.GetComponent<CharacterAudio>();
			foreach (CharacterAudio.YellSet set in new[] { audio.HumanNeutral, audio.HumanHappy, audio.HumanConfused, audio.HumanSad }) {
				set.Point = Sound(n + " yell point"); set.Wave = Sound(n + " yell wave");
				set.Armsout = Sound(n + " yell arms out"); set.Headdown = Sound(n + " yell head down");
			}
		}

		// Hills behind at half parallax, the box kept on the play plane.
		GameObject hills = Shown("Hills", new Vector3(0, 5, 0), "hills");
		ParallaxHelper parallax = new GameObject("Hills Parallax").AddComponent<ParallaxHelper>();
		parallax.ObjectToAdjust = hills.transform;
		parallax.ParallaxSpeed = 0.5f;
		GameObject.Find("Box").AddComponent<LockZAxis>();

		// The screenshot camera: key C saves a picture, flashes its light and clicks.
		GameObject camera = new GameObject("Screenshot Taker");
		camera.AddComponent<Light>().intensity = 8;
		camera.AddComponent<AudioSource>().clip = Clip("camera shutter", 0.4f);
		ScreenshotTaker screenshot = camera.AddComponent<ScreenshotTaker>();
		screenshot.CameraFlashLight = camera.light;
		screenshot.LightFalloff = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 0));
		KeyTrigger screenshotKey = camera.AddComponent<KeyTrigger>();
		screenshotKey.Key = KeyCode.C;
		screenshotKey.Actions = new Action[] { screenshot };

		// The mouse tone: dragging with the right button hums.
		GameObject tone = new GameObject("Mouse Tone");
		AudioSource toneSource = tone.AddComponent<AudioSource>();
		toneSource.clip = Clip("hum", 2);
		toneSource.loop = true;
		tone.AddComponent<ToneController>().AudioSource = toneSource;
	}
}

/// What the presentation shows the player, and the editor's gizmos for a level designer.
/// the player under the drawn items: the sounds played since the
/// last print and the lights that are on.
public static class PresentationStatus
{
	static int _printedSounds;

	public static IEnumerable<string> Status() {
		if (_printedSounds > EngineHost.Sounds.Count) _printedSounds = 0;
		List<string> lines = EngineHost.Sounds.Skip(_printedSounds).Select(s => "  sound: " + s).ToList();
		_printedSounds = EngineHost.Sounds.Count;
		foreach (CharacterLogic c in new[] { CharacterLogic.SnowCharacter, CharacterLogic.SandCharacter })
			if (c != null && c.animation != null)
				lines.Add("  " + c.WhichCharacterIsThis + " plays " + string.Join(", ", c.animation.PlayingStates.Select(a => a.name))
					+ (c.Emotioneer != null ? "; feels " + c.Emotioneer.EmotionState : ""));
		foreach (Light light in Object.FindObjectsOfType(typeof(Light)))
			if (light.enabled && light.intensity > 0) lines.Add("  light: " + light.name + " " + light.intensity.ToString("F2"));
		return lines;
	}

	[Command("gizmos", "gizmos [NAME...]: draw the scene's gizmos as the editor does, the named objects selected")]
	static void DrawGizmos(string[] names) {
		EngineHost.DrawGizmos(names.Select(n => GameObject.Find(n)).Where(g => g != null).ToArray());
		foreach (string g in EngineHost.Gizmos) System.Console.WriteLine("  gizmo: " + g);
	}

	[Command("show", "show NAME: the named object and its children as a renderer shows them (material, renderer on, rotation, scale, volume)")]
	static void Show(string[] name) {
		GameObject go = GameObject.Find(string.Join(" ", name));
		if (go == null) System.Console.WriteLine("no object named \"" + string.Join(" ", name) + "\"");
		else Show(go.transform, "  ");
	}

	static void Show(Transform t, string indent) {
		Renderer r = t.renderer;
		Material m = r == null ? null : r.material;
		Vector3 e = t.eulerAngles, s = t.localScale;
		string line = indent + t.name + ":" + (m == null ? "" : string.Format(CultureInfo.InvariantCulture, " material {0} colour ({1:F2}, {2:F2}, {3:F2}) alpha {4:F2} texture {5},",
				m.name, m.color.r, m.color.g, m.color.b, m.color.a, m.mainTexture == null ? "none" : m.mainTexture.name))
			+ (r == null ? "" : " renderer " + (r.enabled && t.gameObject.active ? "on," : "off,"))
			+ string.Format(CultureInfo.InvariantCulture, " rotation ({0:F0}, {1:F0}, {2:F0}) scale ({3:F2}, {4:F2}, {5:F2})", e.x, e.y, e.z, s.x, s.y, s.z)
			+ (t.audio == null ? "" : ", volume " + t.audio.volume.ToString("F2", CultureInfo.InvariantCulture));
		System.Console.WriteLine(line);
		foreach (Transform child in t) Show(child, indent + "  ");
	}
}
