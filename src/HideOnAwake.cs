/*
 * Turns this object's renderer off when it wakes; other components stay active.
 */
using UnityEngine;

[AddComponentMenu("World Objects/Hide On Awake")]
[RequireComponent(typeof(Renderer))]
public class HideOnAwake : BaseScript
{
    public void Awake()
    {
        renderer.enabled = false;
    }
}
