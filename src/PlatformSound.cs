/*
 * Plays one chosen clip through this object's audio component whenever a matching object enters or
 * leaves its trigger volume. Matching uses the inherited CheckTriggerMatch filter. These overrides
 * don't call the base handlers, so entering or leaving never starts or stops this trigger's
 * Actions.
 */
using UnityEngine;

/// <summary>
/// Plays a sound effect depending on a collision or trigger state.
/// </summary>

[RequireComponent(typeof(Collider))]
[AddComponentMenu("Sound/PlatformSound")]
public class PlatformSound : CollisionTrigger {
	/// <summary>
	/// The sound to play when this object triggers or collides with something.
	/// </summary>
	public AudioClip[] CollisionSoundEffect;
	/// <summary>
	/// Index into CollisionSoundEffect of the clip to play each time.
	/// </summary>
	public int PlayIndex =0;
	public override void OnTriggerEnter(Collider other) {
		if (CheckTriggerMatch(other.gameObject)) {
			playSound();
		}
	}
	
	public override void OnTriggerExit(Collider other) {
		if (CheckTriggerMatch(other.gameObject)) {
			playSound ();
		}
	}

	public override void OnCollisionEnter(Collision info) {
		if (CheckTriggerMatch(info.gameObject)) {
		}
	}
	
	public override void OnCollisionExit(Collision info) {
		if (CheckTriggerMatch(info.gameObject)) {
		}
	}

	void playSound(){
		// With two clips, PlayIndex 0 or 1 plays that clip, and 2 or more plays nothing.
		if (PlayIndex < CollisionSoundEffect.Length) {
			audio.clip = CollisionSoundEffect [PlayIndex];
			audio.Play ();
		}
	}
}
