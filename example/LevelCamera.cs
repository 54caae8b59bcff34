// The camera pieces of "Level 1" a player meets: a camera view over the platform, a sign that pans
// (and zooms out) the cameras when a head looks at it, a head tilt that splits the screen, a lamp
// only Snow's camera lights, a board to draw on with a bell that wipes it, and the vitruvian view
// the cut scenes end in (Sand's also fades both cameras); a shaded hollow that darkens Snow's view,
// Sand's magic camera, and a lookout where Snow points at the lamp.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	public static readonly Vector3 BoardPos = new Vector3(-4, 2, 1), BellPos = new Vector3(-1.2f, 2.2f, 0), SignPos = new Vector3(-4, 5, 0);
	static readonly WhichCharacter[] Both = { WhichCharacter.Snow, WhichCharacter.Sand };

	static Transform Place(string name, Vector3 position) {
		GameObject go = new GameObject(name);
		go.transform.position = position;
		return go.transform;
	}

	static partial void AddLevelCameraPieces() {
		Light sun = new GameObject("Sun").AddComponent<Light>();
		sun.shadows = LightShadows.Soft;
		Transform mirrorUpLeft = Place("Mirror Up Left", new Vector3(6, 5, 1)), mirrorDownRight = Place("Mirror Down Right", new Vector3(9, 2, 1));
		var splits = new List<Action>();
		foreach (WhichCharacter which in Both) {
			GameObject cam = GameObject.Find(which + " Camera");
			cam.AddComponent<PixelEffect>().enabled = false;
			new GameObject(which + " Scroll Zoom").AddComponent<ZoomByScrollWheel>().CameraToZoom = which;
			ScreenRectAction split = cam.GetComponent<ScreenRectAction>();
			split.Mode = StateChangeAction.StateChangeMode.EnterToggle;
			split.MirrorUpLeft = mirrorUpLeft.gameObject;
			split.MirrorDownRight = mirrorDownRight.gameObject;
			split.LightWithShadowsToDisable = sun;
			split.ForceInvisibilityOverlay = true;
			splits.Add(split);
			// The other's view shows through this camera's overlay.
			InvisibilityOverlay overlay = cam.AddComponent<InvisibilityOverlay>();
			overlay.Character = which.Other();
			overlay.OverlayMaterial = new Material("InvisibilityOverlay");

			GameObject prefab = CharacterPrefab(which);
			if (prefab.GetComponent<CharacterTransformationEffect>() == null) {
				prefab.AddComponent<CharacterTransformationEffect>().Emitter = EngineHost.Child(prefab, "Transformation Particles", new Vector3(0, 1, 0)).AddComponent<ParticleEmitter>();
				Puppeteer puppeteer = prefab.GetComponent<Puppeteer>();
				puppeteer.HeadBlink = puppeteer.HeadTilt.renderer;
				puppeteer.HeadTiltScaleFactor = 40;	// degrees per unit the mouse moves aside
				// the head's rest pose is turned half round, as the head tilt reads it
				puppeteer.HeadTilt.transform.localEulerAngles = new Vector3(0, 0, 180);
				// the arm bones: each joint aims at the control the mouse moves, carrying the next joint
				var joints = new List<GameObject>();
				foreach (Transform[] bone in new[] {
						new[] { puppeteer.LeftArmJoint, puppeteer.LeftElbowJoint, puppeteer.LeftArmControl.transform },
						new[] { puppeteer.LeftElbowJoint, puppeteer.LeftArmEnd, puppeteer.LeftElbowControl.transform },
						new[] { puppeteer.RightArmJoint, puppeteer.RightElbowJoint, puppeteer.RightArmControl.transform },
						new[] { puppeteer.RightElbowJoint, puppeteer.RightArmEnd, puppeteer.RightElbowControl.transform } }) {
					bone[1].parent = bone[0];
					AimConstraint aim = bone[0].gameObject.AddComponent<AimConstraint>();
					aim.target = bone[2];
					aim.aimAxis = (bone[1].position - bone[0].position).normalized;
					joints.Add(bone[0].gameObject);
				}
				OrderedUpdater updater = prefab.GetComponent<OrderedUpdater>();
				updater.ObjectsInOrder = updater.ObjectsInOrder.Concat(joints.Distinct()).ToArray();
			}
		}
		((GameLogic)Object.FindObjectOfType(typeof(GameLogic))).EnableCharacterTransformationEffect = true;

		CameraView view = Place("Platform View", new Vector3(PlatformX, 2, 0)).gameObject.AddComponent<CameraView>();
		view.CameraPosition = Place("Platform View Position", new Vector3(PlatformX, 6, -14));
		view.CameraPosition.eulerAngles = new Vector3(15, 0, 0);
		view.InnerRadius = 1.5f;
		view.OuterRadius = 4;
		view.DisableCharacterZoom = view.EnableHeadBlink = true;

		PerCameraLight lamp = Place("Snow Lamp", new Vector3(SandSpawnX, 4, -1)).gameObject.AddComponent<PerCameraLight>();
		lamp.EnabledForSand = false;

		// Up to the left, well aside of straight up from the heads, where the look a press on the head
		// starts points first: so only a look toward the sign starts its actions.
		HeadLookTrigger sign = Place("Sign", SignPos).gameObject.AddComponent<HeadLookTrigger>();
		sign.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material("Sign");
		sign.BothCharacters = true;
		sign.Actions = Both.Select(which => {
			CameraEvent pan = Place(which + " Sign Pan", SignPos).gameObject.AddComponent<CameraEvent>();
			pan.CameraToPan = which;
			pan.CameraPosition = Place(which + " Sign Pan Position", SignPos + new Vector3(0, -1, -7));
			return (Action)pan;
		}).Concat(Both.Select(which => {
			ForceZoomoutAction zoomOut = new GameObject(which + " Sign Zoom Out").AddComponent<ForceZoomoutAction>();
			zoomOut.CharacterToZoomOut = which;
			return (Action)zoomOut;
		})).ToArray();

		HeadTiltTrigger tilt = new GameObject("Head Tilt Split").AddComponent<HeadTiltTrigger>();
		tilt.BothCharacters = true;
		tilt.AngleThreshold = 20;
		tilt.Actions = splits.ToArray();

		// A board (a 10x10 plane laid upright, scaled down) the mouse draws on; the bell wipes it.
		GameObject board = new GameObject("Board");
		board.transform.position = BoardPos;
		board.transform.eulerAngles = new Vector3(-90, 0, 0);
		board.transform.localScale = new Vector3(0.3f, 1, 0.3f);
		board.AddComponent<BoxCollider>().size = new Vector3(10, 3, 0.3f);	// the stand-in's box ignores rotation
		board.collider.isTrigger = true;
		board.AddComponent<MeshRenderer>().sharedMaterial = new Material("Board");
		SceneView(board.AddComponent<DrawPlane>());
		JointTrigger bell = Place("Bell", BellPos).gameObject.AddComponent<JointTrigger>();
		bell.BothCharacters = true;
		bell.Joint = JointTrigger.JointType.LeftHand;
		bell.Actions = new Action[] { board.GetComponent<DrawPlane>() };

		// The vitruvian view: Snow's cut scene sends the figure from Snow's screen to the middle of it,
		// Sand's brings the heart from Snow's screen to its place.
		GameObject vitruvian = new GameObject("Vitruvian Camera");
		vitruvian.tag = "VitruvianCamera";
		vitruvian.transform.position = new Vector3(0, 50, -12);
		vitruvian.AddComponent<Camera>().enabled = false;
		VitruvianManAction man = Place("Vitruvian Man", new Vector3(CutSceneX - 5, 4, 0)).gameObject.AddComponent<VitruvianManAction>();
		man.SourceScreen = WhichCharacter.Snow;
		GameObject heart = Place("Vitruvian Heart", new Vector3(1, 51, 0)).gameObject;
		heart.active = false;
		heart.AddComponent<ActiveAction>().Mode = StateChangeAction.StateChangeMode.EnterOn;
		heart.AddComponent<VitruvianPartAction>().DestinationScreen = WhichCharacter.Sand;
		heart.GetComponent<VitruvianPartAction>().StartLocation = Place("Vitruvian Heart Start", new Vector3(CutSceneX, 2, 0));
		GameObject.Find("Snow Cut Scene").GetComponent<CutScene>().Actions = new Action[] { man };
		GameObject.Find("Sand Cut Scene").GetComponent<CutScene>().Actions = heart.GetComponents<BaseAction>()
			.Concat(new[] { new GameObject("Both Cameras Fade").AddComponent<CameraFadeAction>() }).ToArray();

		// A shaded hollow between the lift and the spikes, its area drawn for the level designer:
		// Snow's view goes dark while Snow is in it.
		GameObject shade = Place("Shade", new Vector3(-11, 1.5f, 0)).gameObject;
		shade.AddComponent<BoxCollider>().size = new Vector3(2, 3, 4);
		shade.collider.isTrigger = true;
		shade.AddComponent<DrawColliderGizmo>();
		CollisionTrigger inShade = shade.AddComponent<CollisionTrigger>();
		inShade.LayerMask = 1 << SnowLayer;
		FadeEffectAction dark = GameObject.Find("Snow Camera").AddComponent<FadeEffectAction>();
		dark.FadeColor = Color.black;
		dark.enabled = false;	// unticked: its Start would lift the level's opening fade at once; its trigger still calls it
		inShade.Actions = new Action[] { dark };

		// Sand's magic camera over Sand's view: the lamp only Snow sees is off while it renders too.
		GameObject magic = EngineHost.Child(GameObject.Find("Sand Camera"), "Sand Magic Camera", Vector3.zero);
		magic.AddComponent<MagicCameraLogic>().WhichCharacterToTrack = WhichCharacter.Sand;
		magic.camera.depth = 1;

		// Passing under the lamp only Snow sees, Snow points up at it.
		GameObject lookout = Place("Lookout", new Vector3(4, 1.5f, 0)).gameObject;
		lookout.AddComponent<BoxCollider>().size = new Vector3(2, 3, 4);
		lookout.collider.isTrigger = true;
		CollisionTrigger atLookout = lookout.AddComponent<CollisionTrigger>();
		atLookout.LayerMask = 1 << SnowLayer;
		PuppetAction point = lookout.AddComponent<PuppetAction>();
		point.Character = WhichCharacter.Snow;
		point.TargetType = PuppetAction.PuppetTargetType.Transform;
		point.Transform = lamp.transform;
		atLookout.Actions = new Action[] { point };
	}

	[Command("scroll", "scroll N: turn the mouse wheel (up > 0 zooms in, down < 0 zooms out)")]
	static void ScrollCommand(string[] a) { EngineHost.Scroll(float.Parse(a[0], CultureInfo.InvariantCulture)); Program.Step(1); }
	[Command("mousedown", "mousedown [B]: hold mouse button B (0 left, 1 right) down where the mouse is")]
	static void MouseDownCommand(string[] a) { EngineHost.MouseButton(a.Length > 0 ? int.Parse(a[0]) : 0, true); Program.Step(1); }
	[Command("mouseup", "mouseup [B]: let mouse button B go")]
	static void MouseUpCommand(string[] a) { EngineHost.MouseButton(a.Length > 0 ? int.Parse(a[0]) : 0, false); Program.Step(1); }

	static string Gui(Camera cam, Vector3 world) {
		Vector3 s = cam.WorldToScreenPoint(world);
		return string.Format(CultureInfo.InvariantCulture, "({0:F0}, {1:F0})", s.x, Screen.height - s.y);
	}

	/// The cameras (where, which part of the screen, zoom, fade) and where the pieces are on the local screen.
	internal static IEnumerable<string> CameraStatus() {
		if (Application.loadedLevelName != Level || GameLogic.Current == null) yield break;
		foreach (CameraLogic cam in CameraLogic.AllCameras.OrderBy(c => c.WhichCharacterToTrack)) {
			Vector3 p = cam.transform.position;
			Rect r = cam.camera.rect;
			yield return string.Format(CultureInfo.InvariantCulture, "  {0} Camera{1}: at ({2:F2}, {3:F2}, {4:F2}) rect ({5:F2}, {6:F2}, {7:F2}, {8:F2}) zoom {9:F2} fade {10:F2}{11}",
				cam.WhichCharacterToTrack, cam.camera.enabled ? "" : " (off)", p.x, p.y, p.z, r.x, r.y, r.width, r.height, cam.CurZoomFactor,
				cam.GetComponent<CCFadeEffect>().enabled ? cam.GetComponent<CCFadeEffect>().CurAlpha : 0, cam.GetComponent<PixelEffect>().enabled ? " pixelated" : "");
		}
		CameraLogic local = CameraLogic.LocalCamera;
		CharacterLogic me = CharacterLogic.LocalCharacter;
		if (local == null || me == null) yield break;
		Puppeteer pup = me.Puppeteer;
		yield return "  on screen: board " + Gui(local.camera, BoardPos) + ", sign " + Gui(local.camera, SignPos) + ", bell " + Gui(local.camera, BellPos)
			+ ", " + me.WhichCharacterIsThis + "'s head " + Gui(local.camera, pup.HeadEnd.position) + ", hands " + Gui(local.camera, pup.LeftArmEnd.position) + " " + Gui(local.camera, pup.RightArmEnd.position);
		string gesture = (pup.IsMirroringArms ? "pointing both arms " : pup.IsControllingArms ? "pointing " : "") + (pup.IsTiltingHead ? "tilting the head" : pup.IsControllingHead ? "looking" : "");
		if (gesture != "") yield return "  " + me.WhichCharacterIsThis + " is " + gesture;
		GameObject board = GameObject.Find("Board");
		Texture2D tex = board == null ? null : board.renderer.material.mainTexture as Texture2D;
		int painted = tex == null ? 0 : tex.GetPixels(0, 0, tex.width, tex.height).Count(c => c != board.GetComponent<DrawPlane>().BackgroundColor);
		if (painted > 0) yield return "  board: " + painted + " pixels painted";
	}
}
