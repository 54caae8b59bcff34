/*
 * Fires trigger actions while a character tilts its head past an angle. Each frame Update runs the
 * head check. It calls StartGameTriggerActions when the check turns true and
 * StopGameTriggerActions when it turns false, and it tints a visible renderer as a readout. With
 * BothCharacters set, either character passing counts.
 */
using UnityEngine;

[AddComponentMenu("Triggers/Head Tilt Trigger")]
public class HeadTiltTrigger : BaseTrigger
{
	public WhichCharacter Character;
	public bool BothCharacters;

	private static readonly Color SUCCEEDED_COLOR = new Color(0.0f, 1.0f, 0.5f, 0.25f);
	private static readonly Color FAILED_COLOR    = new Color(1.0f, 0.0f, 0.5f, 0.25f);
	private bool _triggered;

	public float AngleThreshold = 30.0f;

	#region Monobehaviors

	public void Update()
	{
		bool headCheck = DoHeadCheck();
		if(headCheck && !_triggered)
		{
			_triggered = true;
			StartGameTriggerActions();
		}
		else if(!headCheck && _triggered)
		{
			_triggered = false;
			StopGameTriggerActions();
		}

		if(this.renderer != null && this.renderer.enabled)
		{
			this.renderer.material.color = headCheck ? SUCCEEDED_COLOR : FAILED_COLOR;
		}
	}

	#endregion
	#region Private

	private bool DoHeadCheck()
	{
		if(BothCharacters)
		{
			return DoHeadCheck(CharacterLogic.SandCharacter) ||
				DoHeadCheck(CharacterLogic.SnowCharacter);
		}

		return DoHeadCheck(CharacterLogic.GetCharacter(Character));
	}

	private bool DoHeadCheck(CharacterLogic c)
	{
		// A missing character, puppeteer or head object counts as no tilt rather than as an error.
		if(c == null || c.Puppeteer == null || c.Puppeteer.HeadTilt == null)
		{
			return false;
		}

		if(!c.Puppeteer.IsTiltingHead)
		{
			return false;
		}

		// Subtracting 180 re-centers the 0–360 Euler value: a z of 210 gives 30 and a z of 150
		// gives -30.
		float tiltAngle = c.Puppeteer.HeadTilt.transform.localEulerAngles.z - 180.0f;
		// The sign of the threshold picks the direction: a threshold of -30 passes a tilt of -40,
		// and a threshold of 30 passes a tilt of 40.
		if(AngleThreshold < 0)
		{
			return tiltAngle <= AngleThreshold;
		}
		else
		{
			return tiltAngle >= AngleThreshold;
		}
	}

	#endregion
}
