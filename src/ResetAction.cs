/*
 * On the event, calls ResetAction on each listed action and skips empty slots; the editor gizmo
 * draws red lines to them as well as the base trigger lines.
 */
using UnityEngine;

[AddComponentMenu("Actions/Reset Action")]
public class ResetAction : EventAction
{
	public Action[] ActionsToReset;
	
	public override void OnDrawGizmosSelected()
	{
		base.OnDrawGizmosSelected();
		
		Gizmos.color = Color.red;
		
		if(ActionsToReset != null)
		{
			foreach(Action toReset in ActionsToReset)
			{
				if(toReset != null)
				{
					Gizmos.DrawLine(transform.position, toReset.transform.position);
				}
			}
		}
	}
	
	public override void DoEvent()
	{
		if(ActionsToReset != null)
		{
			foreach(Action toReset in ActionsToReset)
			{
				if(toReset != null)
				{
					toReset.ResetAction();
				}
			}
		}
	}
}
