/*
 * Runs its Actions while a chosen character stands on a chosen side of a reference position along
 * each selected axis. Each frame Update evaluates the test and only starts or stops the actions
 * when the result changes. The reference is this object's position plus Offset, a fixed world
 * Point, or another Transform's position. Every axis set to DontCompare passes, so with all three
 * left at the default the test passes whenever the character exists.
 */
using UnityEngine;

/// <summary>
/// A trigger that watches and triggers the relative position of the character to a given point.
/// </summary>
[AddComponentMenu("Triggers/Character Position Trigger")]
public class CharacterPositionTrigger : BaseTrigger {
	public enum CharacterPositionType {
		Offset,
		Point,
		Transform,
	}
	public enum AxisCheckMode {
		LessThan,
		GreaterThen,
		DontCompare
	}

    /// <summary>
    /// The position check to do.
    /// </summary>
	public CharacterPositionType PositionType;

    /// <summary>
    /// The offset to check the character's position on.
    /// </summary>
	public Vector3 Offset;

    /// <summary>
    /// The point in space to check the character's position against.
    /// </summary>
	public Vector3 Point;

    /// <summary>
    /// The Transform in space to check the character's position against.
    /// </summary>
	public Transform Transform;

    /// <summary>
    /// The character to check the position for.
    /// </summary>
	public WhichCharacter CharacterToCheck;

    /// <summary>
    /// The method to check the x axis check.
    /// </summary>
	public AxisCheckMode XAxisSuccess = AxisCheckMode.DontCompare;

    /// <summary>
    /// The method to check the y axis check.
    /// </summary>
	public AxisCheckMode YAxisSuccess = AxisCheckMode.DontCompare;

    /// <summary>
    /// The method to check the z axis check.
    /// </summary>
	public AxisCheckMode ZAxisSuccess = AxisCheckMode.DontCompare;

	#region Internals
	/// <summary>
	/// Result of the previous frame's check, so actions react only to changes.
	/// </summary>
	bool _wasCheckSuccessful;
	#endregion

	public void Update() {
		bool checkResult = CheckCharacterPosition();
		if (checkResult && !_wasCheckSuccessful) {
			_wasCheckSuccessful = true;
			StartGameTriggerActions();
		}
		else if (!checkResult && _wasCheckSuccessful) {
			_wasCheckSuccessful = false;
			StopGameTriggerActions();
		}
	}

	public override void OnDrawGizmosSelected() {
		base.OnDrawGizmosSelected();
		Gizmos.color = Color.white;
		// Draws a line from this object to the current reference position, along with the base
		// action lines.
		Gizmos.DrawLine(this.transform.position, GetPosToCheckAgainst());
	}

	bool CheckCharacterPosition() {
		CharacterLogic checkChar = CharacterLogic.GetCharacter(CharacterToCheck);
		if (checkChar != null) {
			Vector3 checkCharPos = checkChar.transform.position;
			Vector3 posToCheckAgainst = GetPosToCheckAgainst();
			// All three axes must pass. With XAxisSuccess GreaterThen and a reference x of 5, a
			// character at x 6 passes and one at x 5 fails, since the comparison is strict.
			return CheckAxis(checkCharPos.x, posToCheckAgainst.x, XAxisSuccess) &&
				   CheckAxis(checkCharPos.y, posToCheckAgainst.y, YAxisSuccess) &&
				   CheckAxis(checkCharPos.z, posToCheckAgainst.z, ZAxisSuccess);
		}
		// A character that can't be found counts as failing, which stops actions that were
		// running.
		return false;
	}

	Vector3 GetPosToCheckAgainst() {
		switch (PositionType) {
			case CharacterPositionType.Offset:
				return (transform.position) + Offset;
			case CharacterPositionType.Point:
				return Point;
			case CharacterPositionType.Transform:
				if (Transform != null) {
					return Transform.position;
				}
				// A missing Transform falls back to the world origin.
				return Vector3.zero;
		}
		// Fallback for any value outside the listed position types.
		return Vector3.zero;
	}

	static bool CheckAxis(float charPos, float axisPos, AxisCheckMode checkMode) {
		switch (checkMode) {
			case AxisCheckMode.GreaterThen:
				return charPos > axisPos;
			case AxisCheckMode.LessThan:
				return charPos < axisPos;
		}
		// DontCompare, or any unlisted mode, always accepts the axis.
		return true;
	}
}
