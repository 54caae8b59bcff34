/*
 * Makes a platform solid only while a character stands on it or is just above it and not rising
 * fast. Otherwise it is a trigger, so characters pass up through it. Each physics step sets
 * collider.isTrigger, fires the stop actions when the platform turns into a trigger and fires the
 * start actions when it turns solid.
 */
using UnityEngine;

[AddComponentMenu("World Objects/Platform Passthrough")]
[RequireComponent(typeof(Collider))]
public class PlatformPassthrough : BaseTrigger
{
    public float AboveTolerence = 1.0f;
    public float BelowTolerence = 0.1f;
    public float VelocityTolerence = 1.0f;

    private bool _prevIsTrigger = false;

    public void FixedUpdate()
    {
        //Save to temp var to limit use of static variables
        CharacterLogic sand = CharacterLogic.GetCharacter(WhichCharacter.Sand);
        CharacterLogic snow = CharacterLogic.GetCharacter(WhichCharacter.Snow);

        bool isTrigger = true;

        if(sand != null && CheckCharacter(sand))
        {
            isTrigger = false;
        }
        else if(snow != null && CheckCharacter(snow))
        {
            isTrigger = false;
        }

        collider.isTrigger = isTrigger;

        // _prevIsTrigger starts false, so a first step with no character on the platform fires the
        // stop actions once.
        if(_prevIsTrigger == false && isTrigger == true)
        {
            StopGameTriggerActions();
        }
        else if(_prevIsTrigger == true && isTrigger == false)
        {
            StartGameTriggerActions();
        }

        _prevIsTrigger = isTrigger;
    }

    private bool CheckCharacter(CharacterLogic c)
    {
        Bounds thisBounds = collider.bounds;
        Bounds charBounds = c.collider.bounds;
        // True if the character's ActivePlatform is this platform. It is also true if three
        // conditions hold: vertical speed is below VelocityTolerence, the feet lie from
        // BelowTolerence under the top to AboveTolerence over it (a top at 2 gives 1.9 to 3), and
        // the x ranges overlap.
        return c.ActivePlatform == transform ||
            (c.CurrentVelocity.y < VelocityTolerence && 
             charBounds.min.y > thisBounds.max.y - BelowTolerence && charBounds.min.y < thisBounds.max.y + AboveTolerence && 
             ((charBounds.max.x >= thisBounds.min.x && charBounds.max.x <= thisBounds.max.x) ||
              (charBounds.min.x >= thisBounds.min.x && charBounds.min.x <= thisBounds.max.x) ||
              (thisBounds.max.x >= charBounds.min.x && thisBounds.max.x <= charBounds.max.x) ||
              (thisBounds.min.x >= charBounds.min.x && thisBounds.min.x <= charBounds.max.x)));
    }
}
