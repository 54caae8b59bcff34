/*
 * Scrolls the material's main texture offset by ScrollSpeed per second.
 */
using UnityEngine;

[AddComponentMenu("Miscellaneous/Fog Plane")]
[RequireComponent(typeof(Renderer))]
public class FogPlane : BaseScript {

	public Vector2 ScrollSpeed;
	
	public void Update() {
		renderer.material.mainTextureOffset += ScrollSpeed * Time.deltaTime;
	}
}
