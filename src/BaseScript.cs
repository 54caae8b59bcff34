/*
 * Base MonoBehaviour whose static helpers test layer masks, check whether any of several keys is
 * held or pressed, and flip screen coordinates to GUI coordinates; it also converts world points
 * into the parent's local space.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseScript : MonoBehaviour {
	public static bool CheckLayerMask(int layer, LayerMask layerMask) {
		// Layer 3 tests bit 8 of the mask; a nonzero AND means the layer is in the mask.
		return ((1 << layer) & layerMask) != 0;
	}

	public static bool IsKeyDown(IEnumerable<KeyCode> keys) {
		if (keys != null) {
			foreach(KeyCode keyCode in keys) {
				if(Input.GetKey(keyCode)) {
					return true;
				}
			}
		}
		
		return false;
	}
	
	public static bool WasKeyPressed(IEnumerable<KeyCode> keys) {
		if (keys != null) {
			foreach(KeyCode keyCode in keys) {
				if(Input.GetKeyDown(keyCode)) {
					return true;
				}
			}
		}
		
		return false;
	}
	
	public static Vector3 ScreenToGuiPos(Vector3 inputPos) {
		// Screen space counts y up from the bottom and GUI space counts down from the top, so y
		// becomes height minus y.
		return new Vector3(inputPos.x, Screen.height - inputPos.y, inputPos.z);
	}
	
	// Transforms a world point into a local one by using the parent transform
	public Vector3 WorldPointToLocal(Vector3 worldPoint) {
		if (transform.parent != null) {
			return transform.parent.InverseTransformPoint(worldPoint);
		} else {
			return worldPoint;
		}
	}
}
