/*
 * Each time the scheduled moment passes, Update starts and then stops the trigger actions in the
 * same frame. It then schedules the next firing RandomIntervalMin to RandomIntervalMax seconds
 * ahead.
 */
using UnityEngine;

//Trigger that continually fires with random time intervals
[AddComponentMenu("Triggers/Random Interval Trigger")]
public class RandomIntervalTrigger : BaseTrigger
{
	public float RandomIntervalMin = 1.0f;
	public float RandomIntervalMax = 2.0f;
	private float _nextIntervalTime;

	#region Monobehaviors

	public void Start()
	{
		SetNextIntervalTime();
	}

	public void Update()
	{
		if(Time.time >= _nextIntervalTime)
		{
			StartGameTriggerActions();
			StopGameTriggerActions();
			SetNextIntervalTime();
		}
	}

	#endregion

	private void SetNextIntervalTime()
	{
		// For example, at Time.time 10 with the default limits, the next firing lands between 11
		// and 12.
		_nextIntervalTime = Time.time + Random.Range(RandomIntervalMin, RandomIntervalMax);
	}
}
