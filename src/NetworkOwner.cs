/*
 * Each frame, when the local character equals DesiredOwner and this view is not locally owned,
 * allocates a fresh view ID and broadcasts it so every peer switches the view to that ID, making
 * this peer the owner.
 */
using UnityEngine;

/// <summary>
/// Class that defines what the desired owner is for network view.
/// This allows us to exchange targets.
/// </summary>
[RequireComponent(typeof(NetworkView))]
[AddComponentMenu("Miscellaneous/Network Owner")]
public class NetworkOwner : BaseScript
{
    // What character is this desired owner
    public WhichCharacter DesiredOwner;

    public void Update()
    {
        // Something to do locally now?
        WhichCharacter possLocal = GameLogic.Current.GetLocalCharacter();

        // If we are the owner for this character now, switch owners
        if (DesiredOwner == possLocal && !networkView.isMine)
        {
            NetworkViewID viewID = Network.AllocateViewID();
            networkView.RPC("ChangeOwnerRPC", RPCMode.All, viewID);
        }
    }

    [RPC]
    private void ChangeOwnerRPC(NetworkViewID id)
    {
        networkView.viewID = id;
    }
}
