/*
 * Asset holding a set of clips; Play picks one at random and plays it on the given source at
 * Volume.
 */
using UnityEngine;

public class RandomSoundEffect : ScriptableObject
{
    public AudioClip[] Clips;
    public float Volume = 1.0f;

    public void Play(AudioSource source)
    {
		if (source == null)
        {
            throw new System.NullReferenceException();
        }
        if (Clips != null && Clips.Length > 0)
        {
            // Integer Random.Range excludes its upper bound, so the index always stays in range.
            AudioClip clip = Clips[Random.Range(0, Clips.Length)];
            source.PlayOneShotFixed(clip, Volume);
        }
    }
}
