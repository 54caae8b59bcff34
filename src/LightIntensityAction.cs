/*
 * Adds up to IntensityToAdd to the linked light, easing a 0 to 1 factor toward the state each
 * frame and passing the scaled amount on every frame.
 */
using UnityEngine;

[AddComponentMenu("Actions/Light Intensity Action")]
public class LightIntensityAction : StateChangeAction
{
	public LightLogic Light;
	public float FadeUpTime = 1.0f;
	public float FadeDownTime = 1.0f;
	
	public float IntensityToAdd;
	
	float _curFactor = 0.0f;
	
	public override void Start()
	{
		base.Start();
		_curFactor = CurrentState ? 1 : 0;
	}
	
	public void Update()
	{
		if(CurrentState)
		{
			_curFactor += Time.deltaTime/FadeUpTime;
			_curFactor = Mathf.Min(1.0f, _curFactor);
		}
		else
		{
			_curFactor -= Time.deltaTime/FadeDownTime;
			_curFactor = Mathf.Max(0.0f, _curFactor);
		}
		
		float finalIntensity = Mathf.Lerp(0, IntensityToAdd, _curFactor);
		
		if(Light != null)
		{
			// Called every frame, even at factor 0, where the added amount is 0.
			Light.AddIntensity(finalIntensity);
		}
	}
}
