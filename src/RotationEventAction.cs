/*
 * On the event, rotates the local Euler angles from StartRotation to EndRotation over Duration
 * seconds.
 */
using UnityEngine;

[AddComponentMenu("Actions/Rotation Event Action")]
public class RotationEventAction : EventAction
{		
	public float Duration = 1;
	public Vector3 StartRotation;
	public Vector3 EndRotation;
	
	bool _started = false;
	float _startTime = 0;
	
	public override void DoEvent()
	{
		_started = true;
		_startTime = Time.time;
	}
	
	public void Update()
	{
		if(_started)
		{
			float factor = Mathf.InverseLerp(_startTime, _startTime + Duration, Time.time);
			transform.localEulerAngles = Vector3.Lerp(StartRotation, EndRotation, factor);
			
			// Stops only once time passes the end, so the last frame has already set the rotation
			// at factor 1.
			if(Time.time > _startTime + Duration)
			{
				_started = false;
			}
		}	
	}
}
