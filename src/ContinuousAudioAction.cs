/*
 * Plays the assigned audio source while the state is on and stops it when off; with no source
 * assigned, nothing happens.
 */
using UnityEngine;

[AddComponentMenu("Actions/Continuous Audio Action")]
public class ContinuousAudioAction : StateChangeAction
{
	public AudioSource AudioSource;

	public override void StateOn()
	{
		if(AudioSource != null)
		{
			AudioSource.Play();
		}
	}
	
	public override void StateOff()
	{
		if(AudioSource != null)
		{
			AudioSource.Stop();
		}
	}
}
