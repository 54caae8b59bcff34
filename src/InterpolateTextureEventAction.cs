/*
 * The event loads FromTex and ToTex into the material, and Update then raises the alpha of
 * _Interpolate from 0 to 1 over Duration seconds.
 */
using UnityEngine;

[AddComponentMenu("Actions/Interpolate Texture Event Action")]
[RequireComponent(typeof(Renderer))]
public class InterpolateTextureEventAction : EventAction
{
	public Texture FromTex;
	public Texture ToTex;
	public float Duration = 1;
	
	private float _startTime = float.MinValue;
	private bool _running = false;
	
	public override void DoEvent()
	{
		_startTime = Time.time;
		_running = true;
		
		renderer.material.mainTexture = FromTex;
		renderer.material.SetTexture("_SecondTex", ToTex);
		renderer.material.SetColor("_Interpolate", new Color(0.0f,0.0f,0.0f,0.0f));
	}
	
	public void Update()
	{
		if(_running)
		{
			// InverseLerp clamps, so with Duration 2, one second after the start gives 0.5, and
			// any later time gives 1, which ends the run.
			float factor = Mathf.InverseLerp(_startTime, _startTime + Duration, Time.time);
			renderer.material.SetColor("_Interpolate", new Color(0.0f,0.0f,0.0f,factor));
			
			if(factor >= 1.0f)
			{
				_running = false;
			}
		}	
	}
}
