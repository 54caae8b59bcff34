/*
 * Lets other code start or stop an assigned AudioSource; both calls do nothing when no source is
 * set.
 */
using UnityEngine;

/// <summary>
/// Starts and stops playback of an AudioSource.
/// </summary>
[AddComponentMenu("Sound/MovingSound")]
public class MovingSound : BaseScript {
	/// <summary>
	/// The direction to move on.
	/// </summary>
	public MoveDirection Direction;
	/// <summary>
	/// The audio source to play.
	/// </summary>
	public AudioSource AudioSource;

	public enum MoveDirection {
		MoveBoth,
		MoveX,
		MoveY,
	}

	public void startPlay() {
		if (AudioSource != null) {
			AudioSource.Play();
		}
	}

	public void stopPlay() {
		// Stop is only called on a source that is currently playing, so stopping an idle or
		// missing source is a no-op.
		if (AudioSource != null && AudioSource.isPlaying) {
			AudioSource.Stop();
		}
	}
}
