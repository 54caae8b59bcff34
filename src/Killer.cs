/*
 * Sends OnKilled to any object whose layer passes LayerMask, whether it enters the trigger or hits
 * the collider. DontRequireReceiver skips objects that have no handler without an error.
 */
using UnityEngine;

[AddComponentMenu("World Objects/Killer")]
[RequireComponent(typeof(Collider))]
public class Killer : BaseScript 
{
    /// <summary>
    /// ~0 sets every bit, so all layers count.
    /// </summary>
    public LayerMask LayerMask = ~0;

    public void OnTriggerEnter(Collider other)
    {
        if(CheckLayerMask(other.gameObject.layer, LayerMask))
        {
            other.gameObject.SendMessage("OnKilled", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnCollisionEnter(Collision info)
    {
        if(CheckLayerMask(info.gameObject.layer, LayerMask))
        {
            info.gameObject.SendMessage("OnKilled", SendMessageOptions.DontRequireReceiver);
        }
    }
}
