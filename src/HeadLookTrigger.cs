/*
 * Runs its Actions while a character is steering its head and the head points toward this object
 * within AngleTolerence degrees. Update checks every frame and starts or stops the actions only
 * when the result changes. It also tints this object's renderer to show the current result. With
 * BothCharacters set, either character may satisfy the check.
 */
using UnityEngine;

/// <summary>
/// A trigger that monitors whether the character's head is looking at something close to a point in the environment.
/// </summary>
[AddComponentMenu("Triggers/Head Look Trigger")]
public class HeadLookTrigger : BaseTrigger {
	/// <summary>
	/// Whether this trigger cares about the specific character.
	/// </summary>
	public WhichCharacter Character;

	/// <summary>
	/// Whether either character's head can trigger this.
	/// </summary>
	public bool BothCharacters;
	
	/// <summary>
	/// The tolerance between the head look & this transform. Angle is in degrees.
	/// </summary>
	public float AngleTolerence = 30;

	/// <summary>
	/// If true, cannot trigger while the character is controlling its arms.
	/// </summary>
	public bool DisallowPointing;

	bool _triggered;

	static readonly Color SUCCEEDED_COLOR = new Color(0, 1, 0.5f, 0.25f);
	static readonly Color FAILED_COLOR = new Color(1, 0, 0.5f, 0.25f);

	public void Update() {
		bool didHeadCheck = DoHeadCheck();
		if (didHeadCheck && !_triggered) {
			_triggered = true;
			StartGameTriggerActions();
		}
		else if (!didHeadCheck && _triggered) {
			_triggered = false;
			StopGameTriggerActions();
		}
		// The tint is set every frame from the current check, even when the trigger state is
		// unchanged.
		if (renderer != null && renderer.enabled) {
			renderer.material.color = didHeadCheck ? SUCCEEDED_COLOR : FAILED_COLOR;
		}
	}

	bool DoHeadCheck() {
		if (BothCharacters) {
			return DoHeadCheck(CharacterLogic.SandCharacter) || DoHeadCheck(CharacterLogic.SnowCharacter);
		}
		else {
			return DoHeadCheck(CharacterLogic.GetCharacter(Character));
		}
	}

	bool DoHeadCheck(CharacterLogic c) {
		// Any missing part of the character's rig fails the check rather than throwing.
		if (c == null || c.Puppeteer == null || c.Puppeteer.HeadControl == null || c.Puppeteer.HeadEnd == null) {
			return false;
		}

		if (!c.Puppeteer.IsControllingHead) {
			return false;
		}
		// With DisallowPointing set, a character that is also steering its arms can't trigger
		// this.
		if (DisallowPointing && c.Puppeteer.IsControllingArms) {
			return false;
		}

		// Both vectors start at HeadEnd, and converting to Vector2 drops z, so only the angle in
		// the x-y plane counts. Vector2.Angle gives 0 to 180 degrees, so a tolerance of 30 accepts
		// a head pointing up to 30 degrees to either side of this object.
		Vector2 lookVec = c.Puppeteer.HeadControl.transform.position - c.Puppeteer.HeadEnd.position;
		Vector2 posVec = transform.position - c.Puppeteer.HeadEnd.position;
		float ang = Vector2.Angle(lookVec, posVec);
		return Mathf.Abs(ang) <= AngleTolerence;
	}
}
