using UnityEngine;

/// <summary>
/// Spawn (instanties) a game object and all children.
/// </summary>
[RequireComponent(typeof(NetworkView))]
[AddComponentMenu("Actions/Spawn Action")]
public class SpawnAction : EventAction
{
	public GameObject ObjectToSpawn;
	
	public override void Awake()
	{
		base.Awake();
		
		// Disable the object to be spawned recursively
		if(ObjectToSpawn != null)
		{
			ObjectToSpawn.SetActiveRecursively(false);
		}
		
	}
	
	public override void OnDrawGizmosSelected()
	{
		base.OnDrawGizmosSelected();
		
		if(ObjectToSpawn != null)
		{
			Gizmos.color = Color.magenta;
			Gizmos.DrawLine(transform.position, ObjectToSpawn.transform.position);
		}
	}
	
	public override void DoEvent()
	{
		if(ObjectToSpawn != null)
		{
			if(Network.isServer)
			{
				// Allocate a network view ID
				NetworkViewID newViewID = new NetworkViewID();
				if(ObjectToSpawn.networkView != null)
				{
					newViewID = Network.AllocateViewID();
				}
				
				networkView.RPC("InstantiateObjectRPC", RPCMode.All, newViewID);
			}
		}
	}
	
	[RPC]
	void InstantiateObjectRPC(NetworkViewID id)
	{
		// Instantiate the game object
		GameObject newObj = (GameObject)Instantiate(ObjectToSpawn);
		newObj.SetActiveRecursively(true);
		
		if(newObj.networkView != null)
		{
			// Allow it to be a networked object
			newObj.networkView.viewID = id;
		}
	}
}
