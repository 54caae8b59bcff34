using UnityEngine;


/// <summary>
/// Vitruvian man action moves the object from its place on the source screen
/// to a point in the vitruvian camera's viewport
/// </summary>
[AddComponentMenu("Actions/Vitruvian Man Action")]
public class VitruvianManAction : EventAction {
	public AnimationCurve PathCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
	
	public WhichCharacter SourceScreen;
	public Vector2 DestinationInViewport = new Vector2(.5f, .5f);
	
	private Camera _vitruvianCam;
	private Camera _sourceCam;
	
	private Vector3 _startLocationInWorld;
	
	private float _startTime;
	private bool _started = false;
	
	public void Start() {
		// Needs an object tagged VitruvianCamera and a CameraLogic for SourceScreen to exist at
		// Start. The world start point is fixed here.
		_vitruvianCam = GameObject.FindGameObjectWithTag("VitruvianCamera").camera;
		_sourceCam = CameraLogic.GetCamera(SourceScreen).camera;				
		_startLocationInWorld = transform.position;
	}
	
	public override void DoEvent() {
		_startTime = Time.time;
		_started = true;
	}
	
	public void LateUpdate() {
		// Recomputed every frame, so the start follows the source camera as it moves, even before
		// the event fires.
		Vector3 vitruvianStart = _sourceCam.WorldToScreenPoint(_startLocationInWorld);
		Vector3 vitruvianStartInWorld = _vitruvianCam.ScreenToWorldPoint(vitruvianStart);
		
		if (_started) {
			Vector3 vitruvianEnd = DestinationInViewport;
			// The end point reuses the start's screen depth, so both lie the same distance in
			// front of the vitruvian camera.
			vitruvianEnd.z = vitruvianStart.z;
			Vector3 vitruvianEndInWorld = _vitruvianCam.ViewportToWorldPoint(vitruvianEnd);
			
			// The curve is read with elapsed seconds. The default EaseInOut runs from 0 to 1 over
			// one second, and the object keeps being positioned every frame afterwards.
			float timePercent = PathCurve.Evaluate(Time.time - _startTime);
			transform.position = Vector3.Lerp(vitruvianStartInWorld, vitruvianEndInWorld, timePercent);			
		} else {
			transform.position = vitruvianStartInWorld;
		}
	}
}
