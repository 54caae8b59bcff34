/*
 * Handles a secondary camera for one character. Before each render it picks the rendering path
 * from the quality settings and hides the per-camera lights not enabled for WhichCharacterToTrack,
 * then restores them after rendering. This is the same light scheme CameraLogic uses, but without
 * any movement or zoom.
 */
using UnityEngine;


[AddComponentMenu("Camera/Magic Camera Logic")]
[RequireComponent(typeof(Camera))]
public class MagicCameraLogic : BaseScript {
	public WhichCharacter WhichCharacterToTrack;	
	public int MinDeferredQuality = 4;
	
	public bool DisableDeferredLighting;
	
	public void Awake() {
		SetLightingMode();
	}
	
	/// <summary>
	/// Unlike CameraLogic, which updates the rendering path in LateUpdate, this camera updates it
	/// just before each render.
	/// </summary>
	public void OnPreRender() {
		SetLightingMode();
		
		foreach (PerCameraLight light in PerCameraLight.AllPerCameraLights) {
			switch (WhichCharacterToTrack) {
				case WhichCharacter.Sand:
					if (!light.EnabledForSand) {
						light.DisableLight();
					}
					break;
				case WhichCharacter.Snow:
					if (!light.EnabledForSnow) {
						light.DisableLight();
					}
					break;
			}
		}
	}
	
	public void OnPostRender() {
		foreach (PerCameraLight light in PerCameraLight.AllPerCameraLights) {
			switch (WhichCharacterToTrack) {
				case WhichCharacter.Sand:
					if (!light.EnabledForSand) {
						light.RestoreLight();
					}
					break;
				case WhichCharacter.Snow:
					if (!light.EnabledForSnow) {
						light.RestoreLight();
					}
					break;
			}
		}
	}
	
	/// <summary>
	/// Deferred lighting is chosen only at or above MinDeferredQuality and when not disabled; the
	/// path is assigned only on a change.
	/// </summary>
	private void SetLightingMode() {
		if (QualitySettings.GetQualityLevel() >= MinDeferredQuality && !DisableDeferredLighting) {
			if (camera.renderingPath != RenderingPath.DeferredLighting) {
				camera.renderingPath = RenderingPath.DeferredLighting;
			}
		} else {
			if (camera.renderingPath != RenderingPath.Forward) {
				camera.renderingPath = RenderingPath.Forward;
			}
		}
	}
}
