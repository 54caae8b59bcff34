/*
 * On each allowed event, plays the assigned random sound effect through the assigned source, and
 * does nothing if either one is unassigned.
 */
using UnityEngine;

[AddComponentMenu("Actions/Audio Event Action")]
public class AudioEventAction : EventAction
{
	public RandomSoundEffect SoundEffect;
	public AudioSource AudioSource;
	
	public override void DoEvent()
	{
		if((SoundEffect != null) && (AudioSource != null)) {
			SoundEffect.Play(AudioSource);
		}
	}
}
