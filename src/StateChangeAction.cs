/*
 * Holds an on/off state that trigger enter and exit edges drive according to Mode, and calls
 * StateOn or StateOff only when the state actually flips. Start applies the initial state once,
 * and ResetAction restores it.
 */
using UnityEngine;

[AddComponentMenu("Actions/State Change Action")]
public class StateChangeAction : BaseAction
{
	public enum StateChangeMode
	{
		EnterOn,
		EnterOff,
		EnterToggle,
		ExitOn,
		ExitOff,
		ExitToggle,
		Hold,
		HoldInverse,
	}
	
	public bool CurrentState = false;
	public StateChangeMode Mode = StateChangeMode.Hold;
	
	/// <summary>
	/// Copied in Start; ResetAction writes it back to CurrentState without calling StateOn or
	/// StateOff.
	/// </summary>
	bool _initialState = false;
	
	public virtual void Start()
	{
		_initialState = CurrentState;
		
		if(CurrentState)
		{
			StateOn();
		}
		else
		{
			StateOff();
		}
	}
	
	public virtual void StateOn()
	{
		// Interface
	}
	
	public virtual void StateOff()
	{
		// Interface
	}
	
	public override void ResetAction()
	{
		base.ResetAction();
		CurrentState = _initialState;
	}
	
	protected override void OnActionEnter()
    {    
		// Enter modes act here, Hold turns on and HoldInverse turns off; exit-only modes do
		// nothing on enter.
		switch(Mode)
		{
		case StateChangeMode.EnterOn:
			SetOn();
			break;
		case StateChangeMode.EnterOff:
			SetOff();
			break;
		case StateChangeMode.EnterToggle:
			if(CurrentState)
			{
				SetOff();
			}
			else
			{
				SetOn();
			}
			break;
		case StateChangeMode.Hold:
			SetOn();
			break;
		case StateChangeMode.HoldInverse:
			SetOff();
			break;	
		}
    }

    protected override void OnActionExit()
    {	
		switch(Mode)
		{
		case StateChangeMode.ExitOn:
			SetOn();
			break;
		case StateChangeMode.ExitOff:
			SetOff();
			break;
		case StateChangeMode.ExitToggle:
			if(CurrentState)
			{
				SetOff();
			}
			else
			{
				SetOn();
			}
			break;
		case StateChangeMode.Hold:
			SetOff();
			break;
		case StateChangeMode.HoldInverse:
			SetOn();
			break;	
		}
    }
	
	void SetOn()
	{
		// Guards against repeats, so a Hold enter on a state that is already on fires no second
		// StateOn.
		if(!CurrentState)
		{
			CurrentState = true;
			StateOn();
		}
	}
	
	void SetOff()
	{
		if(CurrentState)
		{
			CurrentState = false;
			StateOff();
		}
	}
}
