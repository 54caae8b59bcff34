using UnityEngine;

/// <summary>
/// Action that starts the positive camera fade effect.
/// </summary>
[AddComponentMenu("Actions/Camera Fade Action")]
public class CameraFadeAction : EventAction
{
	public override void DoEvent()
	{	
		// Start fade-in
		CameraLogic.LocalCamera.StartCutSceneAlphaIn();
        CameraLogic.RemoteCamera.StartCutSceneAlphaIn();
	}
}
