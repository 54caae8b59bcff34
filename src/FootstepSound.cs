/*
 * Holds a RandomSoundEffect reference and has no behavior of its own.
 */
using UnityEngine;

[AddComponentMenu("World Objects/Footstep Sound")]
public class FootstepSound : BaseScript {
    public RandomSoundEffect Sound;
}
