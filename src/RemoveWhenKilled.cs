/*
 * Removes a killed object after an optional delay. OnKilled is spread by RPC from the owner, or
 * run locally when there is no network view. OnKilledRPC then arms a countdown once and starts the
 * character's death alpha and kill. Update counts down, optionally blinking the renderer, and at
 * zero notifies the camera and destroys the target.
 */
using UnityEngine;

/// <summary>
/// Class that manages removing an enemy
/// </summary>
[AddComponentMenu("Miscellaneous/Remove When Killed")]
public class RemoveWhenKilled : BaseScript
{
    // What object are we removing, if we don't define one then we just
    // remove the one we are bound to.
    public GameObject ObjectToRemove;

    // When set, will have us wait a little time before we actually get rid
    // of our object.
    public float DelayDeadTime;

    // When set and we have a character render, we will blink the character
    // when they get killed
    public bool BlinkWhenKilled;

    // True when we are killed
    private bool _isKilled;

    // Whether there is a death delay really applied
    private bool _waitOnKill;

    // Count down for the character kill, 0 is time to kill :)
    private float _killCountDown;

    // count down for how many times the character blinks
    private float _blinkCount;

    // Our kill object, determined at startup
    private GameObject _objToRemove;

    // Render component for character
    private CharacterRender _chaRender;

    /// <summary>
    /// The target is ObjectToRemove or, when that is unset, this object; a CharacterRender on it
    /// marks it as a character for the later steps.
    /// </summary>
    public void Start()
    {
        // Determine object to remove
        if (ObjectToRemove != null)
            _objToRemove = ObjectToRemove;
        else
            _objToRemove = gameObject;

        // Get render component for character
        _chaRender = _objToRemove.GetComponent<CharacterRender>();
    }

    /// <summary>
    /// Called when a character gets killed by the killer object or other
    /// sources. Used by the HealthHandler class (like an event).
    /// </summary>
    public void OnKilled()
    {
        if (networkView != null)
        {
            // Only the owner broadcasts, so each peer runs the kill once; non-owners calling this
            // do nothing.
            if (networkView.isMine)
                networkView.RPC("OnKilledRPC", RPCMode.All);
        }
        else
            OnKilledRPC();
    }

    public void Update()
    {
        // If we are waiting to kill the character, count down then kill
        if (_waitOnKill)
        {
            // Common counter
            _killCountDown -= Time.deltaTime;
            // The blink counter starts at 0 and is reset only when a blink cycle completes.
            _blinkCount += Time.deltaTime;

            // If blink when killed is on, have us blink a bit and then
            // disappear the character.
            if (BlinkWhenKilled)
            {
                // Thresholds scale with the current frame time, so a cycle lasts about 20 frames.
                // At 60 fps (about 0.0167 s) the target hides after roughly 0.17 s and shows
                // again, resetting the counter, after roughly 0.33 s.
                if (_blinkCount > Time.deltaTime * 20)
                {
                    _blinkCount = 0;
                    setKillVisible(true);
                }
                else if (_blinkCount > Time.deltaTime * 10)
                    setKillVisible(false);
            }

            // Nuke the object when we should
            if (_killCountDown <= 0)
            {
                // If we have a character, tell it that it is killed
                checkCharacterKilled();

                // Get rid of our object using appropriate reference
                Destroy(_objToRemove);
                // Clearing the flag stops the countdown, so Destroy and the camera notification
                // happen only once.
                _waitOnKill = false;
            }
        }
    }

    /// <summary>
    /// Helper that controls the visibility of an object
    /// </summary>
    /// <param name="flag"></param>
    private void setKillVisible(bool flag)
    {
        // Set dependent on what control we can use
        if (_chaRender == null)
            _objToRemove.renderer.enabled = flag;
        else
            _chaRender.SetVisible(flag);
    }

    [RPC]
    private void OnKilledRPC()
    {
        // Duplicate kill RPCs are ignored once _isKilled is set.
        if (!_isKilled)
        {
            _waitOnKill = true;
            // With DelayDeadTime 0, the next Update removes the object.
            _killCountDown = DelayDeadTime;

            // If there is a character in this that was killed, have them
            // super die (in CharacterLogic)
            checkKillCharacter();
            _isKilled = true;
        }
    }

    /// <summary>
    /// Helper for when we kill a character, make it show the quick
    /// death fade asap.
    /// </summary>
    private void checkKillCharacter()
    {
        // If we have a character render, we know we have a character!
        if (_chaRender != null)
        {
            // Get our character logic for defined character
            CharacterLogic cha = _objToRemove.GetComponent<CharacterLogic>();
            // A CharacterLogic is needed on the same target whenever a CharacterRender is there.
            CameraLogic cl = CameraLogic.GetCamera(cha.WhichCharacterIsThis);

            // Set dead fade up, start char killed, this is immediate.
            cl.StartDeathAlpha();
            // This runs at kill time, while checkCharacterKilled runs later, just before Destroy.
            cha.KillCharacter();
        }
    }

    /// <summary>
    /// Helper that checks when we should tell the character that they
    /// should be killed.
    /// </summary>
    private void checkCharacterKilled()
    {
        // If we have a character render, we know we have a character!
        if (_chaRender != null)
        {
            // Get our character logic for defined character
            CharacterLogic cha = _objToRemove.GetComponent<CharacterLogic>();
            CameraLogic cl = CameraLogic.GetCamera(cha.WhichCharacterIsThis);

            // Tell character that we should kill.
            cl.CharacterKilled();
        }
    }
}
