using UnityEngine;

/// <summary>
/// Action that starts a positive sequence.
/// </summary>
[RequireComponent(typeof(SequenceTrigger))]
[AddComponentMenu("Actions/Sequence Event Action")]
public class SequenceEventAction : EventAction
{
	public override void DoEvent()
	{
		// Turn on sequence
		
		SequenceTrigger sequence = GetComponent<SequenceTrigger>();
		sequence.StartSequence();
	}
}
