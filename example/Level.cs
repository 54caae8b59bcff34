// The playable level ("Level 1"), built from code as a designer would place it. Each part of the
// level is added by its own file.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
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

	// The characters' layers: cut scenes and triggers can tell them apart by layer.
	public const int SnowLayer = 8, SandLayer = 9;
	// Where the level's pieces stand (x): spawn points, the box, the killer, the platforms, the cannon, the exit, the cut scenes.
	public const float SnowSpawnX = 0, SandSpawnX = 2, BoxX = 6, KillerX = -8, PlatformX = 12, PassthroughX = 16, LiftX = -14, CannonX = -26, ExitX = -29, CutSceneX = 24;

	static readonly Dictionary<WhichCharacter, GameObject> _characterPrefabs = new Dictionary<WhichCharacter, GameObject>();

	/// The character prefab (an asset, outside the scene) for Snow or Sand; made once per engine.
	public static GameObject CharacterPrefab(WhichCharacter which) {
		GameObject prefab;
		if (!_characterPrefabs.TryGetValue(which, out prefab) || prefab == null || prefab.transform.parent != null)
			_characterPrefabs[which] = prefab = BuildCharacterPrefab(which);
		return prefab;
	}

	// GameLogic, the characters, spawn points, ground, platforms, pullables, killers, cameras.
	static void BuildLevelWorld() {
		// The project's script order: every camera logic is listed before the screen rects look for the other camera.
		EngineHost.ExecutionOrder[typeof(CameraLogic)] = -100;
		new GameObject("Network Level Loader").AddComponent<NetworkLevelLoader>();

		GameObject logicObject = new GameObject("Game Logic");
		logicObject.tag = "GameLogic";
		GameLogic logic = logicObject.AddComponent<GameLogic>();
		logic.SnowCharacterPrefab = CharacterPrefab(WhichCharacter.Snow);
		logic.SandCharacterPrefab = CharacterPrefab(WhichCharacter.Sand);
		logic.NextScene = Splash;
		SceneView(new GameObject("Network Time").AddComponent<NetworkTime>());

		LevelCamera(WhichCharacter.Snow);
		LevelCamera(WhichCharacter.Sand);

		Spawn("Snow Spawn", WhichCharacter.Snow, new Vector3(SnowSpawnX, 0, 0), 0, false);
		Spawn("Snow Checkpoint", WhichCharacter.Snow, new Vector3(PlatformX, 2, 0), -1, false);
		Spawn("Snow Editor Spawn", WhichCharacter.Snow, new Vector3(PassthroughX, 0, 0), 0, true);
		Spawn("Sand Spawn", WhichCharacter.Sand, new Vector3(SandSpawnX, 0, 0), 0, false);
		Spawn("Sand Editor Spawn", WhichCharacter.Sand, new Vector3(PassthroughX, 0, 0), 0, true);

		Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(80, 1, 4)).AddComponent<SpecialJumpMode>();
		Box("Wall Left", new Vector3(-30, 5, 0), new Vector3(1, 10, 4));
		Box("Wall Right", new Vector3(30, 5, 0), new Vector3(1, 10, 4));
		Box("Platform", new Vector3(PlatformX, 1.75f, 0), new Vector3(3, 0.5f, 4));
		Box("Passthrough Platform", new Vector3(PassthroughX, 2.75f, 0), new Vector3(3, 0.5f, 4)).AddComponent<PlatformPassthrough>();

		// A lift: standing on it raises it, leaving it lowers it again.
		GameObject lift = Box("Lift", new Vector3(LiftX, 0.25f, 0), new Vector3(3, 0.5f, 4));
		MovingObject mover = lift.AddComponent<MovingObject>();
		mover.Offset = new Vector3(0, 3, 0);
		mover.TimeToDestination = mover.TimeToOrigin = 2;
		GameObject sensor = EngineHost.Child(lift, "Lift Sensor", new Vector3(0, 0.75f, 0));
		sensor.AddComponent<BoxCollider>().size = new Vector3(3, 1, 4);
		sensor.collider.isTrigger = true;
		sensor.AddComponent<CollisionTrigger>().Actions = new Action[] { mover };
		// It clanks as a character steps on and off.
		sensor.AddComponent<AudioSource>();
		sensor.AddComponent<PlatformSound>().CollisionSoundEffect = new[] { new AudioClip("lift clank", 0.5f) };

		// A box to pull by either handle.
		GameObject box = Box("Box", new Vector3(BoxX, 0.5f, 0), new Vector3(1, 1, 1));
		box.AddComponent<Rigidbody>();
		SceneView(box.AddComponent<NetworkRigidbody>());
		Pullable pullable = box.AddComponent<Pullable>();
		PullHandle left = EngineHost.Child(box, "Handle Left", new Vector3(-0.5f, 0, 0)).AddComponent<PullHandle>();
		PullHandle right = EngineHost.Child(box, "Handle Right", new Vector3(0.5f, 0, 0)).AddComponent<PullHandle>();
		foreach (PullHandle handle in new[] { left, right }) { handle.ObjectToMove = pullable; SceneView(handle); }
		pullable.Handles = new[] { left, right };
		MovingSound sound = box.AddComponent<MovingSound>();
		sound.AudioSource = box.AddComponent<AudioSource>();
		sound.AudioSource.clip = new AudioClip("BoxScrape", 1);
		sound.AudioSource.loop = true;

		GameObject killer = Box("Spikes", new Vector3(KillerX, 0.25f, 0), new Vector3(2, 0.5f, 4));
		killer.collider.isTrigger = true;
		killer.AddComponent<Killer>();

		// A cannon over the far left shooting bullets that kill what they touch; only a jump meets them.
		GameObject bullet = EngineHost.Prefab("Bullet");
		bullet.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
		bullet.collider.isTrigger = true;
		bullet.AddComponent<Rigidbody>().useGravity = false;
		bullet.AddComponent<Killer>();
		bullet.AddComponent<KillSelf>().KillTime = 90;
		Projectile cannon = new GameObject("Cannon").AddComponent<Projectile>();
		cannon.transform.position = new Vector3(CannonX, 3, 0);
		cannon.Bullet = bullet;
		cannon.BulletSpeed = 6;
		cannon.Direction = new Vector3(1, 0, 0);
		cannon.PauseTime = 59;
		// A switch under the cannon holds it while someone stands on it, and draws a character that comes near onto it.
		GameObject cannonSwitch = Box("Cannon Switch", new Vector3(CannonX, 0.25f, 0), new Vector3(2, 0.5f, 4));
		cannonSwitch.collider.isTrigger = true;
		cannonSwitch.AddComponent<CollisionTrigger>().Actions = new Action[] { cannon };
		cannonSwitch.AddComponent<CharacterAttractor>();

		// The way out at the far left: either character walking into it ends the level for both.
		GameObject exit = Box("Exit", new Vector3(ExitX, 1.5f, 0), new Vector3(1, 3, 4));
		exit.collider.isTrigger = true;
		exit.AddComponent<CollisionTrigger>().Actions = new Action[] { exit.AddComponent<NextSceneAction>() };

		CutSceneFor(WhichCharacter.Snow, SnowLayer);
		CutSceneFor(WhichCharacter.Sand, SandLayer);
	}

	static partial void AddLevelGui();            // LevelGui.cs: CharacterGUI, GameMenu, Cursor, LoadingIcon
	static partial void AddLevelCameraPieces();   // LevelCamera.cs: camera views and events a player meets
	static partial void AddLevelTriggers();       // LevelTriggers.cs: the triggers and actions a player meets
	static partial void AddLevelPresentation();   // LevelPresentation.cs: sounds, looks, lights, helpers

	static T SceneView<T>(T component) where T : Component {
		if (component.GetComponent<NetworkView>() == null) component.gameObject.AddComponent<NetworkView>();
		return component;
	}

	static GameObject Box(string name, Vector3 position, Vector3 size) {
		GameObject go = new GameObject(name);
		go.transform.position = position;
		go.AddComponent<BoxCollider>().size = size;
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(name);
		return go;
	}

	static void Spawn(string name, WhichCharacter which, Vector3 position, int priority, bool editorOnly) {
		GameObject go = new GameObject(name);
		go.transform.position = position;
		SpawnPoint spawn = go.AddComponent<SpawnPoint>();
		spawn.Character = which;
		spawn.Priority = priority;
		spawn.IsEditorSpawn = editorOnly;
	}

	static void CutSceneFor(WhichCharacter which, int layer) {
		// From CutSceneX - 1 to the right wall: a character whose input it takes can't slide out of it.
		GameObject go = Box(which + " Cut Scene", new Vector3(CutSceneX + 2.5f, 1.5f, 0), new Vector3(7, 3, 4));
		go.collider.isTrigger = true;
		CutScene cut = go.AddComponent<CutScene>();
		cut.WhoseCut = which;
		cut.LayerMask = 1 << layer;
		cut.Actions = new Action[0];
	}

	static void LevelCamera(WhichCharacter which) {
		GameObject go = new GameObject(which + " Camera");
		if (which == WhichCharacter.Snow) go.tag = "MainCamera";
		go.transform.position = new Vector3(which == WhichCharacter.Snow ? SnowSpawnX : SandSpawnX, 3, -12);
		CameraLogic logic = go.AddComponent<CameraLogic>();
		logic.WhichCharacterToTrack = which;
		logic.ZoomedOutOffset = new Vector3(0, 3, -12);
		logic.ZoomedInOffset = new Vector3(0, 1.5f, -5);
		logic.ZoomedOutAngle = new Vector3(8, 0, 0);
		logic.ZoomedInAngle = new Vector3(4, 0, 0);
		logic.ZoomSpeed = 2;
		logic.InterpolateFactors = new Vector3(0.9f, 0.9f, 0.9f);
		logic.MinVerticalDifference = -2;
		logic.MaxVerticalDifference = 2;
		logic.CutSceneColor = Color.black;
		logic.DeathColor = new Color(0.6f, 0, 0, 1);
		logic.WaitBeforeFadeIn = 0.5f;
		ScreenRectAction rect = go.GetComponent<ScreenRectAction>();
		// Snow below, Sand above: CharacterGUI draws Snow's divider on its view's top edge and Sand's on its bottom edge.
		rect.SplitRect = which == WhichCharacter.Snow ? new Rect(0, 0, 1, 0.5f) : new Rect(0, 0.5f, 1, 0.5f);
		SceneView(logic);
	}

	static readonly string[] Clips = { "move left", "move right", "face front", "push left offset", "push right offset", "no offset",
		"run", "walk", "pull box", "push box", "idle", "happy", "confused", "sad", "jump", "jump_strait", "jumpdown", "death" };

	static RandomSoundEffect Sound(string name) {
		return new RandomSoundEffect { Clips = new[] { new AudioClip(name, 0.5f) } };
	}

	// A character as its prefab holds it: logic, input, animation, audio, emotions, puppet rig, looks, death.
	static GameObject BuildCharacterPrefab(WhichCharacter which) {
		string n = which == WhichCharacter.Snow ? "snow" : "sand";
		GameObject root = EngineHost.Prefab(which.ToString());
		root.layer = which == WhichCharacter.Snow ? SnowLayer : SandLayer;

		CharacterLogic logic = root.AddComponent<CharacterLogic>();
		logic.WhichCharacterIsThis = which;
		logic.MoveAcceleration = 0.5f; logic.MoveDrag = 0.9f; logic.BrakeDrag = 0.5f;
		logic.AirMoveAcceleration = 0.3f; logic.AirMoveDrag = 0.9f; logic.AirBrakeDrag = 0.95f;
		logic.JumpVelocity = 7; logic.JumpGravityKickIn = 0.1f; logic.JumpAfterGroundedTime = 0.15f;
		logic.PullReach = new Vector2(1.2f, 1); logic.PullBreakReach = new Vector2(2, 1.5f); logic.ClickPullReach = new Vector2(4, 1);
		CharacterController cc = root.GetComponent<CharacterController>();
		cc.height = 2; cc.radius = 0.4f; cc.center = new Vector3(0, 1, 0);

		GameObject body = EngineHost.Child(root, "Body", new Vector3(0, 1, 0));
		body.AddComponent<MeshRenderer>().sharedMaterial = new Material(n + "normal-body");
		GameObject head = EngineHost.Child(root, "Head", new Vector3(0, 1.8f, 0));
		head.AddComponent<MeshRenderer>().sharedMaterial = new Material(n + "normal-head");
		HeadTilt tilt = head.AddComponent<HeadTilt>();

		Animation animation = root.AddComponent<CharacterAnimator>().animation;
		foreach (string clip in Clips) animation.AddClip(new AnimationClip(n + " " + clip), clip);
		CharacterAnimator animator = root.GetComponent<CharacterAnimator>();
		animator.TurnFadeTime = animator.WalkRunFadeTime = animator.IdleFadeTime = animator.JumpFadeTime = 0.2f;
		animator.PullFadeTime = animator.PushFadeTime = 0.2f;
		animator.FaceFrontDelay = 2; animator.FaceFrontFadeTime = 0.5f;

		Emotioneer emotioneer = root.AddComponent<Emotioneer>();
		emotioneer.CharacterLogic = logic;
		emotioneer.Head = head.renderer;
		emotioneer.HeadMaterialNeutral = new Material(n + "-head-neutral");
		emotioneer.HeadMaterialHappy = new Material(n + "-head-happy");
		emotioneer.HeadMaterialSad = new Material(n + "-head-sad");
		emotioneer.HeadMaterialConfused = new Material(n + "-head-confused");

		Puppeteer puppeteer = BuildRig(root, logic, tilt, n);

		CharacterAudio audio = root.AddComponent<CharacterAudio>();
		audio.Animator = animator; audio.Emotioneer = emotioneer; audio.Character = logic; audio.Puppeteer = puppeteer;
		audio.AudioListener = root.AddComponent<AudioListener>();
		audio.AudioSource = root.AddComponent<AudioSource>();
		audio.Jump = Sound(n + " jump"); audio.Land = Sound(n + " land");
		audio.HumanNeutral = new CharacterAudio.YellSet { Default = Sound(n + " yell") };
		audio.HumanHappy = new CharacterAudio.YellSet { Default = Sound(n + " yell happy") };
		audio.HumanConfused = new CharacterAudio.YellSet { Default = Sound(n + " yell confused") };
		audio.HumanSad = new CharacterAudio.YellSet { Default = Sound(n + " yell sad") };

		CharacterInput input = root.AddComponent<CharacterInput>();
		input.CharacterAudio = audio;
		input.KillMessageReceiver = root;

		logic.Puppeteer = puppeteer; logic.Emotioneer = emotioneer; logic.CharacterAnimator = animator; logic.CharacterAudio = audio;
		animator.Puppeteer = puppeteer; animator.Emotioneer = emotioneer;

		root.AddComponent<CharacterRender>().WhoIsThis = which;
		RemoveWhenKilled remove = root.AddComponent<RemoveWhenKilled>();
		remove.DelayDeadTime = 1.5f;
		remove.BlinkWhenKilled = true;
		RespawnWhenKilled respawn = root.AddComponent<RespawnWhenKilled>();
		respawn.WhoToRespawn = which;
		respawn.DelayDeadTime = 1.5f;
		return root;
	}

	// The puppet rig: arm and head controls the mouse moves, the joints they bend and the colliders it aims with.
	static Puppeteer BuildRig(GameObject root, CharacterLogic logic, HeadTilt tilt, string n) {
		Puppeteer p = root.AddComponent<Puppeteer>();
		p.Character = logic;
		p.HeadTilt = tilt;
		var order = new List<GameObject> { root };
		foreach (int side in new[] { -1, 1 }) {
			Transform joint = EngineHost.Child(root, (side < 0 ? "Left" : "Right") + " Arm Joint", new Vector3(0.3f * side, 1.4f, 0)).transform;
			Transform elbow = EngineHost.Child(root, (side < 0 ? "Left" : "Right") + " Elbow Joint", new Vector3(0.6f * side, 1.0f, 0)).transform;
			Transform end = EngineHost.Child(root, (side < 0 ? "Left" : "Right") + " Arm End", new Vector3(0.8f * side, 0.7f, 0)).transform;
			AimControlMover arm = EngineHost.Child(root, (side < 0 ? "Left" : "Right") + " Arm Control", elbow.localPosition).AddComponent<AimControlMover>();
			AimControlMover elbowControl = EngineHost.Child(root, (side < 0 ? "Left" : "Right") + " Elbow Control", end.localPosition).AddComponent<AimControlMover>();
			// the rest pose the controls go back to when the mouse lets go
			arm.TransformToFollow = EngineHost.Child(root, (side < 0 ? "Left" : "Right") + " Arm Rest", elbow.localPosition).transform;
			elbowControl.TransformToFollow = EngineHost.Child(root, (side < 0 ? "Left" : "Right") + " Elbow Rest", end.localPosition).transform;
			order.Add(arm.gameObject); order.Add(elbowControl.gameObject);
			if (side < 0) { p.LeftArmControl = arm; p.LeftElbowControl = elbowControl; p.LeftArmJoint = joint; p.LeftElbowJoint = elbow; p.LeftArmEnd = end; }
			else { p.RightArmControl = arm; p.RightElbowControl = elbowControl; p.RightArmJoint = joint; p.RightElbowJoint = elbow; p.RightArmEnd = end; }
		}
		p.HeadControl = EngineHost.Child(root, "Head Control", new Vector3(0, 1.8f, -0.5f)).AddComponent<AimControlMover>();
		order.Add(p.HeadControl.gameObject);
		order.Add(tilt.gameObject);
		p.HeadEnd = EngineHost.Child(root, "Head End", new Vector3(0, 1.8f, 0)).transform;
		p.HeadForward = EngineHost.Child(root, "Head Forward", new Vector3(0, 1.8f, -0.5f)).transform;
		GameObject headCollider = EngineHost.Child(root, "Head Collider", new Vector3(0, 1.8f, 0));
		headCollider.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
		headCollider.collider.isTrigger = true;
		p.HeadCollider = headCollider.collider;
		GameObject gesture = EngineHost.Child(root, "Mouse Gesture Collider", new Vector3(0, 1.2f, 0.5f));
		gesture.AddComponent<BoxCollider>().size = new Vector3(6, 6, 0.1f);
		gesture.collider.isTrigger = true;
		p.MouseGestureCollider = gesture.collider;
		p.MirrorTexture = Tex(n + "MirrorIcon", 32, 32);
		p.HeadTiltTexture = Tex(n + "HeadTiltIcon", 32, 32);
		root.AddComponent<OrderedUpdater>().ObjectsInOrder = order.ToArray();
		foreach (GameObject part in order.Skip(1)) part.AddComponent<NetworkView>(); // each control and the head send their own state
		return p;
	}

	[Command("level", "load \"Level 1\" directly (as the network menu's Start and G would)")]
	static void LoadLevelCommand(string[] a) { Application.LoadLevel(Level); Program.Step(1); }

	/// Where each character stands, then the cameras (for the host program's screen).
	public static IEnumerable<string> Status() {
		if (Application.loadedLevelName != Level) yield break;
		foreach (WhichCharacter which in new[] { WhichCharacter.Snow, WhichCharacter.Sand }) {
			CharacterLogic c = CharacterLogic.GetCharacter(which);
			if (c == null) { yield return "  " + which + ": not spawned"; continue; }
			Vector3 p = c.transform.position;
			string state = c.IsDead ? "dead" : c.GetComponent<CharacterController>().isGrounded ? "on the ground" : "in the air";
			if (c.IsPullingHandle) state += ", pulling " + c.ObjectBeingPulled.name;
			if (CharacterLogic.LocalCharacter == c) state += ", local";
			yield return string.Format(CultureInfo.InvariantCulture, "  {0}: at ({1:F2}, {2:F2}) {3}", which, p.x, p.y, state);
		}
		GameObject box = GameObject.Find("Box");
		if (box != null) yield return string.Format(CultureInfo.InvariantCulture, "  Box: at ({0:F2}, {1:F2})", box.transform.position.x, box.transform.position.y);
		foreach (string line in CameraStatus()) yield return line;
	}
}
