/*
 * Fades this object's material alpha between OffAlpha and OnAlpha as CurrentState changes. Update
 * moves a 0 to 1 factor toward the state each frame and writes the blended alpha.
 */
using UnityEngine;

/// <summary>
/// Adjusts the alpha of a rendered thing with smooth blending
/// </summary>
[RequireComponent(typeof(Renderer))]
[AddComponentMenu("Actions/Alpha Action")]
public class AlphaAction : StateChangeAction
{
	float _curAlphaFactor = 0.0f;
	
	public float OnAlpha = 1.0f;
	public float OffAlpha = 0.5f;
	public float FadeInTime = 1.0f;
	public float FadeOutTime = 1.0f;
	
	public override void Start()
	{
		base.Start();
		_curAlphaFactor = CurrentState ? 1 : 0;
	}
	
	public void Update()
	{
		if(CurrentState)
		{
			// With FadeInTime 2, a 0.5 s frame adds 0.25, so a full fade takes 2 s.
			_curAlphaFactor += Time.deltaTime/FadeInTime;
			_curAlphaFactor = Mathf.Min(1.0f, _curAlphaFactor);
		}
		else
		{
			_curAlphaFactor -= Time.deltaTime/FadeOutTime;
			_curAlphaFactor = Mathf.Max(0.0f, _curAlphaFactor);
		}

		Color color = renderer.material.color;
		color.a = Mathf.Lerp(OffAlpha, OnAlpha, _curAlphaFactor);
		renderer.material.color = color;
	}
}
