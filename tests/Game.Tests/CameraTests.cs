using System.Linq;
using UnityEngine;
using Xunit;

/// Cameras, split screen, per-camera lights, gestures and the drawing plane (J21-J27).
public class CameraTests
{
	// A small scene of its own, built as the host builds its scenes.
	static void Scene(System.Action build) {
		TestHost.Start(false);
		EngineHost.RegisterScene("Test", build);
		EngineHost.LoadScene("Test");
	}

	// Records whether the lamp was on while this camera rendered.
	class LampProbe : MonoBehaviour
	{
		public Light Lamp;
		public bool? OnWhileRendering;
		void OnPreRender() { OnWhileRendering = Lamp.enabled; }
	}

	static LampProbe MagicCamera(WhichCharacter which, Light lamp) {
		GameObject go = new GameObject(which + " Camera");
		go.AddComponent<MagicCameraLogic>().WhichCharacterToTrack = which;
		LampProbe probe = go.AddComponent<LampProbe>();
		probe.Lamp = lamp;
		return probe;
	}

	[Fact]
	public void LightsOffForACharacterAreOffOnlyWhileItsCameraRendersAndLightingFollowsQuality() {
		LampProbe sand = null, snow = null;
		Light lamp = null;
		Scene(() => {
			lamp = new GameObject("Lamp").AddComponent<PerCameraLight>().light;
			lamp.GetComponent<PerCameraLight>().EnabledForSand = false;
			sand = MagicCamera(WhichCharacter.Sand, lamp);
			snow = MagicCamera(WhichCharacter.Snow, lamp);
		});
		QualitySettings.SetQualityLevel(5);
		EngineHost.Frame();
		Assert.False(sand.OnWhileRendering);
		Assert.True(snow.OnWhileRendering);
		Assert.True(lamp.enabled);
		Assert.Equal(RenderingPath.DeferredLighting, sand.camera.renderingPath);

		// a lamp switched off stays off after the camera that hides it has rendered
		lamp.enabled = false;
		QualitySettings.SetQualityLevel(1);
		EngineHost.Frame();
		Assert.False(lamp.enabled);
		Assert.Equal(RenderingPath.Forward, sand.camera.renderingPath);
	}

	static DrawPlane Plane(int paintPixel) {
		GameObject go = new GameObject("Draw Plane");
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material("Chalkboard");
		DrawPlane plane = go.AddComponent<DrawPlane>();
		plane.PaintPixel = paintPixel;
		return plane;
	}

	static Texture2D Tex(DrawPlane plane) { return (Texture2D)plane.renderer.material.mainTexture; }

	[Fact]
	public void LinesArePaintedByBresenhamWithoutTheirLastPixelAndSquaresAreClipped() {
		DrawPlane plane = null, thick = null;
		Scene(() => { plane = Plane(1); thick = Plane(4); });
		EngineHost.DeliverRpc(plane.networkView, "DrawLineRPC", 0, 0, 4, 2, 1f, 0f, 0f, 1f);
		EngineHost.DeliverRpc(plane.networkView, "DrawLineRPC", 11, 13, 10, 10, 1f, 0f, 0f, 1f);
		Texture2D tex = Tex(plane);
		var red = Enumerable.Range(0, 16).SelectMany(x => Enumerable.Range(0, 16).Select(y => new { x, y }))
			.Where(p => tex.GetPixel(p.x, p.y) == Color.red).Select(p => p.x + "," + p.y);
		// steep lines run along y; either end may come first
		Assert.Equal(new[] { "0,0", "1,0", "2,1", "3,1", "10,10", "10,11", "11,12" }, red);

		EngineHost.DeliverRpc(thick.networkView, "DrawPointRPC", 509, 510, 0f, 0f, 1f, 1f);
		EngineHost.DeliverRpc(thick.networkView, "DrawPointRPC", -1, 5, 0f, 0f, 1f, 1f);
		tex = Tex(thick);
		Assert.Equal(Color.blue, tex.GetPixel(511, 511));
		Assert.Equal(Color.blue, tex.GetPixel(509, 510));
		Assert.Equal(Color.white, tex.GetPixel(508, 510));
		Assert.Equal(Color.white, tex.GetPixel(509, 509));
		Assert.Equal(Color.white, tex.GetPixel(0, 5));
	}

	// Game logic (this machine is the server, so Snow is local), both characters at rest and their cameras.
	static CameraLogic _snowCam, _sandCam;
	static void Level(System.Action more = null) {
		Scene(() => {
			EngineHost.ExecutionOrder[typeof(CameraLogic)] = -100;
			Physics.gravity = Vector3.zero;
			new GameObject("Game Logic").AddComponent<GameLogic>();
			foreach (WhichCharacter which in new[] { WhichCharacter.Snow, WhichCharacter.Sand }) {
				new GameObject(which + "").AddComponent<CharacterLogic>().WhichCharacterIsThis = which;
				CameraLogic cam = new GameObject(which + " Camera").AddComponent<CameraLogic>();
				cam.WhichCharacterToTrack = which;
				cam.ZoomedOutOffset = new Vector3(0, 1, -10);
				cam.ZoomedInOffset = new Vector3(0, 1, -4);
				cam.ZoomSpeed = 2;
				if (which == WhichCharacter.Snow) _snowCam = cam; else _sandCam = cam;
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
		EngineHost.Frames(2);
		Near(new Vector3(0, 1, -10), _snowCam.transform.position);

		// halfway between the radii the view weighs a half (eased), and zoom is refused
		snow.position = new Vector3(6, 0, 0);
		EngineHost.Frames(2);
		Near(new Vector3(8, 3, -15), _snowCam.transform.position);
		_snowCam.SetZoom(true);
		Assert.False(_snowCam.IsZoomed);
		snow.position = new Vector3(10.5f, 0, 0);
		EngineHost.Frames(2);
		Near(new Vector3(10, 5, -20), _snowCam.transform.position);

		// out of the view, zoom is allowed and eases in at ZoomSpeed
		snow.position = new Vector3(-10, 0, 0);
		EngineHost.Frames(2);
		_snowCam.SetZoom(true);
		EngineHost.Seconds(0.25f);
		Assert.InRange(_snowCam.CurZoomFactor, 0.45f, 0.55f);
		EngineHost.Seconds(0.3f);
		Near(new Vector3(-10, 1, -4), _snowCam.transform.position);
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
		Assert.Equal(1f, fade.CurAlpha, 1);
		EngineHost.Seconds(0.5f);
		Assert.InRange(fade.CurAlpha, 0.4f, 0.6f);
		EngineHost.Seconds(0.6f);
		Assert.False(fade.enabled);

		// 1 s to the position, 1 s there, 1 s back (eased)
		pan.OnGameTriggerEnter(null);
		EngineHost.Seconds(0.5f);
		Near(new Vector3(0, 10.5f, -20), _snowCam.transform.position);
		EngineHost.Seconds(1f);
		Near(new Vector3(0, 20, -30), _snowCam.transform.position);
		EngineHost.Seconds(1.6f);
		Near(new Vector3(0, 1, -10), _snowCam.transform.position);

		// after a death the camera drifts to where its character is over KilledMoveTime, then the death colour fades out
		_snowCam.StartDeathAlpha();
		_snowCam.CharacterKilled();
		CharacterLogic.SnowCharacter.transform.position = new Vector3(10, 0, 0);
		EngineHost.Seconds(1f);
		Assert.InRange(_snowCam.transform.position.x, 4.5f, 5.5f);
		Assert.Equal(1f, fade.CurAlpha, 1);
		EngineHost.Seconds(1.1f);
		Near(new Vector3(10, 1, -10), _snowCam.transform.position);
		Assert.InRange(fade.CurAlpha, 0.8f, 0.95f);
	}
}
