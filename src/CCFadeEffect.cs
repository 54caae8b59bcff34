/*
 * Blends each rendered frame toward a fade color through a shader material, with CurAlpha as the
 * blend amount. The start and set calls store the color, a per-second alpha rate and the pure
 * flag, and they enable the component. Update then moves CurAlpha by that rate until it reaches 0
 * or 1, and OnRenderImage pushes color, alpha and flag to the material before blitting. Reaching 0
 * disables the component, so the effect stops rendering until another call re-enables it.
 */
using UnityEngine;

[AddComponentMenu("Image Effects/CC Fade Effect")]
[ExecuteInEditMode]
public class CCFadeEffect : ImageEffectBase
{
	[System.NonSerialized]
	public float CurAlpha;
	private Color _fadeColor = Color.white;

	//use pure color option
	private float _usePureColor;

	//Transition Time
	public float AlphaInTime= 1.0f;
	public float AlphaOutTime = 1.0f;

	public float AlphaDelta = 0.01f;
	private float _alphaDelta;
	#region  Monobehaviors

	void OnRenderImage (RenderTexture source, RenderTexture destination) 
	{
		material.SetColor("_FadeColor",_fadeColor);
		material.SetFloat("_FadeAlpha",CurAlpha);
		material.SetFloat("_UsePureColor",_usePureColor);

		Graphics.Blit (source, destination, material);
	}
	#endregion

	public void StartFadeIn(Color fadeColor, bool pure = false)
	{
		StartFadeIn(fadeColor, AlphaInTime, pure);
	}
	public void StartFadeIn(Color fadeColor, float pAlphatime, bool pure = false)
	{
		_fadeColor = fadeColor;
		// The rate is per second: a pAlphatime of 2 gives 0.5. CurAlpha is not reset here, so the
		// fade-in continues from whatever alpha is current.
		_alphaDelta = 1F / pAlphatime;
		enabled = true;
		_usePureColor = (pure == true) ? 1 : 0;
	}

	public void StartFadeOut(Color fadeColor, bool pure = false)
	{
		StartFadeOut (fadeColor, AlphaOutTime, pure);

	}
    public void StartFadeOut(Color fadeoutColor,float pAlphatime, bool pure = false)
    {
		_fadeColor = fadeoutColor;
		// A fade-out always starts from full alpha, whatever the current value.
		CurAlpha = 1;
		enabled = true;
		_usePureColor = (pure == true) ? 1 : 0;
		_alphaDelta = -1F/pAlphatime;
    }

	public void SetAlpha(Color color, float alpha, bool pure = true)
	{
		_fadeColor = color;
		CurAlpha = alpha;
		enabled = true;
		_usePureColor = (pure == true) ? 1 : 0;
		// A zero rate makes Update leave the alpha where it was set.
		_alphaDelta = 0.0F;
	}



	public void Update()
	{
		if(_alphaDelta != 0)
		{
			// For example, a rate of 1 at 60 fps adds about 0.0167 per frame.
			CurAlpha += _alphaDelta*Time.deltaTime;
			if(CurAlpha > 1)
			{
				CurAlpha = 1;
				_alphaDelta = 0;
			}
			if(CurAlpha < 0)
			{
				CurAlpha = 0;
				_alphaDelta = 0;
				// Only reaching zero disables the effect; at 1 it keeps rendering at full blend.
				enabled = false;
			}
		}
	}




}
