/*
 * Blends this object's material color from OffColor to OnColor as CurrentState changes, moving a 0
 * to 1 factor each frame by deltaTime over the matching fade time.
 */
using UnityEngine;

/// <summary>
/// Adjusts the color of a rendered thing with smooth blending
/// </summary>
[AddComponentMenu("Actions/Color Action")]
public class ColorAction : StateChangeAction
{
	float _colorFactor = 0.0f;
	
	public Color OnColor = Color.white;
	public Color OffColor = Color.black;
	public float FadeInTime = 1.0f;
	public float FadeOutTime = 1.0f;
	
	public override void Start()
	{
		base.Start();
		// Begins at the end that matches the initial state, so the first frame shows no fade.
		_colorFactor = CurrentState ? 1 : 0;
	}
	
	public void Update()
	{
		if(CurrentState)
		{
			_colorFactor += Time.deltaTime/FadeInTime;
			_colorFactor = Mathf.Min(1.0f, _colorFactor);
		}
		else
		{
			_colorFactor -= Time.deltaTime/FadeOutTime;
			_colorFactor = Mathf.Max(0.0f, _colorFactor);
		}
		
		Color currentColor = Color.Lerp(OffColor, OnColor, _colorFactor);
		
		renderer.material.color = currentColor;
	}
}
