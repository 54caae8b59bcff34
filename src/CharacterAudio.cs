/*
 * Plays the character's sounds. Update keeps the AudioListener enabled only on the local player's
 * character, or on an object with no Character set. Footsteps play only while the animator is in a
 * moving state, or when there is no animator. A yell is sent by RPC to all peers. Each peer picks
 * a YellSet by monster or human and by emotion, then a clip by the puppet's pose. It then notifies
 * every CallTrigger and calls the animator's Shout.
 */
using UnityEngine;

[AddComponentMenu("Character/Character Audio")]
[RequireComponent(typeof(NetworkView))]
public class CharacterAudio : BaseScript {
	public CharacterAnimator Animator;
	public Emotioneer Emotioneer;
	public CharacterLogic Character;
	public Puppeteer Puppeteer;
	public AudioListener AudioListener;
	public AudioSource AudioSource;
	public RandomSoundEffect Jump, Land;
	public YellSet HumanNeutral, HumanHappy, HumanConfused, HumanSad, MonsterNeutral, MonsterHappy, MonsterConfused, MonsterSad;
	
	[System.Serializable]
	public class YellSet {
		public RandomSoundEffect Default, Point, Wave, Armsout, Headdown;
	}

	public void Update() {
		if (AudioListener != null) {
			AudioListener.enabled = Character == null || GameLogic.Current.GetLocalCharacter() == Character.WhichCharacterIsThis;
		}
	}
	
	public void PlayFootstepSound() {
		if (Character != null && AudioSource != null && Character.CurFootstepSound != null) {
			if (Animator == null || Animator.State == CharacterAnimator.AnimationState.MovingLeft || Animator.State == CharacterAnimator.AnimationState.MovingRight) {
				Character.CurFootstepSound.Play(AudioSource);
			}
		}
	}
	
	public void PlayYellSound() {
		// RPCMode.All runs PlayYellSoundRPC on the sender too, so the local player hears the yell
		// through the same path.
		networkView.RPC("PlayYellSoundRPC", RPCMode.All);
	}
	
	public void PlayJumpSound() {
		if (Jump != null && AudioSource != null) {
			Jump.Play(AudioSource);
		}
	}
	
	public void PlayLandSound() {
		if (Land != null && AudioSource != null) {
			Land.Play(AudioSource);
		}
	}

	private YellSet GetCurYellSet() {
		// Character is used without a null check, so a yell needs Character to be assigned.
		if (!Character.IsMonster) {
			switch(Emotioneer != null ? Emotioneer.EmotionState : EmotionState.Neutral) {
				case EmotionState.Happy:
					return HumanHappy;
				case EmotionState.Confused:
					return HumanConfused;
				case EmotionState.Sad:
					return HumanSad;
				default:
					return HumanNeutral;
			}
		}
		else {
			switch(Emotioneer != null ? Emotioneer.EmotionState : EmotionState.Neutral) {
				case EmotionState.Happy:
					return MonsterHappy;
				case EmotionState.Confused:
					return MonsterConfused;
				case EmotionState.Sad:
					return MonsterSad;
				default:
					return MonsterNeutral;
			}
		}
	}

	[RPC]
	private void PlayYellSoundRPC() {
		YellSet curYellSet = GetCurYellSet();

		if (curYellSet != null) {
			RandomSoundEffect yellSound = curYellSet.Default;

			// Arms together with head select Point, mirrored arms select Armsout, and other arm
			// control selects Wave. Head control alone with the head below the puppeteer selects
			// Headdown. Anything else keeps Default.
			if (Puppeteer != null) {
				if (Puppeteer.IsControllingArms) {
					if (Puppeteer.IsControllingHead) {
						yellSound = curYellSet.Point;
					}
					else if (Puppeteer.IsMirroringArms) {
						yellSound = curYellSet.Armsout;
					}
					else {
						yellSound = curYellSet.Wave;
					}
				}
				else if (Puppeteer.IsControllingHead) {
					if (Puppeteer.HeadControl.transform.position.y < Puppeteer.transform.position.y) {
						yellSound = curYellSet.Headdown;
					}
				}
			}

			// A slot left empty in the set gives no sound, but call triggers and Shout still run
			// below.
			if (yellSound != null && AudioSource != null) {
				yellSound.Play(AudioSource);
			}
		}
		
		foreach(var callTrigger in CallTrigger.AllCallTriggers)
		{
			callTrigger.OnCall(Character);	
		}

		if (Animator != null) {
			Animator.Shout();
		}
	}
}
