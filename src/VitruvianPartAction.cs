/*
 * Flies an object from where StartLocation appears on the other character's screen to where the
 * object itself appears on the DestinationScreen camera. Both points are re-projected into the
 * vitruvian camera's world every frame. OnEnable captures both world locations and parks the
 * object at the start, DoEvent begins the flight, and LateUpdate moves it along PathCurve.
 */
using UnityEngine;


/// <summary>
/// Vitruvian part action moves the object from the start location on the other
/// screen to its own place on the destination screen
/// </summary>
[AddComponentMenu("Actions/Vitruvian Part Action")]
public class VitruvianPartAction : EventAction {
	public AnimationCurve PathCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
	
	public WhichCharacter DestinationScreen;
	public Transform StartLocation;
	
	private Camera _vitruvianCam;
	private Camera _sourceCam;
	private Camera _destCam;
	
	private Vector3 _startLocationInWorld;
	private Vector3 _endLocationInWorld;
	
	private float _startTime;
	private bool _started = false;
	
	public void OnEnable() {
		ActiveAction action = GetComponent<ActiveAction>();
		// Setup runs only when there is no ActiveAction, or when its CurrentState is on.
		if (action == null || action.CurrentState) {
			_vitruvianCam = GameObject.FindGameObjectWithTag("VitruvianCamera").camera;
			_sourceCam = CameraLogic.GetOtherCamera(DestinationScreen).camera;
			_destCam = CameraLogic.GetCamera(DestinationScreen).camera;
			
			_startLocationInWorld = StartLocation.position;
			// The object's own placed position becomes the end point and is captured before it is
			// moved to the start.
			_endLocationInWorld = transform.position;	
			
			Vector3 vitruvianStart = _sourceCam.WorldToScreenPoint(_startLocationInWorld);
			Vector3 vitruvianStartInWorld = _vitruvianCam.ScreenToWorldPoint(vitruvianStart);
			transform.position = vitruvianStartInWorld;
		}
	}
	
	public override void DoEvent() {
		_startTime = Time.time;
		_started = true;
	}
	
	public void LateUpdate() {
		
		if (_started) {
			// Both ends are projected again on each frame, so the path follows the source and
			// destination cameras as they move.
			Vector3 vitruvianStart = _sourceCam.WorldToScreenPoint(_startLocationInWorld);
			Vector3 vitruvianStartInWorld = _vitruvianCam.ScreenToWorldPoint(vitruvianStart);
			
			Vector3 vitruvianEnd = _destCam.WorldToScreenPoint(_endLocationInWorld);
			Vector3 vitruvianEndInWorld = _vitruvianCam.ScreenToWorldPoint(vitruvianEnd);
			
			float timePercent = PathCurve.Evaluate(Time.time - _startTime);
			transform.position = Vector3.Lerp(vitruvianStartInWorld, vitruvianEndInWorld, timePercent);
			
			// Once the curve reaches 1, updates stop and the object stays at the last computed end
			// point.
			if (timePercent >= 1f) {
				_started = false;
			}
		}
	}
}
