using UnityEngine;


/// <summary>
/// Base class for all actions.  Must be on a GameObject with a unique id.
/// </summary>
public class Action : BaseScript
{
	/// <summary>
	/// Called in the editor, for visual confirmation of "links" to triggers.
	/// </summary>
	public virtual void OnDrawGizmosSelected()
	{
		// Set gizmo color to white with some alpha
		Gizmos.color = new Color(1,1,1,0.5f);
		
		// Draw a line to each trigger that references this Action
		foreach(Trigger trigger in FindObjectsOfType(typeof(Trigger)))
		{
			if( trigger.ReferencesAction(this) )
			{
				Gizmos.DrawLine(transform.position, trigger.transform.position);
			}
		}
	}
	
	/// <summary>
	/// Called when a trigger event causes this action to be on.
	/// </summary>
	/// <param name='trigger'>
	/// Trigger which caused the event.
	/// </param>
	public virtual void OnGameTriggerEnter(Trigger trigger)
	{
		// Interface
	}
	
	/// <summary>
	/// Called when a trigger event causes this action to be off.
	/// </summary>
	/// <param name='trigger'>
	/// Trigger which caused the event.
	/// </param>
	public virtual void OnGameTriggerExit(Trigger trigger)
	{
		// Interface
	}
	
	/// <summary>
	/// Resets the action.
	/// </summary>
	public virtual void ResetAction()
	{
		// Interface
	}
}
