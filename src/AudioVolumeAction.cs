/*
 * Ramps Source's volume toward 1 while the state is on and toward 0 while it is off.
 */
using UnityEngine;

[AddComponentMenu("Actions/Audio Volume Action")]
public class AudioVolumeAction : StateChangeAction
{
	public AudioSource Source;
	public float UpTime = 1.0f;
	public float DownTime = 1.0f;
	
	public void Update()
	{
		if( CurrentState )
		{
			// Start music!
			if( !Source.enabled )
			{
				Source.enabled = true;
				Source.Play();
			}
			float newVolume = Source.volume + Time.deltaTime/UpTime;
			newVolume = Mathf.Min(newVolume, 1);
			Source.volume = newVolume;
		}
		else
		{
			float newVolume = Source.volume - Time.deltaTime/DownTime;
			newVolume = Mathf.Max(newVolume, 0);
			Source.volume = newVolume;
		}
	}
}
