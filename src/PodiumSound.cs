/*
 * Plays one chosen clip through this object's audio component when a matching object enters its
 * trigger volume. The overrides replace the base handlers, so this trigger's Actions are never
 * started or stopped here.
 */
using UnityEngine;

/// <summary>
/// Plays a sound effect depending on a collision or trigger state.
/// </summary>
[AddComponentMenu("Sound/PlatformSound")]
[RequireComponent(typeof(Collider))]
public class PodiumSound : CollisionTrigger {
	/// <summary>
	/// The sound to play when this object triggers or collides with something.
	/// </summary>
	public AudioClip[] CollisionSoundEffect;
	public int PlayIndex = 0;

	public override void OnTriggerEnter(Collider other) {
		if (CheckTriggerMatch(other.gameObject)) {
			playSound();
		}
	}
	
	/// <summary>
	/// Left empty so leaving the volume neither plays a sound nor runs the base exit handling.
	/// </summary>
	public override void OnTriggerExit(Collider other) {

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
		// With three clips, PlayIndex 3 or more plays nothing.
		if (PlayIndex < CollisionSoundEffect.Length) {
			audio.clip = CollisionSoundEffect [PlayIndex];
			audio.Play ();
		}
	}


}
