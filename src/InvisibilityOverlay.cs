/*
 * After the local character's camera renders, draws a full-screen textured quad. Its alpha is the
 * overlay material's alpha scaled by the larger of ForceOverlay and, while the character lives,
 * its InvisibilityAlphaScale.
 */
using UnityEngine;

[AddComponentMenu("Camera/Invisibility Overlay")]
[RequireComponent(typeof(Camera))]
public class InvisibilityOverlay : BaseScript {
	public Material OverlayMaterial;
	
	public WhichCharacter Character;
	public float ForceOverlay;

	private Material _material;
	
	public void Start() {
		// Works on a copy, so setting the colour each frame leaves the OverlayMaterial asset
		// unchanged.
		_material = new Material(OverlayMaterial);
	}
	
	public void OnPostRender() {
		if (OverlayMaterial == null) return;
		// Only the camera whose Character is the local player's draws the overlay.
		if (Character != GameLogic.Current.GetLocalCharacter()) return;
		
		CharacterLogic character = CharacterLogic.GetCharacter(Character);
		
		float overlayFactor = ForceOverlay;
		if (character != null && !character.IsDead) {
			overlayFactor = Mathf.Max(overlayFactor, character.InvisibilityAlphaScale);
		}
		
		// Nothing is drawn when the factor is 0: a dead or absent character with ForceOverlay 0
		// gets no overlay.
		if (overlayFactor == 0f) return;
		
		Color matColor = OverlayMaterial.color;
		matColor.a *= overlayFactor;
		_material.color = matColor;
		
		GL.PushMatrix();
		_material.SetPass(0);
		
		// LoadOrtho maps 0..1 to the full viewport, so the quad below covers the whole screen.
		GL.LoadOrtho();
		
		GL.Begin (GL.QUADS);
		GL.TexCoord2(0f, 0f);
		GL.Vertex3(0f, 0f, 0f);
		GL.TexCoord2(0f, 1f);
		GL.Vertex3(0f, 1f, 0f);
		GL.TexCoord2(1f, 1f);
		GL.Vertex3(1f, 1f, 0f);
		GL.TexCoord2(1f, 0f);
		GL.Vertex3(1f, 0f, 0f);
		GL.End();
		
		GL.PopMatrix();
	}
}
