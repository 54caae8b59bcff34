/*
 * Starts the listed triggers' game actions when the state turns on and stops them when it turns
 * off. A flag turns repeated on or off calls into no-ops.
 */
using UnityEngine;

[AddComponentMenu("Actions/Trigger Action")]
public class TriggerAction : StateChangeAction {
	public BaseTrigger[] TriggersToControl;
	
	/// <summary>
	/// Keeps each trigger's start and stop calls paired, one stop for each start.
	/// </summary>
	private bool _isStarted = false;
		
	public override void StateOn() {
		if (!_isStarted) {
			_isStarted = true;
			
			if (TriggersToControl != null) {
				foreach (BaseTrigger curTrigger in TriggersToControl) {
					curTrigger.StartGameTriggerActions();
				}
			}
		}
	}
	
	public override void StateOff() {
		if (_isStarted) {
			_isStarted = false;
			
			if (TriggersToControl != null) {
				foreach (BaseTrigger curTrigger in TriggersToControl) {
					curTrigger.StopGameTriggerActions();
				}
			}
		}
	}
}
