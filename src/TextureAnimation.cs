/*
 * Animates a renderer's main texture from a shared TextureSequence, advancing its own clock by
 * PlayRate each frame. With InterpolateTextures set, it also passes the next texture and a blend
 * factor to the material.
 */
using UnityEngine;

[AddComponentMenu("Image Effects/Texture Animation")]
[RequireComponent(typeof(Renderer))]
public class TextureAnimation : BaseScript {

	public TextureSequence Sequence;
	public float PlayRate = 1.0f;
	public bool RandomOffset;
	public bool InterpolateTextures;

	private float _curTime;

	public void Awake()
	{
		ResetAnimation();
	}

	public void Update()
	{
		if(Sequence != null)
		{
			Texture t = Sequence.GetTextureAtTime(_curTime);
			if(t != null)
			{
				renderer.material.mainTexture = t;

				if(InterpolateTextures)
				{
					Texture t2 = Sequence.GetNextTextureAtTime(_curTime);
					if(t2 != null)
					{
						float interpolateFactor = Sequence.GetInterpolateFactor(_curTime);

						renderer.material.SetTexture("_SecondTex", t2);
						// The blend factor travels in the alpha of a color property. For example,
						// Interval 1 at time 2.25 gives 0.25.
						renderer.material.SetColor("_Interpolate", new Color(0.0f, 0.0f, 0.0f, interpolateFactor));
					}
				}
			}
		}

		// The clock advances even when no sequence is set.
		_curTime += Time.deltaTime * PlayRate;
	}

	public void ResetAnimation()
	{
		if(RandomOffset && Sequence != null)
		{
			// A random start desynchronizes instances that share one sequence.
			_curTime = Random.Range(0.0f, Sequence.TimeLength);
		}
		else
		{
			_curTime = 0.0f;
		}
	}
}
