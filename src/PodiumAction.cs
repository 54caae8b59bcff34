/*
 * Reveals a character's invisibility and mirrors it on a renderer. StateOn and StateOff ask the
 * character to reveal or unreveal over the fade times. Each frame, Update picks the blend texture
 * for that character and sets _BlendFactor from the character's invisibility alpha scale.
 */
using UnityEngine;

[AddComponentMenu("Actions/Podium Action")]
public class PodiumAction : StateChangeAction
{
	public WhichCharacter CharacterToReveal;
	public Renderer RendererToBlend;
	
	public Texture SandTexture;
	public Texture SnowTexture;
	
	public float FadeInTime = 1.0f;
	public float FadeOutTime = 1.0f;

	
	public void Update()
	{
		if(RendererToBlend != null)
		{
			Texture blendTexToSet = null;
			// A character other than Sand or Snow leaves the blend texture null.
			switch(CharacterToReveal)
			{
			case WhichCharacter.Sand:
				blendTexToSet = SandTexture;
				break;
			case WhichCharacter.Snow:
				blendTexToSet = SnowTexture;
				break;
			}
			
			RendererToBlend.material.SetTexture("_BlendTex", blendTexToSet);
			
			CharacterLogic theCharacter = CharacterLogic.GetCharacter(CharacterToReveal);
			if(theCharacter != null && !theCharacter.IsDead)
			{
				RendererToBlend.material.SetFloat("_BlendFactor", theCharacter.InvisibilityAlphaScale);
			}
			else
			{
				// A missing or dead character shows no blend.
				RendererToBlend.material.SetFloat("_BlendFactor", 0.0f);
			}
		}
	}
	
	public override void StateOn()
	{
		CharacterLogic theCharacter = CharacterLogic.GetCharacter(CharacterToReveal);
		if(theCharacter != null)
		{
			theCharacter.RevealInvisibility(FadeInTime);
		}
	}
	
	public override void StateOff()
	{
		CharacterLogic theCharacter = CharacterLogic.GetCharacter(CharacterToReveal);
		if(theCharacter != null)
		{
			theCharacter.UnrevealInvisibility(FadeOutTime);
		}
	}
}
