/*
 * In the editor, draws a translucent filled box and a wire box for a BoxCollider in the object's
 * own space; other collider types draw nothing.
 */
using UnityEngine;

[AddComponentMenu("Miscellaneous/Draw Collider Gizmo")]
[RequireComponent(typeof(Collider))]
public class DrawColliderGizmo : BaseScript {

	public Color Color = new Color(1, 1, 1, 0.1f);
	public Color WireframeColor = new Color(1, 1, 1, 0.5f);

	public void OnDrawGizmos() {
		if (collider is BoxCollider) {
			BoxCollider boxCollider = (BoxCollider)collider;
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.color = Color;
			Gizmos.DrawCube(boxCollider.center, boxCollider.size);
			Gizmos.color = WireframeColor;
			Gizmos.DrawWireCube(boxCollider.center, boxCollider.size);
		}
	}
}
