/*
 * Keeps a character's head material in step with its emotion across the network. The owner
 * requests changes through SetEmotionState, which broadcasts an RPC, and every peer applies the
 * new state and picks the matching normal or monster material. Any horizontal movement by the
 * owner resets the emotion to neutral.
 */
using System;
using System.Linq;
using UnityEngine;

[AddComponentMenu("Character/Emotioneer")]
public class Emotioneer : BaseScript
{
	public CharacterLogic CharacterLogic;
	public Renderer Head;
	public Material HeadMaterialNeutral;
	public Material HeadMaterialHappy;
	public Material HeadMaterialSad;
	public Material HeadMaterialConfused;

    public Material HeadMaterialNeutralMonster;
    public Material HeadMaterialHappyMonster;
    public Material HeadMaterialSadMonster;
    public Material HeadMaterialConfusedMonster;

	public EmotionState EmotionState { get; private set; }

	public void Update()
	{
		// Only the owner acts, so other peers never send their own emotion RPCs.
		if (!networkView.isMine)
		{
			return;
		}
		if (CharacterLogic != null)
		{
			if (CharacterLogic.IsMovingLeft || CharacterLogic.IsMovingRight)
			{
				SetEmotionState(EmotionState.Neutral);
			}
		}
	}

	public void SetEmotionState(EmotionState emotion)
	{
		if (!networkView.isMine)
		{
			throw new Exception("Cannot control a non-owned character.");
		}
		// No RPC is sent when the state is already current. The value travels as an int and is
		// cast back on receipt, where an unchanged state is ignored.
		if (emotion != EmotionState)
		{
			networkView.RPC("SetEmotionStateRPC", RPCMode.All, (int)emotion);
		}
	}

	[RPC]
	private void SetEmotionStateRPC(int emotion)
	{
		EmotionState state = (EmotionState)emotion;
		if (state != EmotionState)
		{
			EmotionState = state;
			// A missing Head still records the new state. sharedMaterial assigns the material
			// asset itself rather than a per-renderer copy.
			if (Head != null)
			{
				switch (EmotionState)
				{                    
					case EmotionState.Neutral:
						if (CharacterLogic != null && CharacterLogic.IsMonster)
						{
							Head.sharedMaterial = HeadMaterialNeutralMonster;
						}
						else
						{
							Head.sharedMaterial = HeadMaterialNeutral;
						}
						break;
					case EmotionState.Happy:
						if (CharacterLogic != null && CharacterLogic.IsMonster)
						{
							Head.sharedMaterial = HeadMaterialHappyMonster;
						}
						else
						{
							Head.sharedMaterial = HeadMaterialHappy;
						}
						break;
					case EmotionState.Sad:
						if (CharacterLogic != null && CharacterLogic.IsMonster)
						{
							Head.sharedMaterial = HeadMaterialSadMonster;
						}
						else
						{
							Head.sharedMaterial = HeadMaterialSad;
						}
						break;
					case EmotionState.Confused:
						if (CharacterLogic != null && CharacterLogic.IsMonster)
						{
							Head.sharedMaterial = HeadMaterialConfusedMonster;
						}
						else
						{
							Head.sharedMaterial = HeadMaterialConfused;
						}
						break;
				}
			}
		}
	}
}
