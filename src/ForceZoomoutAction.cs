/*
 * On the event, tells the chosen character's camera to zoom out; if no camera is found, nothing
 * happens.
 */
using UnityEngine;

[AddComponentMenu("Actions/Force Zoomout Action")]
public class ForceZoomoutAction : EventAction
{
	public WhichCharacter CharacterToZoomOut;
	
	public override void DoEvent()
	{
		CameraLogic camera = CameraLogic.GetCamera(CharacterToZoomOut);
		if(camera != null)
		{
			camera.SetZoom(false);
		}
	}
}
