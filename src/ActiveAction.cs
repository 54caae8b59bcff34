using UnityEngine;

/// <summary>
/// Activates child objects, or the object itself, when state is active.
/// </summary>
[AddComponentMenu("Actions/Active Action")]
public class ActiveAction : StateChangeAction
{	
	public bool DontActivateRoot = false;
	public bool ActivateRecursively = true;
	
	public override void StateOn()
	{
		if(ActivateRecursively)
		{
			if(DontActivateRoot)
			{
				// Activate all children recursively
				foreach(Transform child in transform)
				{
					child.gameObject.SetActiveRecursively(true);
				}
			}
			else
			{
				// Activate all, recursively
				this.gameObject.SetActiveRecursively(true);
			}
		}
		else
		{
			if(!DontActivateRoot)
			{
				// Activate just the object itself
				this.gameObject.active = true;
			}
		}
	}
	
	public override void StateOff()
	{
		if(ActivateRecursively)
		{
			if(DontActivateRoot)
			{
				// Deactivate all children recursively
				foreach(Transform child in transform)
				{
					child.gameObject.SetActiveRecursively(false);
				}
			}
			else
			{
				// Deactivate all, recursively
				this.gameObject.SetActiveRecursively(false);
			}
		}
		else
		{
			if(!DontActivateRoot)
			{
				// Deactivate just the object itself
				this.gameObject.active = false;
			}
		}
	}
}
