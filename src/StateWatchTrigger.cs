/*
 * Forwards a StateChangeAction's boolean state to trigger actions: they start when the watched
 * state turns true and stop when it turns false. Nothing happens until both the Sand and Snow
 * characters exist.
 */
using UnityEngine;

[AddComponentMenu("Triggers/State Watch Trigger")]
public class StateWatchTrigger : BaseTrigger
{
	public StateChangeAction StateToWatch;

	/// <summary>
	/// This starts false, so a state that is already true fires once both characters exist.
	/// </summary>
	private bool _lastState;

	#region Monobehaviors

	public void Update() {
        if (CharacterLogic.GetCharacter(WhichCharacter.Sand) == null || CharacterLogic.GetCharacter(WhichCharacter.Snow) == null) {
            return;
        }
		if(StateToWatch != null && StateToWatch.CurrentState != _lastState)
		{
			if(StateToWatch.CurrentState)
			{
				StartGameTriggerActions();
			}
			else
			{
				StopGameTriggerActions();
			}
			_lastState = StateToWatch.CurrentState;
		}
	}

	public override void OnDrawGizmosSelected()
	{
		base.OnDrawGizmosSelected();

		if (StateToWatch != null)
		{
			Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 0.5f);
			Gizmos.DrawLine(transform.position, StateToWatch.transform.position);
		}
	}

	#endregion

}
