/*
 * Drives the game's camera, split-screen, lighting, puppeteer-gesture and drawing-board code
 * through the engine host and checks the results by position, colour, pixel and network message.
 * Each test first builds a scene, either the full level through TestHost or the small Level scene
 * below, then advances time with Frame, Frames or Seconds and feeds mouse, key and peer input
 * between steps. The helpers share a pattern: MouseAt places the cursor over a world point,
 * PressOn and Release wrap a press and the release that also lets go of Shift, and Near and Dist2D
 * compare positions with tolerance. The static _snowCam is overwritten by every Level call, so it
 * is valid only within the test that built that scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// Cameras, split screen, per-camera lights, gestures and the drawing plane.
public class CameraTests
{
	// Records whether the lamp was on while this camera rendered.
	class LampProbe : MonoBehaviour
	{
		/// <summary>
		/// The light whose state is sampled when this probe's camera renders.
		/// </summary>
		public Light Lamp;
		/// <summary>
		/// Nullable so that a camera that never rendered leaves null, which fails both Assert.True
		/// and Assert.False instead of passing as off.
		/// </summary>
		public bool? OnWhileRendering;
		void OnPreRender() { OnWhileRendering = Lamp.enabled; }
	}

	static LampProbe Probe(GameObject camera, Light lamp) {
		LampProbe probe = camera.AddComponent<LampProbe>();
		probe.Lamp = lamp;
		return probe;
	}

	[Fact]
	public void LightsOffForACharacterAreOffOnlyWhileItsCameraRendersAndLightingFollowsQuality() {
		TestHost.Level();
		Light lamp = GameObject.Find("Snow Lamp").light;
		// Two probes on the same lamp, one per camera, show whether it is off for one view and on
		// for the other within the same frame.
		LampProbe sand = Probe(GameObject.Find("Sand Magic Camera"), lamp), snow = Probe(CameraLogic.SnowCamera.gameObject, lamp);
		QualitySettings.SetQualityLevel(5);
		EngineHost.Frame();
		Assert.False(sand.OnWhileRendering);
		Assert.True(snow.OnWhileRendering);
		// After both cameras have rendered, the lamp is back on.
		Assert.True(lamp.enabled);
		// At quality level 5 the camera uses deferred lighting; level 1 below switches it to
		// forward.
		Assert.Equal(RenderingPath.DeferredLighting, sand.camera.renderingPath);

		// a lamp switched off stays off after the camera that hides it has rendered
		lamp.enabled = false;
		QualitySettings.SetQualityLevel(1);
		EngineHost.Frame();
		Assert.False(lamp.enabled);
		Assert.Equal(RenderingPath.Forward, sand.camera.renderingPath);
	}

	// Game logic (the server: Snow is local), both characters at rest and their cameras.
	static CameraLogic _snowCam;
	/// <summary>
	/// The extra setup runs inside the scene build, after both characters and cameras exist, so
	/// tests can add views, events and markers that the cameras find on their first frame.
	/// </summary>
	static void Level(System.Action more = null) {
		TestHost.Scene(() => {
			EngineHost.ExecutionOrder[typeof(CameraLogic)] = -100;
			// Without gravity the characters stay where they are placed, so each camera's expected
			// position is just its character's position plus ZoomedOutOffset.
			Physics.gravity = Vector3.zero;
			new GameObject("Game Logic").AddComponent<GameLogic>();
			foreach (WhichCharacter which in new[] { WhichCharacter.Snow, WhichCharacter.Sand }) {
				// The name is the enum's text, so the objects are named "Snow" and "Sand", and the
				// cameras "Snow Camera" and "Sand Camera".
				new GameObject(which + "").AddComponent<CharacterLogic>().WhichCharacterIsThis = which;
				CameraLogic cam = new GameObject(which + " Camera").AddComponent<CameraLogic>();
				cam.WhichCharacterToTrack = which;
				// With Snow at the origin, this puts the camera at (0, 1, -10), the first position
				// checked in the tests below.
				cam.ZoomedOutOffset = new Vector3(0, 1, -10);
				if (which == WhichCharacter.Snow) _snowCam = cam;
			}
			if (more != null) more();
		});
	}

	static Transform Marker(string name, Vector3 position) {
		Transform t = new GameObject(name).transform;
		t.position = position;
		return t;
	}

	static void Near(Vector3 expected, Vector3 actual) {
		// A tolerance of 0.01 in world units; the message shows both vectors when it fails.
		Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + ", got " + actual);
	}

	[Fact]
	public void CameraViewsBlendByWeightAndSwitchOffZoom() {
		CameraView view = null;
		Level(() => {
			view = Marker("View", new Vector3(10, 0, 0)).gameObject.AddComponent<CameraView>();
			view.CameraPosition = Marker("View Position", new Vector3(10, 5, -20));
			view.InnerRadius = 2;
			view.OuterRadius = 6;
			view.DisableCharacterZoom = true;
		});
		Transform snow = CharacterLogic.SnowCharacter.transform;
		// With Snow at the origin the view's centre (10, 0, 0) is 10 away, past its outer radius,
		// so the camera keeps its plain follow position.
		EngineHost.Frames(2);
		Near(new Vector3(0, 1, -10), _snowCam.transform.position);

		// halfway between the radii the view weighs a half (eased); zoom is refused
		snow.position = new Vector3(6, 0, 0);
		EngineHost.Frames(2);
		// Snow at x 6 is 4 from the view's centre, halfway between radii 2 and 6. The follow
		// position (6, 1, -10) and the view position (10, 5, -20) mix half and half into (8, 3,
		// -15).
		Near(new Vector3(8, 3, -15), _snowCam.transform.position);
		_snowCam.SetZoom(true);
		// DisableCharacterZoom makes the zoom request have no effect while the view weighs in.
		Assert.False(_snowCam.IsZoomed);
		snow.position = new Vector3(10.5f, 0, 0);
		EngineHost.Frames(2);
		// At 0.5 from the centre, inside the inner radius, the view takes full weight and the
		// camera sits on its position.
		Near(new Vector3(10, 5, -20), _snowCam.transform.position);
	}

	[Fact]
	public void TheCameraFadesInPansForItsEventsTimesAndDriftsBackAfterADeath() {
		CameraEvent pan = null;
		Level(() => {
			pan = new GameObject("Pan").AddComponent<CameraEvent>();
			pan.CameraToPan = WhichCharacter.Snow;
			pan.CameraPosition = Marker("Pan Position", new Vector3(0, 20, -30));
		});
		CCFadeEffect fade = _snowCam.GetComponent<CCFadeEffect>();
		EngineHost.Frame();
		// The opening fade starts fully covered, is about half way after 0.5 s and switches itself
		// off shortly after 1 s.
		Assert.Equal(1f, fade.CurAlpha, 1);
		EngineHost.Seconds(0.5f);
		Assert.InRange(fade.CurAlpha, 0.4f, 0.6f);
		EngineHost.Seconds(0.6f);
		Assert.False(fade.enabled);

		// 1 s to the position, 1 s there, 1 s back (eased)
		pan.OnGameTriggerEnter(null);
		EngineHost.Seconds(0.5f);
		// Halfway through the eased first second the camera is halfway from (0, 1, -10) to (0, 20,
		// -30): (0, 10.5, -20).
		Near(new Vector3(0, 10.5f, -20), _snowCam.transform.position);
		EngineHost.Seconds(1f);
		Near(new Vector3(0, 20, -30), _snowCam.transform.position);
		EngineHost.Seconds(1.6f);
		// Total 3.1 s: one second out, one second held, one second back, so the camera is back at
		// its follow position.
		Near(new Vector3(0, 1, -10), _snowCam.transform.position);

		// after a death the camera drifts to its character over KilledMoveTime, then the death colour fades
		_snowCam.StartDeathAlpha();
		_snowCam.CharacterKilled();
		CharacterLogic.SnowCharacter.transform.position = new Vector3(10, 0, 0);
		EngineHost.Seconds(1f);
		// The character moved from x 0 to x 10; after 1 s the camera's x is about 5, roughly half
		// of the drift.
		Assert.InRange(_snowCam.transform.position.x, 4.5f, 5.5f);
		EngineHost.Seconds(1.1f);
		Near(new Vector3(10, 1, -10), _snowCam.transform.position);
		// By then the death colour has started to fade but is still mostly on.
		Assert.InRange(fade.CurAlpha, 0.8f, 0.95f);
	}

	// The mouse over a world point on the local screen; returns the point the puppeteer aims at.
	static Vector3 MouseAt(Vector3 world) {
		Camera cam = CameraLogic.LocalCamera.camera;
		Vector3 s = cam.WorldToScreenPoint(world);
		EngineHost.Mouse(s.x, s.y);
		// Depth for ScreenToWorldPoint is the camera-to-character distance along z, so the
		// returned point lies in the character's plane, e.g. a camera at z -10 and a character at
		// z 0 give depth 10.
		s.z = Mathf.Abs(cam.transform.position.z - CharacterLogic.LocalCharacter.transform.position.z);
		return cam.ScreenToWorldPoint(s);
	}

	/// <summary>
	/// Compares only x and y; the arm controls may differ from the target in depth.
	/// </summary>
	static float Dist2D(Vector3 a, Vector3 b) { return ((Vector2)a - (Vector2)b).magnitude; }

	[Fact]
	public void TheMousePointsAnArmThroughItsJointsMirrorsItAndTurnsTheHead() {
		Puppeteer p = TestHost.Level(true).Puppeteer;
		// One scroll step, then a second to let the camera settle before screen points are mapped.
		EngineHost.Scroll(1);
		EngineHost.Seconds(1);
		Vector3 point = MouseAt(new Vector3(1, 1.6f, 0));
		EngineHost.MouseButton(0, true);
		EngineHost.Seconds(0.5f);
		Assert.True(p.IsControllingRightArm);
		// the elbow sits where the upper arm's circle meets the forearm's circle round the point, on the outer side
		Vector3 elbow = p.RightArmControl.transform.position, hand = p.RightElbowControl.transform.position;
		// The elbow lies on a circle around the shoulder whose radius is the upper arm's length.
		Assert.Equal((p.RightArmJoint.position - p.RightElbowJoint.position).magnitude, Dist2D(elbow, p.RightArmJoint.position), 2);
		// It also lies on a circle around the target whose radius is the forearm's length.
		Assert.Equal((p.RightElbowJoint.position - p.RightArmEnd.position).magnitude, Dist2D(elbow, point), 2);
		Assert.True(elbow.y < p.RightArmJoint.position.y);	// the other meeting point is above, nearer the body
		Assert.Equal(0, Dist2D(hand, point), 2);
		// The hand is pushed to the front face of the gesture collider, the depth at which the
		// mouse ray meets it.
		Assert.Equal(p.MouseGestureCollider.bounds.min.z, hand.z, 2);
		Assert.NotNull(TestHost.Drawn("snowMirrorIcon"));

		// the right button mirrors the point to the other arm
		EngineHost.MouseButton(1, true);
		EngineHost.Seconds(0.5f);
		Assert.True(p.IsMirroringArms);
		// The left elbow target is the right one reflected across x = 0.
		Assert.Equal(0, Dist2D(p.LeftElbowControl.transform.position, new Vector3(-point.x, point.y)), 2);
		Assert.Null(TestHost.Drawn("snowMirrorIcon"));
		EngineHost.MouseButton(1, false);
		EngineHost.MouseButton(0, false);
		EngineHost.Seconds(0.5f);
		// With both buttons released, the arm's end returns to its rest offset (0.8, 0.7) from the
		// puppeteer.
		Assert.Equal(0, Dist2D(p.RightArmEnd.position, p.transform.position + new Vector3(0.8f, 0.7f, 0)), 2);	// back at rest
		// with no cursor in the scene the arm still points and comes back
		GameObject.Destroy(GameObject.Find("Cursor"));
		EngineHost.MouseButton(0, true);
		EngineHost.Seconds(0.5f);
		Assert.Equal(0, Dist2D(p.RightElbowControl.transform.position, point), 2);
		EngineHost.MouseButton(0, false);
		EngineHost.Seconds(0.5f);
		Assert.Equal(0, Dist2D(p.RightArmEnd.position, p.transform.position + new Vector3(0.8f, 0.7f, 0)), 2);
		// No exception is logged when the cursor object is missing.
		Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("Exception"));

		// pressing on the head looks where the mouse goes; with Shift it tilts the head instead
		MouseAt(p.HeadEnd.position);
		EngineHost.MouseButton(0, true);
		EngineHost.Frame();
		point = MouseAt(new Vector3(2, 3, 0));
		EngineHost.Seconds(0.5f);
		Assert.True(p.IsControllingHead);
		Assert.Equal(0, Dist2D(p.HeadControl.transform.position, point), 2);
		Assert.NotNull(TestHost.Drawn("snowHeadTiltIcon"));
		EngineHost.Hold(KeyCode.LeftShift, true);
		point = MouseAt(p.HeadEnd.position + new Vector3(0.5f, 0, 0));
		EngineHost.Seconds(0.5f);
		Assert.True(p.IsTiltingHead);
		// The tilt is 180 degrees plus 40 degrees for each unit the mouse lies beside the tilt
		// pivot in x, negative to the right.
		Assert.Equal(180 + 40 * (p.HeadTilt.transform.position.x - point.x), p.HeadTilt.transform.localEulerAngles.z, 0);
		Release();

		// in the platform's view the head blinks every half HeadBlinkInterval
		p.transform.position = new Vector3(Scenes.PlatformX, 2, 0);
		EngineHost.Seconds(0.8f);
		float blink = p.HeadBlink.material.GetFloat("_HighlightFactor");
		EngineHost.Seconds(0.5f);
		// The highlight factor flips between two values, so half a second later it reads as one
		// minus the earlier one.
		Assert.Equal(1 - blink, p.HeadBlink.material.GetFloat("_HighlightFactor"));
	}

	static Texture2D Board(out DrawPlane board) {
		board = GameObject.Find("Board").GetComponent<DrawPlane>();
		// The board's texture is read directly to check which pixels were painted.
		return (Texture2D)board.renderer.material.mainTexture;
	}

	// The partner joins, so what the peer sends reaches this side.
	static void PartnerJoins() {
		// Allowing one connection lets the simulated player join, so RPCs sent to Others have a
		// receiver.
		Network.maxConnections = 1;
		EngineHost.PlayerJoins();
		EngineHost.Frame();
	}

	[Fact]
	public void DraggingOverTheBoardSendsStrokesInTheLocalColourThePeerPaintsAndTheBellWipesIt() {
		TestHost.Level(true);
		PartnerJoins();
		DrawPlane board;
		Texture2D tex = Board(out board);
		MouseAt(Scenes.BoardPos + new Vector3(-0.75f, 0.75f, 0));
		EngineHost.MouseButton(0, true);
		EngineHost.Frame();
		MouseAt(Scenes.BoardPos + new Vector3(0.75f, -0.75f, 0));
		EngineHost.Frame();
		EngineHost.MouseButton(0, false);
		EngineHost.Frame();
		// Only RPCs addressed to the board's network view are kept; other traffic in the same
		// frames is ignored.
		var sent = EngineHost.NetSent.Where(m => m.Kind == "RPC" && m.View == board.networkView.viewID).ToList();
		// board x -2.5..2.5 of -5..5 maps to pixels 383..127 (mirrored), less where the ray meets its front
		Assert.Equal(new[] { "DrawPointRPC(381, 127, 1, 0, 0, 1) Others", "DrawLineRPC(381, 127, 126, 382, 1, 0, 0, 1) Others" },
			sent.Select(m => m.Name + "(" + string.Join(", ", m.Args) + ") " + m.Mode));
		// The local stroke leaves the local texture untouched; only the peer paints it.
		Assert.Equal(Color.white, tex.GetPixel(381, 127));	// sent to the peer only

		// the peer's strokes are painted here, until the bell is rung
		foreach (var m in sent) EngineHost.DeliverRpc(m.View, m.Name, m.Args);
		EngineHost.Frame();
		// Delivering the recorded RPCs back paints the point and the line in red, from (381, 127)
		// to (126, 382) through the middle pixel (254, 254).
		Assert.Equal(Color.red, tex.GetPixel(381, 127));
		Assert.Equal(Color.red, tex.GetPixel(254, 254));
		Assert.Equal(Color.white, tex.GetPixel(127, 127));
		// Snow is placed within reach of the bell before the click.
		CharacterLogic.SnowCharacter.transform.position = Scenes.BellPos + new Vector3(0.4f, -2.2f, 0);
		EngineHost.Frames(2);
		MouseAt(Scenes.BellPos);
		EngineHost.MouseButton(0, true);
		EngineHost.Seconds(0.3f);
		Assert.True(GameObject.Find("Bell").GetComponent<JointTrigger>().IsStarted);
		// Ringing the bell wipes the board back to white.
		Assert.Equal(Color.white, tex.GetPixel(254, 254));
	}

	[Fact]
	public void LinesArePaintedByBresenhamWithoutTheirLastPixelAndSquaresAreClipped() {
		TestHost.Level(true);
		PartnerJoins();
		DrawPlane board;
		Texture2D tex = Board(out board);
		// From (0, 0) to (4, 2), x grows by one each step and y by a half: pixels (0,0), (1,0),
		// (2,1), (3,1), with the last pixel (4,2) left out.
		EngineHost.DeliverRpc(board.networkView.viewID, "DrawLineRPC", 0, 0, 4, 2, 1f, 0f, 0f, 1f);
		// This line is steep, so it steps along y from its (10, 10) end: (10,10), (10,11),
		// (11,12), leaving out (11,13).
		EngineHost.DeliverRpc(board.networkView.viewID, "DrawLineRPC", 11, 13, 10, 10, 1f, 0f, 0f, 1f);
		EngineHost.Frame();
		var red = Enumerable.Range(0, 16).SelectMany(x => Enumerable.Range(0, 16).Select(y => new { x, y }))
			.Where(p => tex.GetPixel(p.x, p.y) == Color.red).Select(p => p.x + "," + p.y);
		// steep lines run along y; either end may come first
		Assert.Equal(new[] { "0,0", "1,0", "2,1", "3,1", "10,10", "10,11", "11,12" }, red);

		// PaintPixel sets the side of the square painted for each point.
		board.PaintPixel = 4;
		EngineHost.DeliverRpc(board.networkView.viewID, "DrawPointRPC", 509, 510, 0f, 0f, 1f, 1f);
		EngineHost.DeliverRpc(board.networkView.viewID, "DrawPointRPC", -1, 5, 0f, 0f, 1f, 1f);
		EngineHost.Frame();
		// a 4-pixel square from (509, 510) cut at the edges; a point off the texture is not painted
		Assert.Equal(new[] { Color.blue, Color.blue, Color.white, Color.white, Color.white },
			new[] { tex.GetPixel(511, 511), tex.GetPixel(509, 510), tex.GetPixel(508, 510), tex.GetPixel(509, 509), tex.GetPixel(0, 5) });
	}

	static void PressOn(Vector3 world) {
		MouseAt(world);
		EngineHost.MouseButton(0, true);
		EngineHost.Frame();
	}

	static void Release() {
		EngineHost.MouseButton(0, false);
		// Shift is released too, so the next gesture starts from the plain head or arm control.
		EngineHost.Hold(KeyCode.LeftShift, false);
		EngineHost.Frame();
	}

	[Fact]
	public void LookingAtTheSignPansTheCamerasAndTiltingTheHeadSplitsTheScreen() {
		Puppeteer p = TestHost.Level(true).Puppeteer;
		HeadLookTrigger sign = GameObject.Find("Sign").GetComponent<HeadLookTrigger>();
		PressOn(p.HeadEnd.position);
		MouseAt(Scenes.SignPos);
		EngineHost.Seconds(0.3f);
		Assert.True(sign.IsStarted);
		// While the sign's look trigger is on, its material turns this translucent green.
		Assert.Equal(new Color(0, 1, 0.5f, 0.25f), sign.renderer.material.color);
		Release();
		EngineHost.Seconds(1.2f);
		Assert.False(sign.IsStarted);
		// After the look ends, the pan leaves Snow's camera at the sign's position plus (0, -1,
		// -7).
		Near(Scenes.SignPos + new Vector3(0, -1, -7), CameraLogic.SnowCamera.transform.position);
		EngineHost.Seconds(2);

		ScreenRectAction split = CameraLogic.SnowCamera.GetComponent<ScreenRectAction>();
		EngineHost.Hold(KeyCode.LeftShift, true);
		PressOn(p.HeadEnd.position);
		MouseAt(p.HeadEnd.position + new Vector3(-0.3f, 0, 0));
		EngineHost.Seconds(0.3f);
		Assert.False(split.CurrentState);	// 12 degrees
		MouseAt(p.HeadEnd.position + new Vector3(-0.6f, 0, 0));
		EngineHost.Seconds(0.3f);
		// At 0.6 to the left the tilt is 24 degrees, past the split's threshold; at 0.3 (12
		// degrees) it was not.
		Assert.True(split.CurrentState);
	}

	[Fact]
	public void PuppetActionsForceALookThatTriggersWithinTheAngleAndTiltsStopAtTheirRange() {
		Puppeteer p = TestHost.Level(true).Puppeteer;
		HeadLookTrigger sign = GameObject.Find("Sign").GetComponent<HeadLookTrigger>();
		PuppetAction look = new GameObject("Look").AddComponent<PuppetAction>();
		look.PointOrLook = PuppetAction.PuppetMode.Look;
		look.TargetType = PuppetAction.PuppetTargetType.Point;
		look.CurrentState = true;
		// the sign is 51.3 degrees left of straight up from the head; looks 25 and 35 degrees further
		foreach (float angle in new[] { 76.3f, 86.3f }) {
			look.Point = p.HeadEnd.position + Quaternion.AngleAxis(angle, Vector3.forward) * Vector3.up * 3;
			EngineHost.Seconds(0.5f);
			Assert.True(p.IsControllingHead);
			// 76.3 degrees is 25 degrees past the sign and triggers it; 86.3 is 35 degrees past
			// and does not, so the trigger angle lies between the two.
			Assert.Equal(angle < 80, sign.IsStarted);
		}
		look.CurrentState = false;
		EngineHost.Frame();

		// a negative threshold wants the head tilted the other way; the tilt stops at HeadTiltRange
		HeadTiltTrigger tilt = new GameObject("Tilt").AddComponent<HeadTiltTrigger>();
		tilt.Character = WhichCharacter.Snow;
		tilt.AngleThreshold = -20;
		tilt.Actions = new Action[0];
		EngineHost.Hold(KeyCode.LeftShift, true);
		PressOn(p.HeadEnd.position);
		MouseAt(p.HeadEnd.position + new Vector3(3, 0, 0));
		EngineHost.Seconds(0.5f);
		// Three units to the right would tilt well past 60 degrees; the head stops at 180 - 60 and
		// the -20 threshold is met.
		Assert.Equal(180 - 60, p.HeadTilt.transform.localEulerAngles.z, 1);
		Assert.True(tilt.IsStarted);
		Release();

		// a point out of the arm's reach stretches the upper arm straight toward it
		Vector3 point = MouseAt(new Vector3(-3, 1.4f, 0));
		EngineHost.MouseButton(0, true);
		EngineHost.Seconds(0.5f);
		Vector3 shoulder = p.LeftArmJoint.position, elbow = p.LeftArmControl.transform.position;
		// The elbow sits 0.5 from the shoulder.
		Assert.Equal(0.5f, Dist2D(shoulder, elbow), 2);
		// A zero angle between shoulder-to-target and shoulder-to-elbow means the upper arm points
		// straight at the target.
		Assert.Equal(0, Vector2.Angle((Vector2)(point - shoulder), (Vector2)(elbow - shoulder)), 0);
	}

	[Fact]
	public void TheLevelCamerasFadeInZoomByTheWheelUntilWalkingAndKey8Pixelates() {
		TestHost.Start();
		EngineHost.LoadScene(Scenes.Level);
		EngineHost.Seconds(1);
		CameraLogic cam = CameraLogic.SnowCamera;
		// Without the second character the opening fade stays fully covered; it only runs after P
		// is pressed.
		Assert.Equal(1f, cam.GetComponent<CCFadeEffect>().CurAlpha);	// until both characters are there
		TestHost.Press(KeyCode.P);
		EngineHost.Seconds(1.6f);
		Assert.False(cam.GetComponent<CCFadeEffect>().enabled);
		EngineHost.Scroll(1);
		EngineHost.Seconds(0.6f);
		Near(CharacterLogic.SnowCharacter.transform.position + cam.ZoomedInOffset, cam.transform.position);
		EngineHost.Hold(KeyCode.D, true);
		EngineHost.Frames(3);
		// Walking with D drops the zoom.
		Assert.False(cam.IsZoomed);
		TestHost.Press(KeyCode.Alpha8);
		Assert.True(cam.GetComponent<PixelEffect>().enabled);
	}

	[Fact]
	public void TheSplitTakesTheLocalViewToItsHalfThenGrowsTheRemoteViewOutOfTheMirror() {
		TestHost.Level(true);
		ScreenRectAction snow = CameraLogic.SnowCamera.GetComponent<ScreenRectAction>();
		Camera snowCam = snow.camera, sandCam = CameraLogic.SandCamera.camera;
		Light sun = GameObject.Find("Sun").light;
		HeadTiltTrigger tilt = GameObject.Find("Head Tilt Split").GetComponent<HeadTiltTrigger>();
		Assert.False(sandCam.enabled);
		tilt.StartGameTriggerActions();
		EngineHost.Seconds(0.5f);
		// Half a second into the split, the local view's height has shrunk to 0.75.
		Assert.Equal(0.75f, snowCam.rect.height, 2);
		Assert.True(sandCam.enabled);
		Assert.Equal(LightShadows.None, sun.shadows);
		Assert.True(CharacterLogic.SandCharacter.GetComponent<CharacterTransformationEffect>().Emitter.emit);
		EngineHost.Seconds(0.55f);
		// the mirror markers as the local camera sees them, in screen parts
		Vector3 ul = snowCam.WorldToViewportPoint(snow.MirrorUpLeft.transform.position), dr = snowCam.WorldToViewportPoint(snow.MirrorDownRight.transform.position);
		Rect mirror = CameraLogic.SnowCamera.GetLocalMirrorScreenPoint();
		// Horizontal values are taken as they are, vertical ones are halved, matching a local view
		// that fills the lower half of the screen.
		Assert.Equal(new[] { ul.x, dr.y / 2, dr.x - ul.x, (ul.y - dr.y) / 2 }, new[] { mirror.x, mirror.y, mirror.width, mirror.height }, new Approx());
		Assert.InRange(sandCam.GetComponent<InvisibilityOverlay>().ForceOverlay, 0.9f, 0.99f);	// fades as the remote view grows
		EngineHost.Seconds(1);
		// Once grown, the remote view has the upper half, and soft shadows are back on.
		Assert.Equal(new Rect(0, 0.5f, 1, 0.5f), sandCam.rect);
		Assert.Equal(LightShadows.Soft, sun.shadows);
		tilt.StopGameTriggerActions();
		tilt.StartGameTriggerActions();
		EngineHost.Seconds(1.05f);
		// A second start after a stop returns the local camera to full screen and turns the remote
		// camera off.
		Assert.Equal(new Rect(0, 0, 1, 1), snowCam.rect);
		Assert.False(sandCam.enabled);
		Assert.Equal(LightShadows.Soft, sun.shadows);
		// a second split hides the remote view again until it can grow out of the mirror
		tilt.StopGameTriggerActions();
		tilt.StartGameTriggerActions();
		EngineHost.Seconds(0.5f);
		// A third start shrinks the remote view to 0.01 by 0.01 while the split runs.
		Assert.Equal(new Rect(0, 0, 0.01f, 0.01f), sandCam.rect);
	}

	class Approx : System.Collections.Generic.IEqualityComparer<float>
	{
		public bool Equals(float a, float b) { return Mathf.Abs(a - b) < 0.01f; }
		public int GetHashCode(float f) { return 0; }
	}

	[Fact]
	public void TheLampOnlySnowSeesIsOffWhileTheSandCameraRenders() {
		TestHost.Level(true);
		Light lamp = GameObject.Find("Snow Lamp").light;
		GameObject.Find("Head Tilt Split").GetComponent<HeadTiltTrigger>().StartGameTriggerActions();
		LampProbe sand = Probe(CameraLogic.SandCamera.gameObject, lamp), snow = Probe(CameraLogic.SnowCamera.gameObject, lamp);
		// The split turns the Sand camera on so both probes get a render.
		EngineHost.Seconds(0.2f);
		Assert.False(sand.OnWhileRendering);
		Assert.True(snow.OnWhileRendering);
		Assert.True(lamp.enabled);
	}

	[Fact]
	public void CutScenesSendTheVitruvianFigureFromSnowsScreenAndTheHeartToItsPlace() {
		TestHost.Level(true);
		Camera vitruvian = GameObject.FindGameObjectWithTag("VitruvianCamera").camera, snowCam = CameraLogic.SnowCamera.camera;
		Transform man = GameObject.Find("Vitruvian Man").transform;
		Vector3 start = man.position;
		// At the start, the figure's screen position in the Vitruvian camera matches the point
		// (CutSceneX - 5, 4) as Snow's camera sees it, within a pixel.
		Assert.Equal(0, Dist2D(snowCam.WorldToScreenPoint(new Vector3(Scenes.CutSceneX - 5, 4, 0)), vitruvian.WorldToScreenPoint(start)), 1);
		CharacterLogic.SnowCharacter.transform.position = new Vector3(Scenes.CutSceneX, 0, 0);
		CharacterLogic.SandCharacter.transform.position = new Vector3(Scenes.CutSceneX, 0, 0);
		EngineHost.Seconds(1.1f);
		Transform heart = GameObject.Find("Vitruvian Heart").transform;
		Assert.Equal(0, Dist2D(vitruvian.WorldToViewportPoint(man.position), new Vector3(0.5f, 0.5f)), 2);
		// After the cut scene the heart lands within 3 pixels of where Sand's camera shows (1,
		// 51).
		Assert.InRange(Dist2D(vitruvian.WorldToScreenPoint(heart.position), CameraLogic.SandCamera.camera.WorldToScreenPoint(new Vector3(1, 51, 0))), 0, 3);
	}

	[Fact]
	public void TheShadeCoversSnowsViewWhileSnowIsInItAndUncoversItWhenLeft() {
		CharacterLogic snow = TestHost.Level(true);
		CCFadeEffect effect = CameraLogic.SnowCamera.GetComponent<CCFadeEffect>();
		EngineHost.Seconds(1);
		Assert.Equal(0f, effect.CurAlpha);	// the opening fade is over
		snow.transform.position = new Vector3(-11, 0, 0);
		EngineHost.Seconds(0.5f);
		// At x -11 Snow is in the shade; half a second in, the cover is about half way.
		Assert.InRange(effect.CurAlpha, 0.4f, 0.6f);
		snow.transform.position = Vector3.zero;
		EngineHost.Frames(2);
		// Two frames after leaving, the cover is still almost full; it is clear again 1.1 s later.
		Assert.True(effect.CurAlpha > 0.9f);
		EngineHost.Seconds(1.1f);
		Assert.Equal(0f, effect.CurAlpha);
	}
}
