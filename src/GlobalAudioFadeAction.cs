/*
 * Lowers the global listener volume toward 0 while the state is on and raises it toward 1 while it
 * is off.
 */
using UnityEngine;

[AddComponentMenu("Actions/Global Audio Fade Action")]
public class GlobalAudioFadeAction : StateChangeAction
{
	public WhichCharacter Character;
	public float UpTime = 1.0f;
	public float DownTime = 1.0f;
	public bool CharacterMatters = true;
	
	public void Update()
	{
		// With CharacterMatters set, only the player whose local character matches Character hears
		// the change.
		if(CharacterMatters && Character != GameLogic.Current.GetLocalCharacter())
		{
			return;
		}
		
		if( CurrentState )
		{
			float newVolume = AudioListener.volume - Time.deltaTime/DownTime;
			newVolume = Mathf.Max(newVolume, 0);
			AudioListener.volume = newVolume;
		}
		else
		{
			float newVolume = AudioListener.volume + Time.deltaTime/UpTime;
			newVolume = Mathf.Min(newVolume, 1);
			AudioListener.volume = newVolume;
		}
	}
}
