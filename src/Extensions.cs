/*
 * Extension helpers that swap between the two characters and play a clip on a temporary
 * AudioSource.
 */
using UnityEngine;

public static class Extensions {
    /// <summary>
    /// Any value other than Snow maps to Snow, so Snow gives Sand and Sand gives Snow.
    /// </summary>
    public static WhichCharacter Other(this WhichCharacter whichCharacter) {
        if (whichCharacter == WhichCharacter.Snow) {
            return WhichCharacter.Sand;
        } else {
            return WhichCharacter.Snow;
        }
    }

    /// <summary>
    /// Plays a one shot sound and then destroys the oneshot object.
    /// </summary>
    public static void PlayOneShotFixed(this AudioSource source, AudioClip clip, float volume = 1) {
        if(source == null || clip == null) {
            return;
        }

        // The added AudioSource is destroyed after the clip's length, and the original source
        // keeps its own settings.
        var newSource = source.gameObject.AddComponent<AudioSource>();
        newSource.PlayOneShot(clip, volume);

        Object.Destroy(newSource, clip.length);
    }
}
