/*
 * Smooths the head's local position toward LocalTarget and can pull it toward another transform.
 * FixedUpdate eases _localPosition by InterpolateFactor per step. With factor .4, a start of 0 and
 * a target of 10, the steps give 4, then 6.4. OrderedLateUpdate eases FollowingTransformDelta
 * toward 1 or 0 and mixes the followed point in by that weight. LocalTarget and FollowingTransform
 * are synced over the network.
 */
using UnityEngine;

// This script moves the head based on the user’s input and the dynamics of the character.
[AddComponentMenu("Character/Aim Control Mover")]
public class AimControlMover : BaseScript {
	public Vector3 LocalTarget;
	public float InterpolateFactor = .4f;
	public bool FollowingTransform;
	public float FollowingTransformDelta;
	public float FollowingTransformInterpolateFactor = .4f;
	public Transform TransformToFollow;

	private Vector3 _localPosition;

	public void Start () {
		LocalTarget = transform.localPosition;
		_localPosition = LocalTarget;
	}

	public void FixedUpdate() {
		_localPosition = (LocalTarget * InterpolateFactor) + (_localPosition * (1 - InterpolateFactor));
	}
	
	public void OrderedLateUpdate() {
		if (TransformToFollow != null) {
			float followingProgress = FollowingTransform ? 1 : 0;
			// Weight 0 keeps only the smoothed position and 1 keeps only the followed point; the
			// easing stops a jump when following is toggled.
			FollowingTransformDelta = (followingProgress * FollowingTransformInterpolateFactor) + (FollowingTransformDelta * (1 - FollowingTransformInterpolateFactor));
			
			transform.localPosition = (WorldPointToLocal(TransformToFollow.position) * FollowingTransformDelta) + (_localPosition * (1 - FollowingTransformDelta));
		}
		else {
			transform.localPosition = _localPosition;
		}
	}
	
	/// <summary>
	/// Serialize with ref writes the fields when sending and overwrites them when receiving, so
	/// remote copies take the owner's target and follow flag.
	/// </summary>
	public void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info) {
		stream.Serialize(ref LocalTarget);
		stream.Serialize(ref FollowingTransform);
	}
}
