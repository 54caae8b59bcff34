using UnityEngine;

public class BaseAction : Action
{	
	public enum LogicalCombineMode
	{
		And,
		Or,
		Xor,
	}
	
	public bool IsNetworkSensitive = false;
	
	/// <summary>
	/// Unique identifier for this action instance for networking purposes.
	/// </summary>
	public int NetworkActionID = 0;
	
	private int _totalTriggers = 0;
	private int _curTriggers = 0;
	
	public LogicalCombineMode LogicalCombine = LogicalCombineMode.Or;
	
	public virtual void Awake()
	{
		// Algorithm to reasonably detect how many triggers could be referencing
		// this action.  Be sure that all actions call this Awake method.
		_totalTriggers = 0; 
		foreach(Trigger trigger in Trigger.AllTriggers)
		{
			if(trigger.ReferencesAction(this)) {
				_totalTriggers++;
			}
		}
	}

	public sealed override void OnGameTriggerEnter(Trigger trigger)
	{
		// In multiplayer mode, this message is sent via all networked scripts.
		// Only CHILD classes implee RPC functions.  Base classes do not!
		if(IsNetworkSensitive && networkView != null)
		{
			if(networkView.isMine)
			{
				networkView.RPC("OnGameTriggerEnterRPC", 
					RPCMode.All, 
					this.GetType().FullName,
					this.NetworkActionID);
			}
		}
		else
		{
			// Call straight through
			OnGameTriggerEnterRPCHelper();
		}
	}
	
	public sealed override void OnGameTriggerExit(Trigger trigger)
	{
		// In multiplayer mode, this message is sent via all networked scripts.
		// Only CHILD classes implee RPC functions.  Base classes do not!
		if(IsNetworkSensitive && networkView != null)
		{
			if(networkView.isMine)
			{
				networkView.RPC("OnGameTriggerExitRPC",
					RPCMode.All,
					this.GetType().FullName,
					this.NetworkActionID);
			}
		}
		else
		{
			// Call straight through
			OnGameTriggerExitRPCHelper();
		}

	}
	
	public override void ResetAction()
	{
		// In multiplayer mode, this message is sent via all networked scripts.
		// Only CHILD classes implee RPC functions.  Base classes do not!
		if(IsNetworkSensitive && networkView != null)
		{
			if(networkView.isMine)
			{
				networkView.RPC("ResetActionRPC",
					RPCMode.All,
					this.GetType().FullName,
					this.NetworkActionID);
			}
		}
		else
		{
			// Call straight through
			ResetActionRPCHelper();
		}
	}

	#region Network Actions
	[RPC]
	void OnGameTriggerEnterRPC(string actionType, int netActionID)
	{
		// On an RPC, we need to call for all relevant actions
		BaseAction[] actions = GetComponents<BaseAction>();
		foreach(BaseAction action in actions)
		{
			if( (action.GetType().FullName == actionType) &&
				(action.NetworkActionID == netActionID) )
			{
				action.OnGameTriggerEnterRPCHelper();
			}
		}
	}
	
	void OnGameTriggerEnterRPCHelper()
	{
		_curTriggers++;
		
		switch(LogicalCombine)
		{
		case LogicalCombineMode.And:
			// If we have all triggers then we are on, otherwise don't do anything
			if(_curTriggers == _totalTriggers)
			{
				OnActionEnter();
			}
			break;
		case LogicalCombineMode.Or:
			// If we already had a trigger, don't activate.  Otherwise do
			if(_curTriggers == 1)
			{
				OnActionEnter();
			}
			break;
		case LogicalCombineMode.Xor:
			// If we had no triggers before then activate
			if(_curTriggers == 1)
			{
				OnActionEnter();
			}
			// If we already had a trigger then deactivate
			else if(_curTriggers == 2)
			{
				OnActionExit();
			}
			break;
		}
	}
	
	[RPC]
	void OnGameTriggerExitRPC(string actionType, int netActionID)
	{
		// On an RPC, we need to call for all relevant actions
		BaseAction[] actions = GetComponents<BaseAction>();
		foreach(BaseAction action in actions)
		{
			if( (action.GetType().FullName == actionType) &&
				(action.NetworkActionID == netActionID) )
			{
				action.OnGameTriggerExitRPCHelper();
			}
		}
	}
	
	void OnGameTriggerExitRPCHelper()
	{
		switch(LogicalCombine)
		{
		case LogicalCombineMode.And:
			if(_curTriggers == _totalTriggers)
			{
				OnActionExit();
			}
			break;
		case LogicalCombineMode.Or:
			if(_curTriggers == 1)
			{
				OnActionExit();
			}
			break;
		case LogicalCombineMode.Xor:
			// If we exit with one or two triggers then we are dormant
			if(_curTriggers == 2)
			{
				OnActionEnter();
			}
			else if(_curTriggers == 1)
			{
				OnActionExit();
			}
			break;
		}
		
		// Never allow triggers to get negative
		if(_curTriggers > 0)
		{
			_curTriggers--;
		}
	}
	
	[RPC]
	void ResetActionRPC(string actionType, int netActionID)
	{
		// On an RPC, we need to call for all relevant actions
		BaseAction[] actions = GetComponents<BaseAction>();
		foreach(BaseAction action in actions)
		{
			if( (action.GetType().FullName == actionType) &&
				(action.NetworkActionID == netActionID) )
			{
				action.ResetActionRPCHelper();
			}
		}
	}
	
	void ResetActionRPCHelper()
	{
		switch(LogicalCombine)
		{
		case LogicalCombineMode.And:
			if(_curTriggers == _totalTriggers)
			{
				OnActionExit();
			}
			break;
		case LogicalCombineMode.Or:
			if(_curTriggers > 0)
			{
				OnActionExit();
			}
			break;
		case LogicalCombineMode.Xor:
			// Exit only when we were on (strictly one)
			if(_curTriggers == 1)
			{
				OnActionExit();
			}
			break;
		}
		
		_curTriggers = 0;	
	}
	
	#endregion
	
	
	protected virtual void OnActionEnter()
	{
		// Interface	
	}
	
	protected virtual void OnActionExit()
	{
		// Interface
	}
}
