/*
 * Holds a list of Actions and tells each one when this trigger starts or stops, passing itself
 * along. IsStarted makes both calls idempotent: a second start without a stop does nothing, and
 * stop does nothing unless started. Subclasses can therefore call them whenever their own
 * condition changes. Disabling the component stops any running actions.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Triggers that can run GameTrigger Actions.
/// </summary>
[AddComponentMenu("Triggers/Basic Trigger")]
public class BaseTrigger : Trigger {
	/// <summary>
	/// The actions performed by this trigger.
	/// </summary>
	public Action[] Actions;

	/// <summary>
	/// The color this trigger signifies.
	/// </summary>
	public SignifierColor SignifierColor;

	/// <summary>
	/// True while the actions of this trigger have been started and not yet stopped.
	/// </summary>
	public bool IsStarted { get; private set; }

	public override void OnDisable() {
		// The base handler runs first, then the actions are stopped so none stay running while
		// this trigger is disabled.
		base.OnDisable();

		// Stop all GameTrigger Actions on this trigger.
		StopGameTriggerActions();
	}
	
	public virtual void OnDrawGizmosSelected() {
		if (Actions != null) {
			Gizmos.color = new Color(1, 1, 1, 0.5f);
			foreach (Action action in Actions.Where(action => action != null)) {
				Gizmos.DrawLine(transform.position, action.transform.position);
			}
		}
	}

	/// <summary>
	/// Starts to execute the actions.
	/// </summary>
	public virtual void StartGameTriggerActions() {
		// Null entries are skipped, but the trigger still counts as started afterwards.
		if (Actions != null && !IsStarted) {
			foreach (Action action in Actions) {
				if(action != null) {
					action.OnGameTriggerEnter(this);
				}
			}
			IsStarted = true;
		}
	}

	/// <summary>
	/// Stops the execution of the actions.
	/// </summary>
	public virtual void StopGameTriggerActions() {
		if (Actions != null && IsStarted) {
			foreach (Action action in Actions) {
				if(action != null) {
					action.OnGameTriggerExit(this);
				}
			}
			IsStarted = false;
		}
	}

	/// <param name="action">The Action in question.</param>
	/// <returns>True if this trigger controls the action.</returns>
	public override bool ReferencesAction(Action action) {
		// Array.IndexOf returns -1 when the action is absent; a null Actions array references
		// nothing.
		return Actions != null && Array.IndexOf(Actions, action) >= 0;
	}
	
}
