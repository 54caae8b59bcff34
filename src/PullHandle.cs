/*
 * Lets ObjectToMove be dragged by this handle. OnAcquired turns off its NetworkRigidbody and
 * starts its MovingSound. Pull and PullImmediate move its rigidbody, and OnReleased turns both
 * back.
 */
using UnityEngine;

[AddComponentMenu("World Objects/Pull Handle")]
public class PullHandle : BaseScript
{
	public Pullable ObjectToMove;
    
	public void OnAcquired()
	{
		if(ObjectToMove != null)
		{
            NetworkRigidbody nbody = ObjectToMove.GetComponent<NetworkRigidbody>();
            if(nbody != null)
            {
                nbody.enabled = false;
            }

			MovingSound sound = ObjectToMove.GetComponent<MovingSound>();
            if(sound != null)
            {
                sound.startPlay();
            }
		}
	}

    public void Pull(Vector3 dist)
    {
        if(ObjectToMove != null)
        {
            // Dividing by deltaTime scales the force with the step length, and Acceleration mode
            // ignores mass: dist 0.1 with deltaTime 0.02 gives 5 units per second squared.
            ObjectToMove.rigidbody.AddForce(dist / Time.deltaTime, ForceMode.Acceleration);
        }
    }

	public void PullImmediate(Vector3 dist)
	{
		if(ObjectToMove != null)
		{
			// Moves by dist through MovePosition instead of through force.
			ObjectToMove.rigidbody.MovePosition(ObjectToMove.transform.position + dist);
		}
	}

	public void OnReleased()
	{
        if(ObjectToMove != null)
        {
            NetworkRigidbody nbody = ObjectToMove.GetComponent<NetworkRigidbody>();
            if(nbody != null)
            {
                nbody.enabled = true;
            }

			MovingSound sound = ObjectToMove.GetComponent<MovingSound>();
            if(sound != null)
            {
                sound.stopPlay();
            }
        }
	}
}
