/*
 * Relays Update, LateUpdate and FixedUpdate as OrderedUpdate, OrderedLateUpdate and
 * OrderedFixedUpdate messages to the listed objects in array order, so their per-frame work runs
 * in a fixed sequence.
 */
using UnityEngine;

/// <summary>
/// Class that provides calling of OrderedUpdate(), OrderedFixedUpdate() and
/// OrderedLateUpdate() for all of the children like Update(), FixedUpdate()
/// and LateUpdate() instead of relying on the current order of Unity3D (for
/// free or licensed versions).
/// </summary>
[AddComponentMenu("Miscellaneous/Ordered Updater")]
public class OrderedUpdater : BaseScript
{
    // What GameObject will be send the OrderedUpdate messages when
    // everything here Updates.
    public GameObject[] ObjectsInOrder;

    public void Update()
    {
        if (ObjectsInOrder == null) return;
        // SendMessage reaches every component on that one object, and with DontRequireReceiver,
        // objects lacking the method are skipped without error.
        foreach (var order in ObjectsInOrder)
            order.SendMessage("OrderedUpdate",
                              SendMessageOptions.DontRequireReceiver);
    }

    public void LateUpdate()
    {
        if (ObjectsInOrder == null) return;
        foreach (var order in ObjectsInOrder)
            order.SendMessage("OrderedLateUpdate",
                              SendMessageOptions.DontRequireReceiver);
    }

    public void FixedUpdate()
    {
        // Same array order for the fixed step, which is called per physics step rather than per
        // frame.
        if (ObjectsInOrder == null) return;
        foreach (var order in ObjectsInOrder)
            order.SendMessage("OrderedFixedUpdate",
                              SendMessageOptions.DontRequireReceiver);
    }
}
