/*
 * Moves one split-screen camera after the character named by WhichCharacterToTrack. FixedUpdate
 * eases a tracked point toward that character. LateUpdate builds a zoomed-out placement from
 * weighted CameraView components, pulled toward the strongest matching CameraEvent. It also builds
 * a zoomed-in placement from zoomed views and mixes the two by CurZoomFactor. Zoom changes travel
 * by RPC to every peer and are eased by ZoomSpeed. After a kill, the camera glides from where it
 * stood to its target and then starts a DeathColor fade-out. A static list of enabled cameras
 * backs the per-character lookups.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;


[AddComponentMenu("Camera/Camera Logic")]
[RequireComponent(typeof(Camera))]
[RequireComponent(typeof(NetworkView))]
[RequireComponent(typeof(CCFadeEffect))]
[RequireComponent(typeof(ScreenRectAction))]
public class CameraLogic : BaseScript {
	public WhichCharacter WhichCharacterToTrack;
	
	public Vector3 ZoomedOutOffset;
	public Vector3 ZoomedInOffset;
	
	public Vector3 ZoomedOutAngle;
	public Vector3 ZoomedInAngle;
	
	public float ZoomSpeed;
	public Vector3 InterpolateFactors;
	public float MinVerticalDifference;
	public float MaxVerticalDifference;
	
	public Texture InvisibilityOverlay;
	public Color CutSceneColor;
	public Color DeathColor;
	public float KilledMoveTime = 2f;
	public float WaitBeforeFadeIn;	
	public int MinDeferredQuality = 4;
	public bool DisableDeferredLighting;
	
	private Transform _objToTrack;
	private Transform _prevObjToTrack;
	private Vector3 _trackedPos;
	
	private bool _characterKilled = false;
	private Vector3 _killedCamPos;
	private float _killedCamFactor;

	/// <summary>
	/// Filled and emptied by OnEnable/OnDisable, so lookups only ever find enabled cameras.
	/// </summary>
	static readonly List<CameraLogic> _allCameras = new List<CameraLogic>();
	static public CameraLogic SnowCamera {
		get { return GetCamera(WhichCharacter.Snow); }
	}
	static public CameraLogic SandCamera {
		get { return GetCamera(WhichCharacter.Sand); }
	}
	static public CameraLogic LocalCamera {
		get { return GetCamera(GameLogic.Current.GetLocalCharacter()); }
	}
	static public CameraLogic RemoteCamera {
		get { return GetCamera(GameLogic.Current.GetRemoteCharacter()); }
	}
	static public ReadOnlyCollection<CameraLogic> AllCameras {
		get { return _allCameras.AsReadOnly(); }
	}
	
	public CharacterLogic CorrespondingCharacter {
		get { return CharacterLogic.GetCharacter(WhichCharacterToTrack); }
	}	
	public bool IsZoomed { get; private set; }
	public bool IsZoomDisabled { get; private set; }
	public bool IsEmotionButtonsDisabled { get; private set; }
	public bool IsGestureIconsDisabled { get; private set; }
	public bool IsHeadPointDisabled { get; private set; }
	public bool IsHeadBlinkEnabled { get; private set; }
	
	public float CurZoomFactor { get; private set; }
	public bool ControlAsIfZoomed {
		get { return IsZoomed || IsZoomDisabled; }
	}
	
	public void Awake() {
		SetLightingMode();
	}
	
	public void OnEnable() {
		_allCameras.Add(this);
	}
	
	public void OnDisable() {
		_allCameras.Remove(this);
	}
	
	public void Start() {
		StartCoroutine(FadeInCoroutine());
	}
	
	public void Update() {
		_prevObjToTrack = _objToTrack;
		_objToTrack = null;
		
		CharacterLogic character = CorrespondingCharacter;
		if (character != null) {
			_objToTrack = character.transform;
		}
		
		// The remote character's camera renders only while the other camera's ScreenRectAction has
		// a SplitFactor above 0. The other camera, and a remote camera with no partner, always
		// render.
		if (WhichCharacterToTrack == GameLogic.Current.GetRemoteCharacter()) {
			CameraLogic otherCam = GetOtherCamera(WhichCharacterToTrack);
			if (otherCam != null) {
				ScreenRectAction screenRect = otherCam.GetComponent<ScreenRectAction>();
				camera.enabled = (screenRect.SplitFactor > 0);
			} else {
				camera.enabled = true;
			}
		} else {
			camera.enabled = true;
		}
		
		// Pressing 8 toggles a PixelEffect on this camera when one is attached.
		if (Input.GetKeyDown(KeyCode.Alpha8)) {
			PixelEffect pixel = GetComponent<PixelEffect>();
			if (pixel != null) {
				pixel.enabled = !pixel.enabled;
			}
		}
	}
	
	public void FixedUpdate() {
		// Calculates character's position based on interpolation
		if (_objToTrack != null) {
			// A new target, including the first tracked frame, snaps the point straight to the
			// character so the camera doesn't sweep across from the old one.
			if (_prevObjToTrack != _objToTrack) {
				_trackedPos = _objToTrack.position;
			} else {
				// Each axis keeps InterpolateFactors of the old value: with factor 0.8, tracked x
				// 0 and character x 10, the new x is 2. A factor of 0 follows exactly.
				float xPos = _objToTrack.position.x * (1f - InterpolateFactors.x)
					+ _trackedPos.x * InterpolateFactors.x;
				float yPos;
				CharacterController controller = _objToTrack.GetComponent<CharacterController>();
				if (controller == null || controller.isGrounded) {
					yPos = _objToTrack.position.y * (1f - InterpolateFactors.y)
						+ _trackedPos.y * InterpolateFactors.y;
				} else {
					// While the character is airborne its height is not followed, except through
					// the clamp below.
					yPos = _trackedPos.y;
				}
				// The clamp keeps the character's height above the tracked point between Min and
				// MaxVerticalDifference. With Max 2, character y 5 and tracked y 1, yDif is 4 and
				// y rises to 3. With Min -1, character y 0 and tracked y 3, y drops to 1.
				float yDif = _objToTrack.position.y - yPos;
				if (yDif > MaxVerticalDifference) {
					yPos += yDif - MaxVerticalDifference;
				} else if (yDif < MinVerticalDifference) {
					yPos += yDif - MinVerticalDifference;
				}
				float zPos = _objToTrack.position.z * (1f - InterpolateFactors.z)
					+ _trackedPos.z * InterpolateFactors.z;
				_trackedPos = new Vector3(xPos, yPos, zPos);	
			}
		}
	}
	
	public void LateUpdate() {
		// Update zoom
		float zoomGoal = (IsZoomed) ? (1) : (0);
		float zoomDif = zoomGoal - CurZoomFactor;
		// The factor moves toward 0 or 1 by at most ZoomSpeed*deltaTime and never overshoots. With
		// ZoomSpeed 2 and 0.1 s frames, a full zoom takes 5 frames.
		CurZoomFactor += Mathf.Min(Mathf.Abs(zoomDif), ZoomSpeed * Time.deltaTime) * Mathf.Sign(zoomDif);
		
		if (_objToTrack != null) {
			// The snap is repeated here because LateUpdate can run for a new target before any
			// FixedUpdate has.
			if (_prevObjToTrack != _objToTrack) {
				_trackedPos = _objToTrack.position;
			}
			
			Vector3 curPos;
			Vector3 curAngle;
			
			GetCameraTransform(out curPos, out curAngle);
			
			Vector3 finalPos;
			Vector3 finalAngle;
			
			
			// While a view disables zoom, CurZoomFactor still changes but is ignored and only the
			// zoomed-out placement is used.
			if (IsZoomDisabled) {
				finalPos = curPos;
				finalAngle = curAngle;
			} else {
				Vector3 zoomedPos;
				Vector3 zoomedAngle;
			
				GetCameraZoomedTransform(out zoomedPos, out zoomedAngle);
				
				// Positions and Euler angles are blended linearly by the zoom factor.
				finalPos = zoomedPos * CurZoomFactor + curPos * (1f - CurZoomFactor);
				finalAngle = zoomedAngle * CurZoomFactor + curAngle * (1f - CurZoomFactor);
			}

			// Only the position goes through the kill glide; the angle is applied immediately.
			transform.position = checkUpdateKilledCamPos(finalPos);
			transform.eulerAngles = finalAngle;
		}
		// Rechecked every frame so changes to the quality level take effect while running.
		SetLightingMode();
	}
	
	/// <summary>
	/// Lights not enabled for this camera's character are switched off just for this render and
	/// restored in OnPostRender. A character value that is neither Sand nor Snow leaves every light
	/// alone.
	/// </summary>
	public void OnPreRender() {
		foreach (PerCameraLight light in PerCameraLight.AllPerCameraLights) {
			switch (WhichCharacterToTrack) {
				case WhichCharacter.Sand:
					if (!light.EnabledForSand) {
						light.DisableLight();
					}
					break;
				case WhichCharacter.Snow:
					if (!light.EnabledForSnow) {
						light.DisableLight();
					}
					break;
			}
		}
	}
	
	public void OnPostRender() {
		foreach (PerCameraLight light in PerCameraLight.AllPerCameraLights) {
			switch (WhichCharacterToTrack) {
				case WhichCharacter.Sand:
					if (!light.EnabledForSand) {
						light.RestoreLight();
					}
					break;
				case WhichCharacter.Snow:					
					if (!light.EnabledForSnow) {
						light.RestoreLight();
					}
					break;
			}
			
		}
	}
	
	
	
	/// <summary>
	/// RPCMode.All also runs SetZoomRPC on this machine, so IsZoomed changes only through the RPC.
	/// No message is sent when the state is already the requested one.
	/// </summary>
	public void SetZoom(bool zoomedIn) {
		if (zoomedIn != IsZoomed) {
			networkView.RPC("SetZoomRPC", RPCMode.All, zoomedIn);
		}
	}
	
	/// <summary>
	/// Repeated calls are ignored until the current glide finishes, so the start point stays where
	/// the camera was at the first kill.
	/// </summary>
	public void CharacterKilled() {
		if (!_characterKilled) {
			_characterKilled = true;
			_killedCamPos = transform.position;
			_killedCamFactor = 0f;
		}
	}
	
	/// <summary>
	/// Fades through the required CCFadeEffect. The cut-scene variants pass true as the second
	/// argument and the death fade passes false.
	/// </summary>
	public void StartDeathAlpha() {
		CCFadeEffect fadeEffect = GetComponent<CCFadeEffect>();
		fadeEffect.StartFadeIn(DeathColor, false);
	}
	public void StartCutSceneAlphaIn() {
		CCFadeEffect fadeEffect = GetComponent<CCFadeEffect>();
		fadeEffect.StartFadeIn(CutSceneColor, true);		
	}
	public void StartCutSceneAlphaOut() {
		CCFadeEffect fadeEffect = GetComponent<CCFadeEffect>();
		fadeEffect.StartFadeOut(CutSceneColor, true);		
	}
	public void SetCutScene() {
		CCFadeEffect fadeEffect = GetComponent<CCFadeEffect>();
		fadeEffect.SetAlpha(CutSceneColor, 1f, true);		
	}
	
	/// <summary>
	/// Deferred lighting is used only when the quality level is at least MinDeferredQuality and it
	/// isn't disabled. The path is assigned only when it differs from the current one.
	/// </summary>
	private void SetLightingMode() {
		if (QualitySettings.GetQualityLevel() >= MinDeferredQuality && !DisableDeferredLighting) {
			if (camera.renderingPath != RenderingPath.DeferredLighting) {
				camera.renderingPath = RenderingPath.DeferredLighting;
			}
		} else {
			if (camera.renderingPath != RenderingPath.Forward) {
				camera.renderingPath = RenderingPath.Forward;
			}
		}
	}
	
	/// <summary>
	/// The factor grows by deltaTime/KilledMoveTime and caps at 1. With KilledMoveTime 2, the
	/// camera reaches the target after 2 s, the kill flag clears and the death fade-out starts
	/// once. The lerp starts from the fixed kill-time position toward a target that may still be
	/// moving.
	/// </summary>
	private Vector3 checkUpdateKilledCamPos(Vector3 targetPos) {
		if (_characterKilled) {
			_killedCamFactor += Time.deltaTime / KilledMoveTime;
			_killedCamFactor = Mathf.Min(1f, _killedCamFactor);
			
			if (_killedCamFactor == 1f) {
				_characterKilled = false;
				GetComponent<CCFadeEffect>().StartFadeOut(DeathColor, false);
			}
			
			return Vector3.Lerp(_killedCamPos, targetPos, _killedCamFactor);
		} else {
			return targetPos;
		}
	}
	
	/// <summary>
	/// Every view with a nonzero weight and a CameraPosition counts. Zoomed views add no position
	/// but can still set the flags below. If the weights sum below 1, the default offset placement
	/// fills the rest: one view at 0.3 leaves 0.7 for the default. Sums above 1 are normalised
	/// instead: weights of 0.8 and 0.6 are divided by 1.4 and the default gets nothing.
	/// </summary>
	private void GetCameraTransform(out Vector3 pos, out Vector3 angle) {
		Vector3 defaultPos = _trackedPos + ZoomedOutOffset;
		Vector3 defaultAngle = ZoomedOutAngle;
		float totalWeight = 0f;
		Vector3 weightedPosSum = Vector3.zero;
		Vector3 weightedAngleSum = Vector3.zero;
		
		//Determine default weight and any per-instance settings
		IsZoomDisabled = false;
		IsEmotionButtonsDisabled = false;
		IsGestureIconsDisabled = false;
		IsHeadPointDisabled = false;
		IsHeadBlinkEnabled = false;
		
		foreach (CameraView view in CameraView.AllCameraViews) {
			float curWeight = view.GetPositionWeight(_trackedPos);
			if (curWeight != 0f && view.CameraPosition != null) {
				if (!view.IsZoomed) {
					totalWeight += curWeight;
					weightedPosSum += view.CameraPosition.position * curWeight;
					weightedAngleSum += view.CameraPosition.eulerAngles * curWeight;
				}
				
				if (view.DisableCharacterZoom) {
					IsZoomDisabled = true;
				}
				if (view.DisableEmotionButtons) {
					IsEmotionButtonsDisabled = true;
				}
				if (view.DisableGestureIcons) {
					IsGestureIconsDisabled = true;
				}
				if (view.DisableHeadPoint && view.IsMaxWeight(_trackedPos)) {
					IsHeadPointDisabled = true;
				}
				if (view.EnableHeadBlink && view.IsMaxWeight(_trackedPos)) {
					IsHeadBlinkEnabled = true;
				}
			}
		}
		if (totalWeight < 1f) {
			float defaultWeight = 1f - totalWeight;
			totalWeight = 1f;
			weightedPosSum += defaultPos * defaultWeight;
			weightedAngleSum += defaultAngle * defaultWeight;
		}
		
		Vector3 curPos = weightedPosSum / totalWeight;
		Vector3 curAngle = weightedAngleSum / totalWeight;
		
		// Determine trigger stuff
		CameraEvent bestEvent = null;
		float bestWeight = 0f;
		
		// Only events aimed at this character compete, and DisableIfLocal events are skipped on
		// the local camera. The highest weight wins, an earlier event wins a tie, and a weight of
		// 0 never wins.
		bool isLocal = LocalCamera == this;
		foreach (CameraEvent camEvent in CameraEvent.AllCameraEvents) {
			if (camEvent.CameraToPan != WhichCharacterToTrack) continue;
			if (camEvent.DisableIfLocal && isLocal) continue;
			
			float weight = camEvent.GetWeight();
			if (weight > bestWeight) {
				bestEvent = camEvent;
				bestWeight = weight;
			}
		}
		//Make transitioning!
		if (bestEvent != null) {
			// The winning event pulls the view-blended placement toward its CameraPosition in
			// proportion to its weight.
			pos = bestEvent.CameraPosition.position * bestWeight + curPos * (1f - bestWeight);
			angle = bestEvent.CameraPosition.eulerAngles * bestWeight + curAngle * (1f - bestWeight);
		} else {
			pos = curPos;
			angle = curAngle;
		}
	}
	/// <summary>
	/// Same weighting as the zoomed-out placement, but only zoomed views count, the default uses
	/// the zoomed-in offset and angle, and no events or flags apply.
	/// </summary>
	private void GetCameraZoomedTransform(out Vector3 pos, out Vector3 angle) {
		Vector3 defaultPos = _trackedPos + ZoomedInOffset;
		Vector3 defaultAngle = ZoomedInAngle;
		float totalWeight = 0f;
		Vector3 weightedPosSum = Vector3.zero;
		Vector3 weightedAngleSum = Vector3.zero;
		
		foreach (CameraView view in CameraView.AllCameraViews) {
			if (!view.IsZoomed || view.CameraPosition == null) continue;
			
			float curWeight = view.GetPositionWeight(_trackedPos);
			if (curWeight != 0f) {
				totalWeight += curWeight;
				weightedPosSum += view.CameraPosition.position * curWeight;
				weightedAngleSum += view.CameraPosition.eulerAngles * curWeight;
			}
		}
		if (totalWeight < 1f) {
			float defaultWeight = 1f - totalWeight;
			totalWeight = 1f;
			weightedPosSum += defaultPos * defaultWeight;
			weightedAngleSum += defaultAngle * defaultWeight;
		}
		
		pos = weightedPosSum / totalWeight;
		angle = weightedAngleSum / totalWeight;
	}
	
	[RPC]
	private void SetZoomRPC(bool zoomedIn) {
		// A zoom-in is refused while a view disables zoom, but a zoom-out is always accepted.
		if (!IsZoomDisabled || !zoomedIn) {
			IsZoomed = zoomedIn;
		}
	}
	
	/// <summary>
	/// Holds the cut-scene colour at full alpha until both the Sand and Snow characters exist,
	/// checking once per frame. It then waits WaitBeforeFadeIn seconds and fades out.
	/// </summary>
	private System.Collections.IEnumerator FadeInCoroutine() {
		SetCutScene();
		while (CharacterLogic.GetCharacter(WhichCharacter.Sand) == null
			|| CharacterLogic.GetCharacter(WhichCharacter.Snow) == null) {
			yield return 0;
		}
		yield return new WaitForSeconds(WaitBeforeFadeIn);
		
		StartCutSceneAlphaOut();
	}
	
	/// <summary>
	/// Returns the first enabled camera tracking the given character, or null when there is none.
	/// </summary>
	public static CameraLogic GetCamera(WhichCharacter whichCharacter) {
		foreach (CameraLogic camera in _allCameras) {
			if (camera.WhichCharacterToTrack == whichCharacter) {
				return camera;
			}
		}
		return null;
	}
	/// <summary>
	/// Returns the first enabled camera tracking any other character, or null when there is none.
	/// </summary>
	public static CameraLogic GetOtherCamera(WhichCharacter whichCharacter) {
		foreach (CameraLogic camera in _allCameras) {
			if (camera.WhichCharacterToTrack != whichCharacter) {
				return camera;
			}
		}
		return null;
	}
	
	public Rect GetLocalMirrorScreenPoint() {
		ScreenRectAction action = GetComponent<ScreenRectAction>();
		return action.GetLocalMirrorScreenPoint();
	}
}
