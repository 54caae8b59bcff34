/*
 * Fades the current character GUI's alpha toward 1 while the state is on and toward 0 while it is
 * off, changing it per second by one over the matching duration.
 */
using UnityEngine;

[AddComponentMenu("Actions/Gui Alpha Action")]
public class GuiAlphaAction : StateChangeAction
{
	public float FadeOutDuration = 1.0f;
	public float FadeInDuration = 1.0f;
	
	public void Update()
	{
		// With no GUI yet, there is nothing to fade this frame.
		if(CharacterGUI.Current == null)
		{
			return;
		}
		
		if(CurrentState)
		{
			float deltaAlpha = Time.deltaTime/FadeInDuration;
			float newAlpha = CharacterGUI.Current.CurrentAlpha;
			newAlpha = Mathf.Min(newAlpha + deltaAlpha, 1.0f);
			CharacterGUI.Current.CurrentAlpha = newAlpha;
		}
		else
		{
			float deltaAlpha = Time.deltaTime/FadeOutDuration;
			float newAlpha = CharacterGUI.Current.CurrentAlpha;
			newAlpha = Mathf.Max(newAlpha - deltaAlpha, 0.0f);
			CharacterGUI.Current.CurrentAlpha = newAlpha;
		}
	}
}
