/*
 * Turns keyboard input and nearby attractors into movement calls on CharacterLogic each fixed
 * step. This runs only for the local character and not on the first step. The first attractor
 * whose range box holds the character steers it toward the attractor's x plus TargetOffset. It can
 * also override the player's keys. The yell fires on the step its key goes down, and Ctrl+Shift+K
 * sends OnKilled.
 */
using UnityEngine;

[AddComponentMenu("Character/Character Input")]
[RequireComponent(typeof(CharacterLogic))]
public class CharacterInput : BaseScript {
	public KeyCode[] MoveLeft = new KeyCode[] { KeyCode.A, KeyCode.J, KeyCode.LeftArrow };
	public KeyCode[] MoveRight = new KeyCode[] { KeyCode.D, KeyCode.L, KeyCode.RightArrow };
	public KeyCode[] Jump = new KeyCode[] { KeyCode.W, KeyCode.I, KeyCode.UpArrow, KeyCode.Space };
	public KeyCode[] Yell = new KeyCode[] { KeyCode.S, KeyCode.K, KeyCode.DownArrow };
	public CharacterAudio CharacterAudio;
	public GameObject KillMessageReceiver;

	private int _curFrames = 0;
	private bool _wasYellDown = false;

	public void FixedUpdate() {
		_curFrames++;
		
		CharacterLogic logic = GetComponent<CharacterLogic>();

		// _curFrames <= 1 skips the very first fixed step.
		if (logic != CharacterLogic.LocalCharacter || _curFrames <= 1) {
			return;
		}

		bool moveLeft = false;
		bool moveRight = false;
		bool ignoreInput = false;
		
		foreach(CharacterAttractor attractor in CharacterAttractor.AllAttractors) {
			Vector3 diff = attractor.transform.position - transform.position;
			if (Mathf.Abs(diff.x) <= attractor.HorizontalRange && Mathf.Abs(diff.y) <= attractor.VerticalRange) {
				Vector3 offsetDiff = attractor.transform.position + new Vector3(attractor.TargetOffset, 0) - transform.position;
				
				// Example: attractor at x 10 with offset -2 and character at x 5 gives
				// offsetDiff.x 3; if CloseEnoughDist is 1 the character is steered right.
				if (Mathf.Abs(offsetDiff.x) > attractor.CloseEnoughDist) {
					if (offsetDiff.x < 0) {
						moveLeft = true;
					} else {
						moveRight = true;
					}
				}

				ignoreInput = attractor.OverridePlayerInput;
				//break on the first CharacterAttractor we're in, though there shouldn't really be any overlap anyways
				break;
			}
		}
		
		bool left = IsKeyDown(MoveLeft);
		bool right = IsKeyDown(MoveRight);
		bool jump = IsKeyDown(Jump);

		if (!ignoreInput) {
			// A held key wins over an attractor's pull the other way: holding left cancels an
			// attractor's push to the right.
			logic.MoveLeft(left || (moveLeft && !right));
			logic.MoveRight(right || (moveRight && !left));
			logic.Jump(jump);
			
			if (left || right || jump) {
				Cursor.Current.IsFaded = true;
			}
		} else {
			logic.MoveLeft(moveLeft);
			logic.MoveRight(moveRight);
			logic.Jump(false);
		}

		// Comparing with the previous step's key state plays the yell once per press, not every
		// step it is held.
		if (CharacterAudio != null && IsKeyDown(Yell) && !_wasYellDown) {
			CharacterAudio.PlayYellSound();
		}
		
		_wasYellDown = IsKeyDown(Yell);
		
		if (KillMessageReceiver != null) {
			if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) {
				if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
					// The chord is checked every fixed step, so holding it sends OnKilled
					// repeatedly.
					if (Input.GetKey(KeyCode.K)) {
						KillMessageReceiver.SendMessage("OnKilled");
					}
				}
			}
		}
	}
}
