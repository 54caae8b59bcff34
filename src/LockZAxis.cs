using UnityEngine;

[AddComponentMenu("Miscellaneous/Lock Z Axis")]
[ExecuteInEditMode]
public class LockZAxis : BaseScript {

	public float ZValue;

	public void Awake() {
		// Disable this script if this object is marked as static and we are running the game
		if (gameObject.isStatic && Application.isPlaying) {
			enabled = false;
		}
	}

	public void Update() {
		Vector3 position = transform.position;

		if (Mathf.Abs(position.z - ZValue) > 0.00001f) {
			position.z = ZValue;
			transform.position = position;
		}
	}
}
