/*
 * Drives the CCFadeEffect on the same object: state on starts a fade in with FadeColor, and state
 * off starts a fade out.
 */
using UnityEngine;

[RequireComponent(typeof(CCFadeEffect))]
[AddComponentMenu("Actions/Fade Effect Action")]
public class FadeEffectAction : StateChangeAction
{	
	public Color FadeColor;
	
	CCFadeEffect _fadeEffect;
	
	public override void Awake()
	{
		// Standard Awake call.  Required once per action.
		base.Awake();
		
		// Cached here because Awake runs before Start, where the base class first calls StateOn or
		// StateOff.
		_fadeEffect = GetComponent<CCFadeEffect>();
	}
	
	public override void StateOn()
	{
		_fadeEffect.StartFadeIn(FadeColor, false);
	}
	
	public override void StateOff()
	{
		if(_fadeEffect.enabled)
		{
			_fadeEffect.StartFadeOut(FadeColor, false);
		}
	}
}
