/*
 * Shows SwapTexture on this object's material while the state is on, playing SoundToPlay if one is
 * set, and puts back the starting texture when off.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
[AddComponentMenu("Actions/Texture Swap Action")]
public class TextureSwapAction : StateChangeAction
{
	public Texture SwapTexture; // Texture to show when on
	public AudioSource SoundToPlay;

	Texture _originalTexture;

	public override void Start()
	{
		// Read before base.Start, which may call StateOff, and StateOff needs this texture.
		_originalTexture = renderer.material.GetTexture("_MainTex");
		base.Start();
	}

	public override void StateOn()
	{
		renderer.material.SetTexture("_MainTex", SwapTexture);
		
		if(SoundToPlay != null)
		{
			SoundToPlay.Play();
		}
	}
	
	public override void StateOff()
	{
		renderer.material.SetTexture("_MainTex", _originalTexture);
	}
}
