/*
 * On the event, sends EventName to Mixpanel, with a character property when SendCharacterProperty
 * is set, and can record the name in the shared LastCheckpoint.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Action which fires a mixpanel event.
/// </summary>
[AddComponentMenu("Actions/Mixpanel Event Action")]
public class MixpanelEventAction : EventAction
{	
	/// <summary>
	/// Static, so it holds the last checkpoint event set by any instance.
	/// </summary>
	public static string LastCheckpoint = string.Empty;
	
	public string EventName;
	public WhichCharacter Character;
	public bool SendCharacterProperty = false;
	public bool SetEventCheckpoint = false;
	
	public override void DoEvent()
	{
		if(!string.IsNullOrEmpty(EventName))
		{
			Dictionary<string,object> properties = null;
			
			if(SendCharacterProperty)
			{
				properties = new Dictionary<string,object>();
				properties.Add("character", Character.ToString());
			}
			
			Mixpanel.SendEvent(EventName, properties);
			if(SetEventCheckpoint)
			{
				LastCheckpoint = EventName;
			}
		}
	}
}
