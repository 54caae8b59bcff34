/*
 * Starts its Actions after a short delay when an allowed character calls while within Proximity,
 * and stops them Duration seconds later. Every enabled instance is kept in a shared static list so
 * character code can find triggers to call. OnCall only schedules a start time; Update later turns
 * it into a start and a stop deadline. Calling again while actions run reschedules the start,
 * which pushes the stop deadline back without restarting the actions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using System.Linq;

/// <summary>
/// A trigger that fires off when characters are near it and they call to it
/// </summary>
[AddComponentMenu("Triggers/Call Trigger")]
public class CallTrigger : BaseTrigger {
	/// <summary>
	/// Whether this trigger cares about the specific character.
	/// </summary>
	public WhichCharacter Character;

	/// <summary>
	/// Whether either character can trigger this.
	/// </summary>
	public bool BothCharacters;

	/// <summary>
	/// Proximity a character must be to this trigger to activate it.
	/// </summary>
	public float Proximity = 3;

	/// <summary>
	/// How long to wait before the startGameTriggerActions are called.
	/// </summary>
	public float Delay = 0.3f;

	/// <summary>
	/// The amount of time after the startGameTriggerActions are called to stop the performed actions.
	/// </summary>
	public float Duration = 5;

	/// <summary>
	/// List of all call triggers for use in CharacterLogic.
	/// </summary>
	static readonly List<CallTrigger> _allCallTriggers = new List<CallTrigger>();

	/// <summary>
	/// A read-only view over the shared list, so later adds and removes show through it.
	/// </summary>
	public static ReadOnlyCollection<CallTrigger> AllCallTriggers {
		get {
			return _allCallTriggers.AsReadOnly();
		}
	}
	
	/// <summary>
	/// Time at which a pending call should start the actions; null when no call is pending.
	/// </summary>
	float? _startActionsAt;
	bool _actionsStarted;
	/// <summary>
	/// Time.time at which running actions stop; only read while _actionsStarted is true.
	/// </summary>
	float _stopActionsAt;

	#region Unity Interface
	
	public override void OnEnable() {
		base.OnEnable();
		_allCallTriggers.Add(this);
	}

	public override void OnDisable() {
		base.OnDisable();
		_allCallTriggers.Remove(this);

		// Clearing the pending start means a re-enabled trigger doesn't fire from a call made
		// before it was disabled.
		if (_actionsStarted) {
			StopGameTriggerActions();
			_actionsStarted = false;
		}
		_startActionsAt = null;
	}

	public void Update() {
		// The stop check runs before the start check, so if a pending start falls on the stop
		// frame, the actions stop and start again in that frame.
		if (_actionsStarted && Time.time >= _stopActionsAt) {
			StopGameTriggerActions();
			_actionsStarted = false;
		}

		if (_startActionsAt != null && Time.time >= _startActionsAt.Value) {
			if (!_actionsStarted) {
				StartGameTriggerActions();
				_actionsStarted = true;
			}
			
			// With Delay 0.3 and Duration 5, a call at t=10 starts actions on the first frame at
			// or after t=10.3 and stops them about 5 seconds after that frame.
			_stopActionsAt = Time.time + Duration;
			_startActionsAt = null;
		}
	}

	#endregion
	
	/// <summary>
	/// Triggers the actions.
	/// </summary>
	/// <param name='character'>The character the trigger has been called from.</param>
	public void OnCall(CharacterLogic character) {
		if (character == null) {
			throw new ArgumentNullException("character");
		}
		if (!BothCharacters && character.WhichCharacterIsThis != Character) {
			return;
		}
		
		float distSqr = (transform.position - character.transform.position).sqrMagnitude;
		// Squared distances avoid a square root: Proximity 3 means within 9 squared units. A call
		// while a start is already pending is ignored, so repeated calls don't delay it.
		if (distSqr < Proximity*Proximity && _startActionsAt == null) {
			_startActionsAt = Time.time + Delay;
		}
	}
}
