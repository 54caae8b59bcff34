/*
 * On the machine whose local character matches CameraToZoom, a positive scroll calls SetZoom(true)
 * on that camera and a negative scroll calls SetZoom(false). Zero scroll or a missing camera does
 * nothing.
 */
using UnityEngine;

[AddComponentMenu("Camera/Zoom By Scroll Wheel")]
public class ZoomByScrollWheel : BaseScript {
	public WhichCharacter CameraToZoom;
	
	public void Update () {
		if (CameraToZoom == GameLogic.Current.GetLocalCharacter()) {
			CameraLogic cameraToZoom = CameraLogic.GetCamera(CameraToZoom);
			
			if (cameraToZoom != null) {
				float scroll = Input.GetAxis("Mouse ScrollWheel");
				
				if (scroll > 0) {
					cameraToZoom.SetZoom(true);
				}
				else if (scroll < 0){
					cameraToZoom.SetZoom(false);
				}
			}
		}
	}
}
