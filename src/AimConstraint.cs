/*
 * Turns this object every ordered late update so that its local aimAxis points at target and its
 * local upAxis leans toward a world up vector, which worldUpObject's rotation can turn.
 * LookRotation(aimAxis, upAxis) maps forward onto aimAxis, so its inverse maps aimAxis back to
 * forward. The look rotation toward the target then maps forward onto the target direction.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Character/Aim Constraint")]
public class AimConstraint : MonoBehaviour {
	public Transform target;
	public Vector3 aimAxis = Vector3.forward;
	public Vector3 upAxis = Vector3.up;
	public Transform worldUpObject;
	public bool isCached = true;
	public Vector3 worldUpVector = Vector3.up;

	private Vector3 rotatedWorldUpVector;
	private Quaternion fromNormalRotation;

	public void Start() {
		// Without a worldUpObject this copy is never refreshed, so edits to worldUpVector after
		// Start are ignored.
		rotatedWorldUpVector = worldUpVector;
		fromNormalRotation = Quaternion.Inverse(Quaternion.LookRotation(aimAxis, upAxis));
	}
	
	public void OrderedLateUpdate() {
		if (target != null) {
			if (worldUpObject) {
				rotatedWorldUpVector = worldUpObject.rotation * worldUpVector;
			}
			
			Quaternion desiredRotation;
			// The cached path keeps the aimAxis and upAxis from Start; only the uncached branch
			// sees later edits.
			if (isCached) {
				//doing this because I cache the toNormalRotation and multiply this at the end instead of everytime
				desiredRotation = Quaternion.LookRotation(target.position - transform.position, rotatedWorldUpVector) * fromNormalRotation;
			}
			else {
				desiredRotation = Quaternion.LookRotation(target.position - transform.position, rotatedWorldUpVector) * Quaternion.Inverse(Quaternion.LookRotation(aimAxis, upAxis));
			}
			
			if (desiredRotation != transform.rotation) {
				transform.rotation = desiredRotation;
			}
		}
	}
}
