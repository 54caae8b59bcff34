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
}
