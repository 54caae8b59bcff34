/*
 * Links the state to this object's SequenceTrigger: on starts it and off stops it.
 */
using UnityEngine;

/// <summary>
/// Controls a sequence.
/// </summary>
[RequireComponent(typeof(SequenceTrigger))]
[AddComponentMenu("Actions/Sequence State Action")]
public class SequenceStateAction : StateChangeAction
{
	public void Update()
	{
		SequenceTrigger sequence = GetComponent<SequenceTrigger>();
		// Written directly, so a sequence that ends on its own turns the state off without calling
		// StateOff.
		CurrentState = sequence.IsRunning;
	}
	
	public override void StateOn()
	{
		// Turn on sequence
		
		SequenceTrigger sequence = GetComponent<SequenceTrigger>();
		sequence.StartSequence();
	}
	
	public override void StateOff()
	{
		// Turn off sequence
		
		SequenceTrigger sequence = GetComponent<SequenceTrigger>();
		sequence.StopSequence();
	}
}
