/*
 * Drives the character's Animation component as a state machine over AnimationState. Start puts
 * facing clips on layer 0, arm offsets on layer 1 and body motion on layer 2. Each transition
 * method crossfades only when State actually changes, so callers can call it every frame.
 * MovingLeft and MovingRight also re-apply speed and the walk/run weights on every call. Standing
 * reacts to emotion changes as well, and starts a delayed turn to face front.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Character/Character Animator")]
[RequireComponent(typeof(Animation))]
public class CharacterAnimator : BaseScript {
	public float TurnFadeTime, FaceFrontDelay, FaceFrontFadeTime, WalkRunFadeTime, IdleFadeTime, JumpFadeTime, PullFadeTime, PushFadeTime;
	public float WalkRunSpeedFactor = 1;
	public float WalkRunBlendLow = 1, WalkRunBlendHigh = 5;
	public float PullSpeedFactor = 1;
	public float PushSpeedFactor = 1;
	public Puppeteer Puppeteer;
	public Emotioneer Emotioneer;
	public float DeadFadeTime = 1;

	/// <summary>
	/// Lets Standing replay the idle variant when only the emotion changes while standing.
	/// </summary>
	private EmotionState _lastEmotion = EmotionState.Neutral;

	public enum AnimationState {
		Standing,
		JumpingStraightUp,
		JumpingLeftUp,
		JumpingRightUp,
		JumpingStraightDown,
		JumpingLeftDown,
		JumpingRightDown,
		MovingLeft,
		MovingRight,
		PullingLeft,
		PullingRight,
		PushingLeft,
		PushingRight,
		Dead
	}

	public AnimationState State {
		get;
		private set;
	}

	public void Start () {
		animation["move left"].layer = 0;
		animation["move right"].layer = 0;
		animation["face front"].layer = 0;

		animation["push left offset"].layer = 1;
		animation["push right offset"].layer = 1;
		animation["no offset"].layer = 1;

		animation["run"].layer = 2;
		animation["walk"].layer = 2;
		animation["pull box"].layer = 2;
		animation["push box"].layer = 2;
		animation.SyncLayer(2);
		
		animation["idle"].layer = 2;
		animation["happy"].layer = 2;
		animation["confused"].layer = 2;
		animation["sad"].layer = 2;
		animation["jump"].layer = 2;
		animation["jump_strait"].layer = 2;
		animation["jumpdown"].layer = 2;
		animation["death"].layer = 2;

		animation.Play("face front");
		animation.Play("no offset");
		animation.Play("idle");
	}

	public void Standing() {
		// Standing is the only transition that refuses to leave Dead; the other methods, apart
		// from KillCharacter, set State without checking for it.
		if (State == AnimationState.Dead) {
			return;
		}
	
		EmotionState curEmotion = Emotioneer != null ? Emotioneer.EmotionState : EmotionState.Neutral;
		
		// A state change resets the facing and offset; an emotion change alone only swaps the idle
		// clip.
		if (State != AnimationState.Standing || _lastEmotion != curEmotion) {
			if (State != AnimationState.Standing) {
				State = AnimationState.Standing;
				
				// The coroutine checks State again after the delay, so leaving Standing meanwhile
				// cancels the face-front turn.
				StartCoroutine(DelayThenFaceFrontCO());
				animation.CrossFade("no offset", IdleFadeTime);
			}
			
			// An emotion not listed here leaves the current clip playing but is still recorded in
			// _lastEmotion.
			switch(curEmotion) {
				case EmotionState.Neutral:
					animation.CrossFade("idle", IdleFadeTime);
					break;
				case EmotionState.Happy:
					animation.CrossFade("happy", IdleFadeTime);
					break;
				case EmotionState.Confused:
					animation.CrossFade("confused", IdleFadeTime);
					break;
				case EmotionState.Sad:
					animation.CrossFade("sad", IdleFadeTime);
					break;
			}
			
			_lastEmotion = curEmotion;
		}
	}

	public void JumpingStraightUp() {
		// Stops a sideways jump already under way from being flattened into a straight one.
		if (State == AnimationState.JumpingLeftUp || State == AnimationState.JumpingRightUp) {
			return;
		}
		
		if (State != AnimationState.JumpingStraightUp) {
			State = AnimationState.JumpingStraightUp;
			
			animation.CrossFade("no offset", JumpFadeTime);
			animation.CrossFade("jump_strait", JumpFadeTime);
		}
	}
	
	public void JumpingLeftUp() {
		if (State != AnimationState.JumpingLeftUp) {
			// Turning from a stand fades in half the time: with TurnFadeTime 0.4 the facing clip
			// fades in 0.2 seconds.
			float turnFadeTime = State == AnimationState.Standing ? TurnFadeTime / 2 : TurnFadeTime;
			
			State = AnimationState.JumpingLeftUp;
			
			animation.CrossFade("move left", turnFadeTime);
			animation.CrossFade("no offset", JumpFadeTime);
			animation.CrossFade("jump", JumpFadeTime);
		}
	}
	
	public void JumpingRightUp() {
		if (State != AnimationState.JumpingRightUp) {
			float turnFadeTime = State == AnimationState.Standing ? TurnFadeTime / 2 : TurnFadeTime;
			
			State = AnimationState.JumpingRightUp;
			
			animation.CrossFade("move right", turnFadeTime);
			animation.CrossFade("no offset", JumpFadeTime);
			animation.CrossFade("jump", JumpFadeTime);
		}
	}

	public void JumpingStraightDown() {
		if (State == AnimationState.JumpingLeftDown || State == AnimationState.JumpingRightDown) {
			return;
		}
		
		// Sideways upward jumps are sent to the matching sideways fall, so the direction is kept
		// through the landing.
		if (State == AnimationState.JumpingLeftUp) {
			JumpingLeftDown();
			return;
		}
		
		if (State == AnimationState.JumpingRightUp) {
			JumpingRightDown();
			return;
		}
		
		if (State != AnimationState.JumpingStraightDown) {
			State = AnimationState.JumpingStraightDown;
			
			animation.CrossFade("no offset", JumpFadeTime);
			// A straight fall uses the idle clip on the body layer rather than a dedicated fall
			// clip.
			animation.CrossFade("idle", JumpFadeTime);
		}
	}
	
	public void JumpingLeftDown() {
		if (State != AnimationState.JumpingLeftDown) {
			float turnFadeTime = State == AnimationState.Standing ? TurnFadeTime / 2 : TurnFadeTime;
			
			State = AnimationState.JumpingLeftDown;
			
			animation.CrossFade("move left", turnFadeTime);
			animation.CrossFade("no offset", JumpFadeTime);
			animation.CrossFade("jumpdown", JumpFadeTime);
		}
	}
	
	public void JumpingRightDown() {
		if (State != AnimationState.JumpingRightDown) {
			float turnFadeTime = State == AnimationState.Standing ? TurnFadeTime / 2 : TurnFadeTime;
			
			State = AnimationState.JumpingRightDown;
			
			animation.CrossFade("move right", turnFadeTime);
			animation.CrossFade("no offset", JumpFadeTime);
			animation.CrossFade("jumpdown", JumpFadeTime);
		}
	}

	public void MovingLeft(float speed) {
		// Speed is set before the state check, so a character already moving still follows speed
		// changes.
		animation["run"].speed = speed * WalkRunSpeedFactor;
		animation["walk"].speed = speed * WalkRunSpeedFactor;
		
		if (State != AnimationState.MovingLeft) {
			float turnFadeTime = State == AnimationState.Standing ? TurnFadeTime / 2 : TurnFadeTime;
			
			State = AnimationState.MovingLeft;
			
			animation.CrossFade("move left", turnFadeTime);
			animation.CrossFade("no offset", WalkRunFadeTime);
			animation.CrossFade("run", WalkRunFadeTime);
			// Walk is blended in next to run rather than crossfaded, so both stay active and the
			// weights below can mix them.
			animation.Blend("walk", 1, WalkRunFadeTime);
		}
		
		// Maps speed onto 0 to 1 between the blend bounds. With low 1 and high 5, speed 3 gives
		// 0.5, an even walk/run mix. Speed 0.5 gives -0.125, clamped to 0, so only walk plays.
		float blend = (speed - WalkRunBlendLow) / (WalkRunBlendHigh - WalkRunBlendLow);
		blend = Mathf.Max(0, Mathf.Min(1, blend));
		
		
		// The weights are rewritten on every call, so the mix tracks the current speed and not
		// only the speed at the transition.
		animation["run"].weight = blend;
		animation["walk"].weight = 1 - blend;
	}
	
	public void MovingRight(float speed) {
		animation["run"].speed = speed * WalkRunSpeedFactor;
		animation["walk"].speed = speed * WalkRunSpeedFactor;
		
		if (State != AnimationState.MovingRight) {
			float turnFadeTime = State == AnimationState.Standing ? TurnFadeTime / 2 : TurnFadeTime;
			
			State = AnimationState.MovingRight;
			
			animation.CrossFade("move right", turnFadeTime);
			animation.CrossFade("no offset", WalkRunFadeTime);
			animation.CrossFade("run", WalkRunFadeTime);
			animation.Blend("walk", 1, WalkRunFadeTime);
		}
		
		float blend = (speed - WalkRunBlendLow) / (WalkRunBlendHigh - WalkRunBlendLow);
		blend = Mathf.Max(0, Mathf.Min(1, blend));
		
		
		animation["run"].weight = blend;
		animation["walk"].weight = 1 - blend;
	}
	
	public void PullingLeft(float speed) { //not used at time of writing, refactored out thinking I would just have them push/pull facing the box, other directions, etc.
		animation["pull box"].speed = speed * PullSpeedFactor;
		
		if (State != AnimationState.PullingLeft) {
			float turnFadeTime = State == AnimationState.Standing ? TurnFadeTime / 2 : TurnFadeTime;
			
			State = AnimationState.PullingLeft;
			
			// Faces the side opposite the pull direction.
			animation.CrossFade("move right", turnFadeTime); //want the character to look behind herself
			animation.CrossFade("no offset", PullFadeTime);
			animation.CrossFade("pull box", PullFadeTime);
		}
	}
	
	public void PullingRight(float speed) { //not used at time of writing
		animation["pull box"].speed = speed * PullSpeedFactor;
		
		if (State != AnimationState.PullingRight) {
			float turnFadeTime = State == AnimationState.Standing ? TurnFadeTime / 2 : TurnFadeTime;
			
			State = AnimationState.PullingRight;
			
			animation.CrossFade("move left", turnFadeTime); //want the character to look behind herself
			animation.CrossFade("no offset", PullFadeTime);
			animation.CrossFade("pull box", PullFadeTime);
		}
	}
	
	public void PushingLeft(float speed) {
		animation["push box"].speed = speed * PushSpeedFactor;
		
		if (State != AnimationState.PushingLeft) {
			float turnFadeTime = State == AnimationState.Standing ? TurnFadeTime / 2 : TurnFadeTime;
			
			State = AnimationState.PushingLeft;
			
			animation.CrossFade("move left", turnFadeTime);
			// Pushing uses a side-specific arm offset on layer 1, where other states fade to "no
			// offset".
			animation.CrossFade("push left offset", PushFadeTime);
			animation.CrossFade("push box", PushFadeTime);
		}
	}
	
	public void PushingRight(float speed) {
		animation["push box"].speed = speed * PushSpeedFactor;
		
		if (State != AnimationState.PushingRight) {
			float turnFadeTime = State == AnimationState.Standing ? TurnFadeTime / 2 : TurnFadeTime;
			
			State = AnimationState.PushingRight;
			
			animation.CrossFade("move right", turnFadeTime);
			animation.CrossFade("push right offset", PushFadeTime);
			animation.CrossFade("push box", PushFadeTime);
		}
	}
	
	public void Shout() {
		
	}
	
	public void KillCharacter() {
		if (State != AnimationState.Dead) {
			State = AnimationState.Dead;
			
			// A zero fade snaps the arms to no offset at once while the death clip fades in over
			// DeadFadeTime.
			animation.CrossFade("no offset", 0);
			animation.CrossFade("death", DeadFadeTime);
		}
	}
	
	public IEnumerator DelayThenFaceFrontCO() {
		// FaceFrontDelay sets the wait in seconds before the facing check.
		yield return new WaitForSeconds(FaceFrontDelay);
		
		if (State == AnimationState.Standing) {
			animation.CrossFade("face front", FaceFrontFadeTime);
		}
	}
}
