// The level's scripting a player meets: lamps lighting the way to the platform, a call
// stone and its lantern, a floating platform that runs while someone is at the far left (lamps at
// its keyframes), a circuit with a lamp and an owl that runs while both are there, the lift's
// beacon, a call that lifts the shaded hollow's darkness, and a light that shows when the two
// characters meet.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	// Where the scripted pieces stand (x): the path sensor and its lamps, the call stone, the floating platform and its sensors.
	public const float PathSensorX = 8, CallStoneX = 19.5f, FloatingPlatformX = -22, FarLeftX = -16;

	static partial void AddLevelTriggers() {
		LevelTriggerStatus.Lamps.Clear();
		// Snow walking past the sensor lights the lamps toward the platform, one after the other.
		SequenceEventAction lightPath = new GameObject("Path Lights").AddComponent<SequenceEventAction>();
		lightPath.transform.position = new Vector3(PathSensorX, 3, 0);
		SequenceTrigger path = lightPath.GetComponent<SequenceTrigger>();
		// Step 0, entered as the level starts, is the dark one.
		path.Sequence = Enumerable.Range(0, 4).Select(i => new SequenceTrigger.SequencedAction {
			Actions = i == 0 ? new Action[0] : new Action[] { TriggerLamp("Path Lamp " + i, new Vector3(PathSensorX + i, 3, 0)) }, TimeToNext = 0.5f }).ToArray();
		CharacterPositionTrigger pathSensor = new GameObject("Path Sensor").AddComponent<CharacterPositionTrigger>();
		pathSensor.transform.position = new Vector3(PathSensorX, 0, 0);
		pathSensor.CharacterToCheck = WhichCharacter.Snow;
		pathSensor.XAxisSuccess = CharacterPositionTrigger.AxisCheckMode.GreaterThen;
		pathSensor.Actions = new Action[] { lightPath };

		// Calling near the stone lights its lantern for a while, on both machines through one RPC.
		CallTrigger stone = new GameObject("Call Stone").AddComponent<CallTrigger>();
		stone.transform.position = new Vector3(CallStoneX, 0.5f, 0);
		stone.BothCharacters = true;
		ActiveAction lantern = TriggerLamp("Call Lantern", new Vector3(CallStoneX, 3, 0));
		lantern.IsNetworkSensitive = true;
		SceneView(lantern);
		stone.Actions = new Action[] { lantern };

		// A platform floats up and down while either character is at the far left, and settles at its foot when they leave.
		CharacterPositionTrigger snowLeft = FarLeftSensor(WhichCharacter.Snow), sandLeft = FarLeftSensor(WhichCharacter.Sand);
		GameObject floating = Box("Floating Platform", new Vector3(FloatingPlatformX, 0.75f, 0), new Vector3(3, 0.5f, 4));
		KeyframedObject platform = SceneView(floating.AddComponent<KeyframedObject>());
		platform.TimeToNext = 2;
		platform.TriggerStopMode = KeyframedObject.StopMode.AtFirstKeyFrame;
		GameObject top = new GameObject("Floating Platform Top");
		top.transform.position = new Vector3(FloatingPlatformX, 4, 0);
		platform.NextKeyFrame = top.AddComponent<KeyframedObject>();
		platform.NextKeyFrame.IsKeyframe = true;
		platform.NextKeyFrame.TimeToNext = 2;

		// With both at the far left at once (And), the far-left circuit runs: its lamp lights and the
		// owl is woken (enabled), to call at random times.
		BaseTrigger circuit = new GameObject("Far Left Circuit").AddComponent<BaseTrigger>();
		TriggerAction bothLeft = new GameObject("Both Far Left").AddComponent<TriggerAction>();
		bothLeft.LogicalCombine = BaseAction.LogicalCombineMode.And;
		bothLeft.TriggersToControl = new[] { circuit };
		snowLeft.Actions = sandLeft.Actions = new Action[] { platform, bothLeft };
		GameObject owl = Place("Owl", new Vector3(FarLeftX, 5, 0)).gameObject;
		AudioEventAction hoot = owl.AddComponent<AudioEventAction>();
		hoot.AudioSource = owl.AddComponent<AudioSource>();
		hoot.SoundEffect = new RandomSoundEffect { Clips = new[] { Clip("owl hoot", 0.5f) } };
		RandomIntervalTrigger owlCalls = owl.AddComponent<RandomIntervalTrigger>();
		owlCalls.Actions = new Action[] { hoot };
		EnableAction wake = owl.AddComponent<EnableAction>();
		wake.TargetComponent = owlCalls;
		circuit.Actions = new Action[] { TriggerLamp("Far Left Lamp", new Vector3(FarLeftX, 4, 0)), wake };
		// A lamp at each of the floating platform's keyframes lights once the platform has passed it.
		platform.gameObject.AddComponent<KeyframeTrigger>().KeyframeActions = new Action[] {
			TriggerLamp("Floating Foot Lamp", new Vector3(FloatingPlatformX + 2, 1, 0)), TriggerLamp("Floating Top Lamp", new Vector3(FloatingPlatformX + 2, 4, 0)) };

		// The lift's beacon beeps while the lift is called up: a watch on the lift's state runs a looping sequence.
		MovingObject lift = GameObject.Find("Lift").GetComponent<MovingObject>();
		GameObject beacon = Place("Lift Beacon", new Vector3(LiftX, 4, 0)).gameObject;
		AudioEventAction beep = beacon.AddComponent<AudioEventAction>();
		beep.AudioSource = beacon.AddComponent<AudioSource>();
		beep.SoundEffect = new RandomSoundEffect { Clips = new[] { Clip("beacon beep", 0.2f) } };
		SequenceStateAction beeping = beacon.AddComponent<SequenceStateAction>();
		SequenceTrigger beeps = beacon.GetComponent<SequenceTrigger>();
		beeps.Loop = true;
		// Step 0, entered as the level starts, is the quiet one.
		beeps.Sequence = new[] { new Action[0], new Action[] { beep } }.Select(step => new SequenceTrigger.SequencedAction { Actions = step, TimeToNext = 0.5f }).ToArray();
		StateWatchTrigger liftWatch = beacon.AddComponent<StateWatchTrigger>();
		liftWatch.StateToWatch = lift;
		liftWatch.Actions = new Action[] { beeping };

		// A call in the shaded hollow resets its darkness: Snow's view clears while Snow is still in it.
		CallTrigger shadeCall = new GameObject("Shade Call").AddComponent<CallTrigger>();
		shadeCall.transform.position = GameObject.Find("Shade").transform.position;
		shadeCall.Character = WhichCharacter.Snow;
		ResetAction lighten = shadeCall.gameObject.AddComponent<ResetAction>();
		lighten.ActionsToReset = new Action[] { GameObject.Find("Snow Camera").GetComponent<FadeEffectAction>() };
		shadeCall.Actions = new Action[] { lighten };

		// A light between the two when they stand together.
		CharacterProximityTrigger meeting = new GameObject("Meeting").AddComponent<CharacterProximityTrigger>();
		meeting.Proximity = 1.5f;
		meeting.Actions = new Action[] { TriggerLamp("Meeting Lamp", Vector3.zero) };
	}

	// A lamp: its light (a child) is lit while the lamp's state is on.
	static ActiveAction TriggerLamp(string name, Vector3 position) {
		ActiveAction lamp = new GameObject(name).AddComponent<ActiveAction>();
		lamp.transform.position = position;
		lamp.DontActivateRoot = true;
		EngineHost.Child(lamp.gameObject, name + " Light", Vector3.zero).AddComponent<Light>();
		LevelTriggerStatus.Lamps.Add(lamp);
		return lamp;
	}

	static CharacterPositionTrigger FarLeftSensor(WhichCharacter which) {
		CharacterPositionTrigger sensor = new GameObject(which + " Far Left Sensor").AddComponent<CharacterPositionTrigger>();
		sensor.PositionType = CharacterPositionTrigger.CharacterPositionType.Point;
		sensor.Point = new Vector3(FarLeftX, 0, 0);
		sensor.CharacterToCheck = which;
		sensor.XAxisSuccess = CharacterPositionTrigger.AxisCheckMode.LessThan;
		return sensor;
	}
}

public static class LevelTriggerStatus
{
	internal static readonly List<ActiveAction> Lamps = new List<ActiveAction>();

	/// The lit lamps and the floating platform (for the host program's screen).
	public static IEnumerable<string> Status() {
		if (Application.loadedLevelName != Scenes.Level) yield break;
		string[] lit = Lamps.Where(l => l != null && l.CurrentState).Select(l => l.name).ToArray();
		yield return "  Lit: " + (lit.Length > 0 ? string.Join(", ", lit) : "none");
		GameObject floating = GameObject.Find("Floating Platform");
		if (floating != null) yield return string.Format(CultureInfo.InvariantCulture, "  Floating Platform: at y {0:F2}", floating.transform.position.y);
	}
}
