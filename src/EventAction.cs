/*
 * Turns trigger enter or exit into a single event. Mode picks which edge calls DoEvent, and with
 * Repeats false only the first call runs, because HasPerformedEvent then blocks later ones.
 */
using UnityEngine;

public abstract class EventAction : BaseAction
{
	public enum EventMode
	{
		Enter,
		Exit,
	}
	
	public EventMode Mode = EventMode.Enter;
	public bool Repeats = true;
	public bool HasPerformedEvent = false;
	
	public abstract void DoEvent();
	
	protected override void OnActionEnter()
	{
		if(Mode == EventMode.Enter)
		{
			if(Repeats || !HasPerformedEvent)
			{
				HasPerformedEvent = true;
				DoEvent();
			}
		}
	}
	
	protected override void OnActionExit()
	{	
		if(Mode == EventMode.Exit)
		{
			if(Repeats || !HasPerformedEvent)
			{
				HasPerformedEvent = true;
				DoEvent();
			}
		}
	}
}
