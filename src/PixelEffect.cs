/*
 * Pixelates and posterizes the camera image by passing the block size and a color-level factor to
 * the shader before blitting.
 */
using UnityEngine;

[AddComponentMenu("Image Effects/Pixelate")]
[ExecuteInEditMode]
public class PixelEffect : ImageEffectBase
{
	public int PixelWidth = 32;
	public int PixelHeight = 32;

	public int BitsPerColorChannel = 2;

	void OnRenderImage (RenderTexture source, RenderTexture destination) 
	{
		material.SetVector("_PixelSize", new Vector4(PixelWidth, PixelHeight));
		// The factor is a power of two: 2 bits gives 1<<2, which is 4.
		material.SetFloat("_ColorChannelFactor", (1 << BitsPerColorChannel));
		Graphics.Blit (source, destination, material);
	}
}
