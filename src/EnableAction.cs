using UnityEngine;

/// <summary>
/// Simple action to enable/disable a game component.
/// </summary>
[AddComponentMenu("Actions/Enable Action")]
public class EnableAction : StateChangeAction
{	
	public MonoBehaviour TargetComponent;
	
	public override void StateOn()
	{
		if(TargetComponent != null)
		{
			TargetComponent.enabled = true;
		}
	}
	
	public override void StateOff()
	{
		if(TargetComponent != null)
		{
			TargetComponent.enabled = false;
		}
	}
}
