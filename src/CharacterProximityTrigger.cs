/*
 * Runs its Actions while the two characters are within Proximity of each other, checking every
 * frame and starting or stopping only when that changes.
 */
using UnityEngine;

/// <summary>
/// A trigger that monitors the proximity between two Characters, and then executes Actions.
/// </summary>
[AddComponentMenu("Triggers/Character Proximity Trigger")]
public class CharacterProximityTrigger : BaseTrigger {
	
	/// <summary>
	/// The proximity the characters must be within to start the actions.
	/// </summary>
	public float Proximity = 10f;

	bool _isTriggered = false;

	public void Update() {
		CharacterLogic sandCharacter = CharacterLogic.SandCharacter;
		CharacterLogic snowCharacter = CharacterLogic.SnowCharacter;
		// If either character is missing the state is left as it is, so running actions keep
		// running.
		if (sandCharacter == null || snowCharacter == null) {
			return;
		}
		
		float sqrdist = (sandCharacter.transform.position - snowCharacter.transform.position).sqrMagnitude;
		// Squared comparison: with Proximity 10, a squared distance of 99 is inside and 100 is
		// not.
		bool isWithinRange = sqrdist < Proximity*Proximity;
		if (isWithinRange && !_isTriggered) {
			_isTriggered = true;
			StartGameTriggerActions();
		}
		else if (!isWithinRange && _isTriggered) {
			_isTriggered = false;
			StopGameTriggerActions();
		}
	}
}
