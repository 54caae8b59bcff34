/*
 * Turns a one-shot trigger into a time-based weight that the camera logic uses to pan toward
 * CameraPosition. While enabled, each event sits in a shared static list. DoEvent stamps the start
 * time. Update then maps the elapsed time onto a timeline: the weight rises from 0 to 1, holds at
 * 1, and falls back to 0. GetWeight passes that weight through Mathfx.Hermite and scales it by
 * WeightFactor.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

[AddComponentMenu("Camera/Camera Event")]
public class CameraEvent : EventAction {
	public Transform CameraPosition;
	
	public WhichCharacter CameraToPan;
	
	public float TimeToPosition = 1f;
	public float TimeAtPosition = 1f;
	public float TimeFromPosition = 1f;
	public float WeightFactor = 1f;
	public bool DisableIfLocal;
	public bool ForceOnForTesting;
	
	/// <summary>
	/// Before DoEvent runs, adding the durations to -float.MaxValue leaves it unchanged, so every
	/// time window in Update fails and the weight stays 0.
	/// </summary>
	private float _startTime = -float.MaxValue;
	private float _curWeight = 0;
	
	static private readonly List<CameraEvent> _allCameraEvents = new List<CameraEvent>();
	static public ReadOnlyCollection<CameraEvent> AllCameraEvents {
		get { return _allCameraEvents.AsReadOnly(); }
	}
	
	public void OnEnable() {
		_allCameraEvents.Add(this);
	}
	public void OnDisable() {
		_allCameraEvents.Remove(this);
	}
	
	/// <summary>
	/// With all three durations set to 1, at 0.5 s after the start the weight is 0.5. From 1 s to 2
	/// s it is 1. At 2.5 s it is 1 - (2.5-1-1)/1 = 0.5, and from 3 s on it is 0.
	/// </summary>
	public void Update() {
		if (Time.time > _startTime) {
			if (Time.time < _startTime + TimeToPosition) {
				_curWeight = (Time.time - _startTime) / TimeToPosition;
			} else if (Time.time < _startTime + TimeToPosition + TimeAtPosition) {
				_curWeight = 1f;
			} else if (Time.time < _startTime + TimeToPosition + TimeAtPosition + TimeFromPosition) {
				_curWeight = 1f - (Time.time - _startTime - TimeToPosition - TimeAtPosition) / TimeFromPosition;
			} else {
				_curWeight = 0f;
			}
		} else {
			_curWeight = 0f;
		}
	}
	
	public void OnDrawGizmos() {
		Gizmos.DrawIcon(transform.position, "camera event.png");
	}
	
	public override void DoEvent() {
		_startTime = Time.time;
	}
	
	public float GetWeight() {
		// Testing mode skips the timeline and returns the full WeightFactor every frame.
		if (ForceOnForTesting) {
			return WeightFactor;
		}
		return Mathfx.Hermite(0f, 1f, _curWeight) * WeightFactor;
	}
}
