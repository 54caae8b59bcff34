/*
 * Runs one action per keyframe of the KeyframedObject on the same object, chosen by its
 * KeyframeIndex. Update reacts only when that index changes. In EnterWaitExit mode the previous
 * action is exited and the new one entered and left active; in EnterExitWait mode the new action
 * is entered and exited at once. Out-of-range indices and null slots are skipped.
 */
using UnityEngine;
using System.Linq;

[AddComponentMenu("Triggers/Keyframe Trigger")]
[RequireComponent(typeof(KeyframedObject))]
public class KeyframeTrigger : Trigger
{
	public Action[] KeyframeActions;

	public enum KeyframeMode
	{
		EnterWaitExit,
		EnterExitWait
	}

	public KeyframeMode Mode;

	/// <summary>
	/// -1 marks that no keyframe has been seen yet, so the first Update runs the change logic and
	/// has nothing to exit.
	/// </summary>
	private int _lastKeyframeIndex = -1;

	#region Monobehaviors

	public void Update()
	{
		if(KeyframeActions != null)
		{
			KeyframedObject keyframedObject = GetComponent<KeyframedObject>();
			
			if(_lastKeyframeIndex != keyframedObject.KeyframeIndex)
			{
				//Exit the last one if we're in that mode
				if(_lastKeyframeIndex >= 0 &&
				   _lastKeyframeIndex < KeyframeActions.Length &&
				   Mode == KeyframeMode.EnterWaitExit &&
				   KeyframeActions[_lastKeyframeIndex] != null)
				{
					KeyframeActions[_lastKeyframeIndex].OnGameTriggerExit(this);
				}

				//Enter the current one, and exit if necessary
				if(keyframedObject.KeyframeIndex >= 0 &&
				   keyframedObject.KeyframeIndex < KeyframeActions.Length &&
				   KeyframeActions[keyframedObject.KeyframeIndex] != null)
				{
					KeyframeActions[keyframedObject.KeyframeIndex].OnGameTriggerEnter(this);

					if(Mode == KeyframeMode.EnterExitWait)
					{
						KeyframeActions[keyframedObject.KeyframeIndex].OnGameTriggerExit(this);
					}
				}

				// This is recorded even for an out-of-range index, so a later return to a valid
				// index still counts as a change.
				_lastKeyframeIndex = keyframedObject.KeyframeIndex;
			}
		}
	}

	public void OnDrawGizmosSelected()
	{
		//draw a line from this trigger to its actions
		if(KeyframeActions != null)
		{
			Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
			foreach(Action a in KeyframeActions)
			{
				if(a != null)
				{
					Gizmos.DrawLine(transform.position, a.transform.position);
				}
			}
		}
	}

	#endregion

	public override bool ReferencesAction(Action action)
	{
		// Returns false when the array is null.
		return KeyframeActions != null && KeyframeActions.Any(a => (a == action));
	}
}
