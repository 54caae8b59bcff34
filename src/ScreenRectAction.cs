using UnityEngine;

[AddComponentMenu("Camera/Screen Rect Action")]
[RequireComponent (typeof (Camera))]
[RequireComponent (typeof (CameraLogic))]

public class ScreenRectAction : StateChangeAction
{
	public Rect FullRect = new Rect(0,0,1,1); //normal, full size screen. Set this in inspector. 
	public Rect SplitRect = new Rect(0,0,1,0.5f); //partial screen. Set this in inspector
	
	public float SplitFactor
	{
		get;
		private set;
	}
	
	public bool DisabledShadows
	{
		get;
		private set;
	}
	
	public float SplitTime = 1;	//how long it takes to perform the split
	public float UnsplitTime = 1; //how long it takes to unsplit back to normal
	
	public GameObject MirrorUpLeft;	//up left marker game object
	public GameObject MirrorDownRight; //down right marker game object
	public bool ForceInvisibilityOverlay;
	public Light LightWithShadowsToDisable;

	private CameraLogic _camLogic;
	private Rect _startMirrorRect = new Rect();		//how the camera looks in the world (i.e. everything between location of gameobjects we setup above, hooked up to MirrortUpLeft and MirrorDownRight)
	private ScreenRectAction _otherSRA;
	private float _remoteSplitFactor;
	private bool _startSpliting;

	private LightShadows _defaultShadows;
	
	public override void Awake()
	{	
		base.Awake();
		
		_camLogic = GetComponent<CameraLogic>();
		_otherSRA = CameraLogic.GetOtherCamera(_camLogic.WhichCharacterToTrack).GetComponent<ScreenRectAction>();
		
		if(LightWithShadowsToDisable != null)
		{
			_defaultShadows = LightWithShadowsToDisable.shadows;
		}
	}
	
	public override void Start() 
	{
		base.Start();
		
		if (CurrentState) {
			SplitFactor = 1.0f;
		}
		else {
			SplitFactor = 0.0f;
		}
		
		_remoteSplitFactor = SplitFactor;
	}
	
	//note that this has to be called before LateUpdate
	//this is because the screenToWorldpoint command only works on display.mainRenderingSurface.width and height
	//for some reason this is not accurate even if I call it in the LateUpdate method to sync to the camera render 
	//it simply doesn't return an accurate number unless I call it earlier (i.e. in this case in Update)
	public void Update()
	{
		//when player on corresponding ground triggers, split screen
		if (CurrentState && _startSpliting && this.SplitFactor >= 1.0f)
		{			
			setMirrorRect();	 //set _startMirrorRect in GameScene coordinates
			_startSpliting = false;
		}
	}

	public void LateUpdate()
	{
		//a bug with unity, setting this at Awake or Start doesn't seem to do anything so I am setting every frame whether it's my camera or the other. 
		if (this.isLocalCamera()){
			camera.depth = 1;
		}
		else {
			camera.depth = 0;
		}
		
		if (CurrentState) {	//A Key has been unlocked and split is in effect
		
			if(_startSpliting)
			{
				SplitFactor += Time.deltaTime / SplitTime;
				SplitFactor = Mathf.Min(1, SplitFactor);
			}
			
			//Deal with mirror of remote character's side
			if (isMirrorRectValid())
			{
				//ideally 0 is set in Update when gameObjs are setup. This is here just in case gameObjs are setup after Update, say if we disable them to hide for testing or whatever)
				if (this.isLocalCamera()){
					camera.depth = 0;
				}
				else {
					camera.depth = 1;
				}
				
				_remoteSplitFactor += Time.deltaTime / SplitTime;
				_remoteSplitFactor = Mathf.Min(1, _remoteSplitFactor);
				
				if(ForceInvisibilityOverlay && _camLogic.WhichCharacterToTrack == GameLogic.Current.GetRemoteCharacter())
				{
					var inv = GetComponent<InvisibilityOverlay>();
					if(inv != null)
					{
						inv.ForceOverlay = 1.0f - _remoteSplitFactor;
					}
				}
			}
		}
		else {
			SplitFactor -= Time.deltaTime / UnsplitTime;
			SplitFactor = Mathf.Max(0, SplitFactor);
		}
		

		//the inactive screen will not have shadows... this is completely coding dependant. so set it for your specific scenario
		//for us, since each person is at the same light level, the only way to determine between shadows is by direction
		//if you have a scene where lighting and shadows are changed dynamically (even better) you would check here
		//only remote character SRA splits are lerped across the screen (the local character just gets covered up)
		// so they can stay synced... which is important for checking for the same shadow setting		
		if(LightWithShadowsToDisable != null && _defaultShadows != LightShadows.None) //only do this for the sras with the shadow light setup on them
		{
			if((this.isLocalCamera() && SplitFactor != _otherSRA._remoteSplitFactor) || (!this.isLocalCamera() && _remoteSplitFactor != _otherSRA.SplitFactor))
			{
				//turn off the shadows if for some reason they weren't already off
				if(LightWithShadowsToDisable.shadows != LightShadows.None)
				{
					LightWithShadowsToDisable.shadows = LightShadows.None;
				}
				
				DisabledShadows = true;
			}
			else
			{
				//restore to the default if for some reason they are not
				if(LightWithShadowsToDisable.shadows != _defaultShadows)
				{
					LightWithShadowsToDisable.shadows = _defaultShadows;
				}
				
				DisabledShadows = false;
			}
		}
		else
		{
			DisabledShadows = false;
		}
	
		//lerp between the two rects
		if (this.isLocalCamera()) {
			camera.rect = LerpRect(FullRect, SplitRect, SplitFactor);
		}
		else {
			Rect mirrorRect = getMirrorRect();
			if (isMirrorRectValid())
			{
				camera.rect = LerpRect(mirrorRect, SplitRect, _remoteSplitFactor);
				camera.depth = 5;
			}
			else if (_startSpliting) //local camera is splitting and we haven't set _startMirrorRect yet (the first frame its being set)
			{
				camera.rect = new Rect(0,0,0.01f,0.01f);  //keeping the camera active but hidden until we get the mirror rect next frame
			}
			else //default, not splitting
			{
				camera.rect = SplitRect;
			}
			
			
		}
	}
	
	public override void StateOn() {
		
		_startSpliting = true;
	}
	
	public override void StateOff() {
		_remoteSplitFactor = 0;
		_startMirrorRect = new Rect();
	}
	
	//map screen points for mirror setup
	private void setMirrorRect() {
		if (MirrorUpLeft != null && MirrorDownRight != null && this.isLocalCamera()) {
			Vector3 upLeftPoint = camera.WorldToScreenPoint(MirrorUpLeft.transform.position); //get mirror's top left
			Vector3 downRightPoint = camera.WorldToScreenPoint(MirrorDownRight.transform.position); //get mirror's bottom right
			
			Vector3 upLeftViewPoint = camera.WorldToViewportPoint(MirrorUpLeft.transform.position);
			Vector3 downRightViewPoint = camera.WorldToViewportPoint(MirrorDownRight.transform.position);

			//x and y are screenspaced, w and h are sizefactors (so do next to last -> last calc)
			_startMirrorRect = new Rect(upLeftViewPoint.x, downRightPoint.y/Screen.height, Mathf.Abs(downRightViewPoint.x - upLeftViewPoint.x), Mathf.Abs(upLeftPoint.y - downRightPoint.y)/Screen.height);
			
			//found this actually to work not too bad as a way to run triggers after splitscreen. not really necessary though (and messed up sound)
			var trigger = GetComponent<BaseTrigger>();
			if(trigger)
			{
				trigger.StartGameTriggerActions();
			}
		}	
	}
	
	public Rect GetLocalMirrorScreenPoint() {
		return _startMirrorRect;
	}
	
	//used for split render
	private Rect getMirrorRect() {
		return CameraLogic.GetOtherCamera(_camLogic.WhichCharacterToTrack).GetLocalMirrorScreenPoint();
	}
	
	private bool isMirrorRectValid() {
		Rect rect = getMirrorRect();
		
		return (rect.width != 0 && rect.height != 0);
	}
	
	//used by the camera render script
	private static Rect LerpRect(Rect from, Rect to, float t) {
		return new Rect (
			Mathf.Lerp(from.x, to.x, t),
			Mathf.Lerp(from.y, to.y, t),
			Mathf.Lerp(from.width, to.width, t),
			Mathf.Lerp(from.height, to.height, t)
			);
	}
	
	private bool isLocalCamera() {
		if (_camLogic != null) {
			return _camLogic.WhichCharacterToTrack == GameLogic.Current.GetLocalCharacter();
		}
		
		return false;
	}
}
