/*
 * Builds small scenes inside a TestHost.Scene lambda, which assigns the created components to
 * locals that the test reads afterwards. The test then steps frames with key holds or Until and
 * checks action states as digit strings or the RPCs sent. Key triggers feed the actions, and the
 * helpers add one component per new object at an x and set its mode and start state. The last
 * three tests load the real level and check its scripted lamps, platform and lantern through the
 * same helpers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// Triggers and actions: the rules the level's scripting rests on, in small scenes built
/// as the host builds one (objects wake after the builder returns, in the order they were made).
public class TriggerTests
{
	/// <summary>
	/// Each call makes a new object at (x, 0, 0), so components share an object only when a test
	/// adds them to one.
	/// </summary>
	static T Add<T>(string name, float x = 0) where T : Component {
		GameObject go = new GameObject(name);
		go.transform.position = new Vector3(x, 0, 0);
		return go.AddComponent<T>();
	}

	/// <summary>
	/// A trigger on one key with the given actions; tests may also set the actions later inside the
	/// builder.
	/// </summary>
	static KeyTrigger Key(KeyCode key, params Action[] actions) {
		KeyTrigger t = Add<KeyTrigger>("Key " + key);
		t.Key = key;
		t.Actions = actions;
		return t;
	}

	/// <summary>
	/// The start state is set before the scene wakes, so the action begins in it.
	/// </summary>
	static T State<T>(string name, StateChangeAction.StateChangeMode mode = StateChangeAction.StateChangeMode.Hold, bool on = false) where T : StateChangeAction {
		T a = Add<T>(name);
		a.Mode = mode;
		a.CurrentState = on;
		return a;
	}

	static CharacterLogic Character(WhichCharacter which, float x) {
		CharacterLogic c = Add<CharacterLogic>(which.ToString(), x);
		c.WhichCharacterIsThis = which;
		return c;
	}

	/// <summary>
	/// Hold sets the key and runs one frame, so each change is seen before the next assert; Press
	/// is one down frame, then one up frame.
	/// </summary>
	static void Hold(KeyCode key, bool held) { EngineHost.Hold(key, held); EngineHost.Frame(); }
	static void Press(KeyCode key) { Hold(key, true); Hold(key, false); }
	/// <summary>
	/// The 1e-4 margin stops float rounding in the summed frame times from running one frame past
	/// the target.
	/// </summary>
	static void Until(float time) { while (Time.time < time - 1e-4f) EngineHost.Frame(); }
	/// <summary>
	/// One digit per action in the given order, "1" meaning on; "011" means only the second and
	/// third are on.
	/// </summary>
	static string States(params StateChangeAction[] actions) { return string.Concat(actions.Select(a => a.CurrentState ? "1" : "0")); }

	static List<string> SentRpcs(NetworkViewID? view = null) {
		// Each RPC is formatted as "Name(arg, arg) Mode"; a view id narrows the list to one
		// network view.
		return EngineHost.NetSent.Where(m => m.Kind == "RPC" && (view == null || m.View == view)).Select(m => m.Name + "(" + string.Join(", ", m.Args) + ") " + m.Mode).ToList();
	}

	/// <summary>
	/// Counts DoEvent calls to show how often an event fired.
	/// </summary>
	class CountingEvent : EventAction
	{
		public int Count;
		public override void DoEvent() { Count++; }
	}

	[Fact]
	public void SeveralTriggersCombineByAndOrXor() {
		StateChangeAction and = null, or = null, xor = null;
		TestHost.Scene(() => {
			KeyTrigger a = Key(KeyCode.Alpha1), b = Key(KeyCode.Alpha2);
			and = State<StateChangeAction>("And");
			and.LogicalCombine = BaseAction.LogicalCombineMode.And;
			or = State<StateChangeAction>("Or");
			xor = State<StateChangeAction>("Xor");
			xor.LogicalCombine = BaseAction.LogicalCombineMode.Xor;
			a.Actions = b.Actions = new Action[] { and, or, xor };
		});
		Hold(KeyCode.Alpha1, true);
		// With only key 1 held, And needs both keys, Or needs one, and Xor needs exactly one,
		// giving "011". With both held the result is "110".
		Assert.Equal("011", States(and, or, xor));
		Hold(KeyCode.Alpha2, true);
		Assert.Equal("110", States(and, or, xor));
		Hold(KeyCode.Alpha1, false);
		Assert.Equal("011", States(and, or, xor));
		Hold(KeyCode.Alpha2, false);
		Assert.Equal("000", States(and, or, xor));
	}

	[Fact]
	public void EachStateChangeModeFollowsEnterAndExit() {
		// Each mode gets its own action on one key, in enum order.
		var modes = (StateChangeAction.StateChangeMode[])System.Enum.GetValues(typeof(StateChangeAction.StateChangeMode));
		StateChangeAction[] actions = null;
		TestHost.Scene(() => {
			KeyTrigger key = Key(KeyCode.Alpha1);
			// EnterOff, ExitOff and HoldInverse start on, the others off.
			actions = modes.Select(m => State<StateChangeAction>(m.ToString(), m, m.ToString().EndsWith("Off") || m.ToString().EndsWith("Inverse"))).ToArray();
			key.Actions = actions;
		});
		var seen = new List<string>();
		for (int i = 0; i < 2; i++) {
			Hold(KeyCode.Alpha1, true);
			seen.Add(States(actions));
			Hold(KeyCode.Alpha1, false);
			seen.Add(States(actions));
		}
		// EnterOn, EnterOff, EnterToggle, ExitOn, ExitOff, ExitToggle, Hold, HoldInverse
		Assert.Equal(new[] { "10101010", "10110101", "10010110", "10010001" }, seen);
	}

	[Fact]
	public void EventsFireOnEnterOrExitOnceOrRepeating() {
		CountingEvent enter = null, once = null, exit = null;
		TestHost.Scene(() => {
			KeyTrigger key = Key(KeyCode.Alpha1);
			enter = Add<CountingEvent>("Enter");
			once = Add<CountingEvent>("Once");
			once.Repeats = false;
			exit = Add<CountingEvent>("Exit");
			exit.Mode = EventAction.EventMode.Exit;
			key.Actions = new Action[] { enter, once, exit };
		});
		Hold(KeyCode.Alpha1, true);
		// One entry fires both enter events. The once event then stays at 1 however often the key
		// is pressed, and the exit event counts each release.
		Assert.Equal(new[] { 1, 1, 0 }, new[] { enter.Count, once.Count, exit.Count });
		Hold(KeyCode.Alpha1, false);
		Press(KeyCode.Alpha1);
		Assert.Equal(new[] { 2, 1, 2 }, new[] { enter.Count, once.Count, exit.Count });
	}

	[Fact]
	public void NetworkSensitiveActionsGoThroughOneRpcFromTheOwnerAndResetRestoresTheInitialState() {
		EnableAction other = null, door = null, peers = null;
		TestHost.Scene(() => {
			KeyTrigger a = Key(KeyCode.Alpha1), b = Key(KeyCode.Alpha2);
			ResetAction reset = Add<ResetAction>("Reset");
			Key(KeyCode.R, reset);
			other = Add<NetworkView>("Ours").gameObject.AddComponent<EnableAction>();
			door = other.gameObject.AddComponent<EnableAction>();
			door.NetworkActionID = 2;
			door.Mode = StateChangeAction.StateChangeMode.EnterOn;
			peers = Add<NetworkView>("Theirs").gameObject.AddComponent<EnableAction>();
			other.IsNetworkSensitive = door.IsNetworkSensitive = peers.IsNetworkSensitive = true;
			a.Actions = new Action[] { door, peers };
			b.Actions = new Action[] { door };
			reset.ActionsToReset = new Action[] { door };
		});
		// A server with one joined player; peers then gets a view id owned by that player.
		Network.InitializeServer(1, 25000, false);
		EngineHost.PlayerJoins();
		peers.networkView.viewID = EngineHost.PeerViewID();
		Hold(KeyCode.Alpha1, true);
		// Only door sends an RPC, carrying its action id 2. Peers belongs to the joined player,
		// and nothing triggers other.
		Assert.Equal(new[] { "OnGameTriggerEnterRPC(EnableAction, 2) All" }, SentRpcs());
		// The peer's action waits for its owner's RPC.
		Assert.Equal("010", States(other, door, peers));
		// Delivering the owner's enter RPC with action id 0 turns peers on after one frame.
		EngineHost.DeliverRpc(peers.networkView.viewID, "OnGameTriggerEnterRPC", "EnableAction", 0);
		EngineHost.Frame();
		Assert.Equal("011", States(other, door, peers));
		Press(KeyCode.R);
		// Resetting door sends its own RPC to all and turns the door off.
		Assert.Equal("ResetActionRPC(EnableAction, 2) All", SentRpcs().Last());
		Assert.Equal("0", States(door));
		// The reset forgot the held trigger, so the other trigger turns the door on again.
		Hold(KeyCode.Alpha2, true);
		Assert.Equal("1", States(door));
	}

	[Fact]
	public void TriggerActionRunsOtherTriggersThatEnableComponentsAndActivateObjects() {
		BaseTrigger inner = null;
		KeyTrigger lamp = null;
		GameObject children = null, root = null, rootChild = null;
		TestHost.Scene(() => {
			inner = Add<BaseTrigger>("Inner");
			TriggerAction run = State<TriggerAction>("Run");
			run.TriggersToControl = new[] { inner };
			Key(KeyCode.Alpha1, run);
			lamp = Add<KeyTrigger>("Lamp");
			lamp.enabled = false;
			EnableAction enable = State<EnableAction>("Enable");
			enable.TargetComponent = lamp;
			ActiveAction childrenOnly = State<ActiveAction>("Children Only");
			// The children are activated, but the action's own object is left as it is, so it is
			// still active after release.
			childrenOnly.DontActivateRoot = true;
			children = EngineHost.Child(childrenOnly.gameObject, "Child", Vector3.zero);
			EngineHost.Child(children, "Grandchild", Vector3.zero);
			ActiveAction rootOnly = State<ActiveAction>("Root Only");
			// Only the root toggles, and its child keeps its own active flag, so rootChild stays
			// active after release.
			rootOnly.ActivateRecursively = false;
			root = rootOnly.gameObject;
			rootChild = EngineHost.Child(root, "Root Child", Vector3.zero);
			inner.Actions = new Action[] { enable, childrenOnly, rootOnly };
		});
		EngineHost.Frame();
		// After one frame every target starts off: the lamp disabled, the children and the root
		// inactive.
		Assert.False(lamp.enabled || children.active || children.transform.Find("Grandchild").gameObject.active || root.active);
		Hold(KeyCode.Alpha1, true);
		Assert.True(inner.IsStarted && lamp.enabled && children.active && children.transform.Find("Grandchild").gameObject.active);
		Assert.True(root.active && rootChild.active);
		Hold(KeyCode.Alpha1, false);
		Assert.False(inner.IsStarted || lamp.enabled || children.active || root.active);
		Assert.True(children.transform.parent.gameObject.active && rootChild.active);
	}

	[Fact]
	public void LoopingSequenceEntersEachStepInTurnAndWraps() {
		StateChangeAction[] steps = null;
		TestHost.Scene(() => {
			SequenceTrigger sequence = Add<SequenceTrigger>("Sequence");
			steps = new[] { State<StateChangeAction>("Step 0"), State<StateChangeAction>("Step 1"), State<StateChangeAction>("Step 2") };
			// Each step holds its action for 1 s. With auto start and loop, the steps enter at 0,
			// 1 and 2 s and wrap at 3 s.
			sequence.Sequence = steps.Select(s => new SequenceTrigger.SequencedAction { Actions = new Action[] { s }, TimeToNext = 1 }).ToArray();
			sequence.StartAutomatically = true;
			sequence.Loop = true;
		});
		var seen = new List<string>();
		foreach (float t in new[] { 0.5f, 1.5f, 2.5f, 3.5f, 4.5f }) {
			Until(t);
			seen.Add(States(steps));
		}
		// Sampled half way into each second; at 3.5 s the sequence has wrapped back to step 0.
		Assert.Equal(new[] { "100", "010", "001", "100", "010" }, seen);
	}

	[Fact]
	public void SequenceStoppedAfterEachStepAdvancesOneStepPerEvent() {
		StateChangeAction[] steps = null;
		SequenceStateAction state = null;
		TestHost.Scene(() => {
			SequenceEventAction next = Add<SequenceEventAction>("Sequence");
			SequenceTrigger sequence = next.GetComponent<SequenceTrigger>();
			state = next.gameObject.AddComponent<SequenceStateAction>();
			Key(KeyCode.Alpha1, next);
			var toggle = StateChangeAction.StateChangeMode.EnterToggle;
			steps = new[] { State<StateChangeAction>("Step 0", toggle), State<StateChangeAction>("Step 1", toggle), State<StateChangeAction>("Step 2", toggle) };
			sequence.Sequence = steps.Select(s => new SequenceTrigger.SequencedAction { Actions = new Action[] { s }, TimeToNext = 1 }).ToArray();
			sequence.StopAfterEach = true;
			sequence.Mode = SequenceTrigger.SequenceMode.EnterExitWait;
		});
		// Step 0 is entered as the scene starts; each event moves on one step after its TimeToNext.
		Press(KeyCode.Alpha1);
		// The state action is on while a step is pending and off once the sequence has stopped
		// after it.
		Assert.True(state.CurrentState);
		Assert.Equal("100", States(steps));
		Until(1.5f);
		Assert.False(state.CurrentState);
		Assert.Equal("110", States(steps));
		Until(3f);
		// Stopped after step 1, nothing changes without another event.
		Assert.Equal("110", States(steps));
		Press(KeyCode.Alpha1);
		Assert.Equal("110", States(steps));
		Until(4.5f);
		Assert.Equal("111", States(steps));
	}

	[Fact]
	public void KeyframedObjectLoopsOnServerTimePausesResumesAndStopsAtChosenKeyframe() {
		KeyframedObject platform = null;
		StateChangeAction[] atKeyframe = null;
		TestHost.Scene(() => {
			Add<NetworkTime>("Network Time");
			KeyTrigger run = Key(KeyCode.Alpha1);
			platform = State<KeyframedObject>("Platform");
			platform.TriggerStopMode = KeyframedObject.StopMode.AtNextKeyFrame;
			KeyframedObject marker = Add<KeyframedObject>("Keyframe 1", 2);
			// The marker is only a keyframe, at x 2, and serves as the platform's next pose.
			marker.IsKeyframe = true;
			platform.NextKeyFrame = marker;
			run.Actions = new Action[] { platform };
			KeyframeTrigger follow = platform.gameObject.AddComponent<KeyframeTrigger>();
			atKeyframe = new[] { State<StateChangeAction>("At 0"), State<StateChangeAction>("At 1") };
			follow.KeyframeActions = atKeyframe;
		});
		// Off at the start: it waits at its own pose whatever the stop mode.
		Until(0.5f);
		Assert.Equal(0f, platform.transform.position.x);
		Assert.Equal("10", States(atKeyframe));
		Hold(KeyCode.Alpha1, true);
		Until(1f);
		Assert.InRange(platform.transform.position.x, 0.9f, 1f);
		// Stopped at the next keyframe, it runs on to keyframe 1 (x 2) and stops as it turns back.
		Hold(KeyCode.Alpha1, false);
		Until(2.5f);
		Assert.Equal(2f, platform.transform.position.x, 1);
		Assert.Equal("01", States(atKeyframe));
		platform.TriggerStopMode = KeyframedObject.StopMode.Immediate;
		Hold(KeyCode.Alpha1, true);
		Until(3f);
		Hold(KeyCode.Alpha1, false);
		// Immediate stop freezes the platform where it is on release.
		float paused = platform.transform.position.x;
		Assert.InRange(paused, 0.9f, 1.1f);
		Until(4f);
		Assert.Equal(paused, platform.transform.position.x);
		// Resumed, it carries on from the pose it had; stopped at the first keyframe, it runs back to x 0.
		platform.TriggerStopMode = KeyframedObject.StopMode.AtFirstKeyFrame;
		Hold(KeyCode.Alpha1, true);
		Until(4.25f);
		// Resumed, it moves back toward x 0 by 0.4–0.5 in a quarter second.
		Assert.InRange(paused - platform.transform.position.x, 0.4f, 0.5f);
		Hold(KeyCode.Alpha1, false);
		Until(5.5f);
		Assert.Equal(0f, platform.transform.position.x, 1);
		Assert.Equal("10", States(atKeyframe));
	}

	[Fact]
	public void MovingObjectTravelsToAndFromItsDestinationInTheTimesSet() {
		MovingObject lift = null;
		TestHost.Scene(() => {
			Character(WhichCharacter.Sand, -10);
			Character(WhichCharacter.Snow, -12);
			GameObject scaled = new GameObject("Scaled Parent");
			// Under a parent scaled by 2, the lift's world x still ends at 4.
			scaled.transform.localScale = new Vector3(2, 2, 2);
			lift = EngineHost.Child(scaled, "Lift", Vector3.zero).AddComponent<MovingObject>();
			lift.Offset = new Vector3(4, 0, 0);
			lift.TimeToDestination = 2;
			lift.TimeToOrigin = 1;
			Key(KeyCode.Alpha1, lift);
		});
		Hold(KeyCode.Alpha1, true);
		Until(1f);
		// The outward trip takes 2 s, so at 1 s the lift is half way, at x ≈ 2.
		Assert.InRange(lift.transform.position.x, 1.9f, 2f);
		Assert.True(lift.IsMoving());
		Until(2.1f);
		Assert.Equal(4f, lift.transform.position.x, 3);
		Hold(KeyCode.Alpha1, false);
		// The way back takes 1 s: released near 2.1 s, the lift is half way at 2.6 s and home by
		// 3.2 s.
		Until(2.6f);
		Assert.InRange(lift.transform.position.x, 1.9f, 2.1f);
		Until(3.2f);
		Assert.Equal(0f, lift.transform.position.x, 3);
	}

	[Fact]
	public void RandomIntervalTriggerFiresWithinItsIntervalAndStateWatchFollowsAState() {
		CountingEvent tick = null;
		StateChangeAction watched = null, follower = null;
		TestHost.Scene(() => {
			RandomIntervalTrigger random = Add<RandomIntervalTrigger>("Random");
			// Equal min and max fix the interval at 0.5 s, so by 1.6 s it has fired at 0.5, 1.0
			// and 1.5 s: three ticks.
			random.RandomIntervalMin = random.RandomIntervalMax = 0.5f;
			random.Actions = new Action[] { tick = Add<CountingEvent>("Tick") };
			watched = State<StateChangeAction>("Watched");
			Key(KeyCode.Alpha1, watched);
			StateWatchTrigger watch = Add<StateWatchTrigger>("Watch");
			watch.StateToWatch = watched;
			watch.Actions = new Action[] { follower = State<StateChangeAction>("Follower") };
			Character(WhichCharacter.Sand, 0);
			Character(WhichCharacter.Snow, 2);
		});
		Until(1.6f);
		Assert.Equal(3, tick.Count);
		Hold(KeyCode.Alpha1, true);
		// The watch trigger copies the watched state into follower within the same frame.
		Assert.True(follower.CurrentState);
		Hold(KeyCode.Alpha1, false);
		Assert.False(follower.CurrentState);
	}

	static void Place(CharacterLogic character, float x) { character.transform.position = new Vector3(x, 0, 0); }
	/// <summary>
	/// A lamp counts as lit while an object named with " Light" after the lamp's name exists.
	/// </summary>
	static bool Lit(string lamp) { return GameObject.Find(lamp + " Light") != null; }
	/// <summary>
	/// Holds S for two frames, then releases it.
	/// </summary>
	static void Yell() {
		EngineHost.Press(KeyCode.S);
		EngineHost.Frames(2);
		EngineHost.Release(KeyCode.S);
	}

	[Fact]
	public void LevelLanternStartsAndStopsOnceThroughOneRpcEachToThePartner() {
		TestHost.Level(true, partner: true);
		// Snow yells one unit left of the call stone. Within 6 s the lantern turns on and off, and
		// each change sends one RPC to all on the lantern's view.
		Place(CharacterLogic.SnowCharacter, Scenes.CallStoneX - 1);
		Yell();
		EngineHost.Seconds(6);
		Assert.Equal(new[] { "OnGameTriggerEnterRPC(ActiveAction, 0) All", "OnGameTriggerExitRPC(ActiveAction, 0) All" },
			SentRpcs(GameObject.Find("Call Lantern").networkView.viewID));
	}

	[Fact]
	public void LevelPathLampsLightInTurnAndTheFloatingPlatformRunsWhileSomeoneIsFarLeft() {
		TestHost.Level(true);
		GameObject floating = GameObject.Find("Floating Platform");
		// With Snow exactly on the path sensor and Sand 4 left of the far-left mark, no lamp
		// lights and the platform floats at 2.2–2.5.
		Place(CharacterLogic.SnowCharacter, Scenes.PathSensorX);
		Place(CharacterLogic.SandCharacter, Scenes.FarLeftX - 4);
		EngineHost.Seconds(1);
		Assert.False(Lit("Path Lamp 1"));
		Assert.InRange(floating.transform.position.y, 2.2f, 2.5f);
		Place(CharacterLogic.SnowCharacter, Scenes.PathSensorX + 0.1f);
		Place(CharacterLogic.SandCharacter, Scenes.FarLeftX + 5);
		// Just past the sensor the lamps light in turn: lamp 1 at 0.75 s, then lamp 3 alone 1 s
		// later.
		EngineHost.Seconds(0.75f);
		Assert.True(Lit("Path Lamp 1") && !Lit("Path Lamp 2"));
		EngineHost.Seconds(1);
		Assert.True(Lit("Path Lamp 3") && !Lit("Path Lamp 1") && !Lit("Path Lamp 2"));
		// It runs on up and back down to its first keyframe, and stays there.
		EngineHost.Seconds(3);
		// The platform's first keyframe is at y ≈ 0.75.
		Assert.Equal(0.75f, floating.transform.position.y, 1);
		EngineHost.Seconds(1);
		Assert.Equal(0.75f, floating.transform.position.y, 1);
	}

	[Fact]
	public void LevelCallStoneLightsTheLanternAfterItsDelayForItsDurationAndTheMeetingLampShowsWhenClose() {
		TestHost.Level(true);
		CharacterLogic snow = CharacterLogic.SnowCharacter, sand = CharacterLogic.SandCharacter;
		Place(snow, Scenes.CallStoneX - 3);
		Place(sand, Scenes.CallStoneX - 4.5f);
		Yell();
		EngineHost.Seconds(1);
		// With Snow 3 left of the stone and Sand 1.5 further left, the yell lights nothing. With
		// Snow at 2.9 and Sand 1.3 further left, the meeting lamp shows within 0.2 s.
		Assert.False(Lit("Call Lantern") || Lit("Meeting Lamp"));
		Place(sand, Scenes.CallStoneX - 4.2f);
		Place(snow, Scenes.CallStoneX - 2.9f);
		Yell();
		EngineHost.Seconds(0.2f);
		Assert.True(Lit("Meeting Lamp") && !Lit("Call Lantern"));
		EngineHost.Seconds(0.2f);
		// The lantern lights 0.2–0.4 s after the yell and goes out 5.2–5.5 s after it.
		Assert.True(Lit("Call Lantern"));
		EngineHost.Seconds(4.8f);
		Assert.True(Lit("Call Lantern"));
		EngineHost.Seconds(0.3f);
		Assert.False(Lit("Call Lantern"));
	}
}
