/*
 * Every ordered late update, eases a blend weight toward 1 while FollowingSelf is set and toward 0
 * otherwise, then mixes the current local Z rotation with LocalTargetZ by that weight; the target
 * and flag are sent over the network.
 */
using UnityEngine;

[AddComponentMenu("Character/Head Tilt")]
public class HeadTilt : BaseScript
{
	public bool FollowingSelf = false;
	public float FollowingSelfDelta = 0;
	public float InterpolateFactor = 0.4f;
	public float LocalTargetZ = 180;
	public float FollowingSelfInterpolateFactor = 0.4f;

	public void Start()
	{
		LocalTargetZ = this.transform.localEulerAngles.z;
	}
	
    public void OrderedLateUpdate()
	{
		float newVal = FollowingSelf ? 1 : 0;
		FollowingSelfDelta = newVal * FollowingSelfInterpolateFactor + FollowingSelfDelta * (1 - FollowingSelfInterpolateFactor);
		
		Vector3 newEuler = this.transform.localEulerAngles;
		// A weight of 1 keeps the current Z; 0 snaps fully to LocalTargetZ.
		newEuler.z = newEuler.z * FollowingSelfDelta + LocalTargetZ * (1 - FollowingSelfDelta);
		
		this.transform.localEulerAngles = newEuler;
	}
	
	public void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		stream.Serialize(ref LocalTargetZ);
		stream.Serialize(ref FollowingSelf);
	}
}
