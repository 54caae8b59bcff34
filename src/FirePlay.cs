/*
 * Shows a fire object on demand. Awake hides the renderer and sets any movie texture to loop.
 * StartFire shows the renderer, plays the movie and a start sound, and StopFire hides the renderer
 * again.
 */
using UnityEngine;

public class FirePlay : BaseScript {

	public AudioClip FireStartSound;
	private MovieTexture _fireMovie;
	
	#region Monobehaviors

	void Awake()
	{
		Texture t = renderer.material.GetTexture("_MainTex");
		if (t!= null && t is MovieTexture) 
		{
			_fireMovie= t as MovieTexture;
			_fireMovie.loop = true;
		}

		renderer.enabled = false;
	}

	#endregion


	public void StartFire()
	{
		renderer.enabled = true;
		// StopFire never pauses the movie, so this check avoids calling Play on a movie that is
		// already running.
		if (_fireMovie != null && !_fireMovie.isPlaying)
		{
			_fireMovie.Play();
		}
		if (audio != null && FireStartSound != null)
		{
			audio.clip = FireStartSound;
			audio.volume = 10;
			audio.Play();
		}
	}
	public void StopFire()
	{
		renderer.enabled = false;
	}
}
