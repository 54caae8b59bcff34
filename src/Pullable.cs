/*
 * Holds the handles of a draggable object and finds the one nearest a point. It can also turn
 * collision between this object and another collider on or off.
 */
using UnityEngine;

[AddComponentMenu("World Objects/Pullable")]
public class Pullable : BaseScript 
{
    public PullHandle[] Handles;
	public float PullSpeedFactor = .5f;

    public PullHandle GetClosestHandle(Vector3 pos)
    {
        PullHandle handle = null;
        float minDist = float.MaxValue;
        if(Handles != null)
        {
            foreach(PullHandle h in Handles)
            {
                // Squared distances keep the same order as real ones. A tie keeps the first
                // handle, and no handles returns null.
                float dist = (h.transform.position - pos).sqrMagnitude;
                if(dist < minDist)
                {
                    handle = h;
                    minDist = dist;
                }
            }
        }
        return handle;
    }

	public void SetIgnoreCollisionWith(Collider c, bool ignore)
	{
        Collider col = GetComponent<Collider>();
        if(col != null)
        {
            Physics.IgnoreCollision(c, col, ignore);
        }
	}
}
