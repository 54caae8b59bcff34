/*
 * Fires trigger actions while a chosen puppet joint lies within Range of this object. Update runs
 * the check every frame, starts the actions on the first passing frame and stops them on the first
 * failing frame, and tints a visible renderer as feedback. The per-character check takes the joint
 * Transform from the Puppeteer and measures its offset in this object's local space.
 */
using System;
using UnityEngine;

[AddComponentMenu("Triggers/Joint Trigger")]
public class JointTrigger : BaseTrigger
{
    #region Inner

    public enum JointType
    {
        LeftElbow,
        LeftHand,

        RightElbow,
        RightHand,

        Head,
    }

    #endregion

	public WhichCharacter Character;
	public bool BothCharacters;
	public JointType Joint;

	private static readonly Color SUCCEEDED_COLOR = new Color(0.0f, 1.0f, 0.0f, 0.25f);
	private static readonly Color FAILED_COLOR = new Color(1.0f, 0.0f, 0.0f, 0.25f);
	/// <summary>
	/// True while the last check passed; only changes in the result fire actions.
	/// </summary>
	private bool _triggered;

	public float Range = 0.5f;

	#region Monobehaviors

	public void Update()
	{
		bool jointCheck = DoJointCheck();

		if (jointCheck && !_triggered)
		{
			_triggered = true;
			StartGameTriggerActions();
		}
		else if (!jointCheck && _triggered)
		{
			_triggered = false;
			StopGameTriggerActions();
		}

		if (this.renderer != null && this.renderer.enabled)
		{
			this.renderer.material.color = jointCheck ? SUCCEEDED_COLOR : FAILED_COLOR;
		}
	}

	#endregion

	#region Private

	private bool DoJointCheck()
	{
		if (BothCharacters)
		{
			// The || short-circuits, so Snow is not checked once Sand passes.
			return DoJointCheck(CharacterLogic.SandCharacter) ||
				DoJointCheck(CharacterLogic.SnowCharacter);
		}

		return DoJointCheck(CharacterLogic.GetCharacter(Character));
	}

	private bool DoJointCheck(CharacterLogic c)
	{
		Transform jointTransform = null;
		// A null character or puppeteer leaves jointTransform null, so the check fails.
		if (c != null && c.Puppeteer != null)
		{
			switch (Joint)
			{
				case JointType.LeftElbow:
					jointTransform = c.Puppeteer.LeftElbowJoint;
					break;
				case JointType.LeftHand:
					jointTransform = c.Puppeteer.LeftArmEnd;
					break;
				case JointType.RightElbow:
					jointTransform = c.Puppeteer.RightElbowJoint;
					break;
				case JointType.RightHand:
					jointTransform = c.Puppeteer.RightArmEnd;
					break;
				case JointType.Head:
					jointTransform = c.Puppeteer.HeadEnd;
					break;
			}
		}

		if (jointTransform != null)
		{
			// In local space, Range scales with this object's transform. Assigning to a Vector2
			// drops z, so depth never affects the result.
			Vector2 triggerPos = transform.InverseTransformPoint(jointTransform.position);
			// Comparing squares avoids a square root. For example, with Range 0.5, an offset of
			// (0.3, 0.4) has sqrMagnitude 0.25 ≤ 0.25 and passes.
			return triggerPos.sqrMagnitude <= Range * Range;
		}

		return false;
	}

	#endregion
}
