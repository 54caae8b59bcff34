using UnityEngine;

/// <summary>
/// Let's the spawn point's priority be higher than all other spawn points
/// of the same character.
/// </summary>
[RequireComponent(typeof(SpawnPoint))]
[AddComponentMenu("Actions/Max Spawn Priority Action")]
public class MaxSpawnPriorityAction : EventAction
{	
	public override void DoEvent()
	{
		SpawnPoint thispoint = GetComponent<SpawnPoint>();
		int highestPriority = int.MinValue;
		foreach(SpawnPoint point in FindObjectsOfType(typeof(SpawnPoint)))
		{
			if(point.Character == thispoint.Character)
			{
				highestPriority = Mathf.Max(point.Priority, highestPriority);
			}
		}
		
		thispoint.Priority = highestPriority + 1;
	}
}
