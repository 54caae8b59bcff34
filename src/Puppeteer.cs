/*
 * Turns the local player's mouse input into targets for the character's arm, elbow and head aim
 * controls, and into a head tilt angle. Each OrderedLateUpdate takes a world point, either the
 * mouse projected onto the character's depth or a location queued by ForcePoint or ForceLook. On
 * the press frame it picks the grabbed part by raycasting the head collider and by which side of
 * the character the point lies on. It then drives arms through SetArmTo and the head through
 * HeadControl and HeadTilt. The force flags last one update, and the control flags are synced over
 * the network.
 */
using UnityEngine;

[AddComponentMenu("Character/Puppeteer")]
public partial class Puppeteer : BaseScript
{
	public CharacterLogic Character;
	
    public AimControlMover LeftArmControl;
		public AimControlMover LeftElbowControl;
		public Transform LeftArmJoint;
		public Transform LeftElbowJoint;
		public Transform LeftArmEnd;
	
	/// <summary>
	/// Added to the pointer before it is mirrored onto the right arm while the left arm is grabbed;
	/// its x is overwritten by the mirror, so only y and z take effect.
	/// </summary>
	public Vector3 LeftArmOffset;
	
    public AimControlMover RightArmControl;
		public AimControlMover RightElbowControl;
		public Transform RightArmJoint;
		public Transform RightElbowJoint;
		public Transform RightArmEnd;
	
	/// <summary>
	/// Same as LeftArmOffset, for the pointer mirrored onto the left arm while the right arm is
	/// grabbed.
	/// </summary>
	public Vector3 RightArmOffset;
	
    public AimControlMover HeadControl;
		public Collider HeadCollider;
		public Transform HeadEnd;
		public Transform HeadForward;
	
	/// <summary>
	/// Added after the head's look offset has been scaled by HeadScaleFactor.
	/// </summary>
	public Vector3 HeadOffset;
	
	public HeadTilt HeadTilt;
	
	public Collider MouseGestureCollider;
	public Collider TriggerCollider;
	
	/// <summary>
	/// Per-axis scale on the offset from HeadEnd to the pointer; for example (1, 0.5, 1) turns an
	/// offset of (2, 4, 0) into (2, 2, 0).
	/// </summary>
	public Vector3 HeadScaleFactor = new Vector3(1, 1, 1);
	/// <summary>
	/// While an arm is grabbed without mirroring, the head also follows the pointer only when it is
	/// at least this far from HeadEnd.
	/// </summary>
	public float HeadLookDist = 2;
	/// <summary>
	/// Tilt degrees per world unit of horizontal pointer offset from the head, clamped to plus or
	/// minus HeadTiltRange around 180.
	/// </summary>
	public float HeadTiltScaleFactor = 1;
	public float HeadTiltRange = 60;
	
	public Texture MirrorTexture;
	public Vector2 MirrorTextureOffsetLeft;
	public Vector2 MirrorTextureOffsetRight;
	
	public Texture HeadTiltTexture;
	public Vector2 HeadTiltTextureOffset;
	
	/// <summary>
	/// Both key sets share a default, so shift mirrors when an arm is grabbed and tilts when only
	/// the head is grabbed.
	/// </summary>
	public KeyCode[] MirrorKeys = new KeyCode[] { KeyCode.LeftShift, KeyCode.RightShift };
	public KeyCode[] HeadTiltKeys = new KeyCode[] { KeyCode.LeftShift, KeyCode.RightShift };
	
	public Vector2 MirrorTextureSize = new Vector2(32, 32);
	public Vector2 HeadTiltTextureSize = new Vector2(32, 32);

	/// <summary>
	/// Previous update's button state; limb selection happens only on the press update and then
	/// stays latched while the button is held.
	/// </summary>
	private bool _mouseWasDown;

	private bool _isControllingHead;
	
	private bool _isControllingLeftArm;
	private bool _isControllingRightArm;

	/// <summary>
	/// Set by ForcePoint or ForceLook and cleared at the end of every OrderedLateUpdate, so a
	/// caller must set them again for each update they should apply to.
	/// </summary>
	private bool _forcePoint;
	private bool _forceLook;
	private Vector3 _forceLoc;
	
	public Renderer HeadBlink;
	public float HeadBlinkInterval = 1;
	/// <summary>
	/// Time the pointer last hovered the head; the blink phase is measured from it.
	/// </summary>
	private float _headBlinkOffset;

	public bool IsControlling
	{
		get
		{
			return IsControllingHead || IsControllingLeftArm || IsControllingRightArm;
		}
	}
	
	public bool IsControllingHead
	{
		get
		{
			return _isControllingHead;
		}
	}
	
	public bool IsControllingLeftArm
	{
		get
		{
			return _isControllingLeftArm;
		}
	}
	
	public bool IsControllingRightArm
	{
		get
		{
			return _isControllingRightArm;
		}
	}
	
	public bool IsControllingArms
	{
		get
		{
			return IsControllingLeftArm || IsControllingRightArm;
		}
	}
	
	public bool IsMirroringArms
	{
		get
		{
			return IsControllingArms && (IsKeyDown(MirrorKeys) || Input.GetMouseButton(1));
		}
	}
	
	public bool IsTiltingHead
	{
		get
		{
			return IsControllingHead && (IsKeyDown(HeadTiltKeys) || Input.GetMouseButton(1));
		}
	}

	/// <summary>
	/// Both colliders are kept inactive and switched on in this class only around their own Raycast
	/// calls.
	/// </summary>
	public void Awake()
	{
		if (HeadCollider)
		{
			HeadCollider.gameObject.active = false;
		}
		if (MouseGestureCollider)
		{
			MouseGestureCollider.gameObject.active = false;
		}
	}
	
	public void OrderedLateUpdate()
	{
		// Only the local player's character is driven; a missing Character also stops the update.
		if (Character == null || Character.WhichCharacterIsThis != GameLogic.Current.GetLocalCharacter())
			return;
		
		// The on-screen GUI already consumed this update's input.
		if (CharacterGUI.Current != null && CharacterGUI.Current.RespondedToInput)
			return;

		CameraLogic cl = CameraLogic.LocalCamera;
		Camera cam;
		
		if (cl != null)
		{
			cam = cl.camera;
		}
		else
		{
			cam = Camera.main;
		}
	
		Vector3 point;
		
		if (_forcePoint || _forceLook)
		{
			point = _forceLoc;
		}
		else
		{
			Vector3 mousePos = Input.mousePosition;
			// The depth is the camera-to-character z distance, so the point lands on the
			// character's plane; camera at z -10 and character at 0 gives depth 10.
			mousePos.z = Mathf.Abs(cam.transform.position.z - this.transform.position.z);
			point = cam.ScreenToWorldPoint(mousePos);
		}
		
		bool isMouseDown = Input.GetMouseButton(0) || Input.GetMouseButton(1);

		bool isPoint = false;
		
		// While pulling a handle the grab is refused and the else branch clears every control
		// flag.
		if ((isMouseDown || _forcePoint || _forceLook) && !Character.IsPullingHandle)
		{
			// The head test uses the real mouse ray even when a point is forced; otherwise a point
			// left of the character picks the left arm and any other point picks the right arm.
			// ForceLook always selects the head alone.
			if (!_mouseWasDown || _forcePoint || _forceLook)
			{
				_isControllingHead = false;
				_isControllingLeftArm = false;
				_isControllingRightArm = false;
			
				Vector3 diffFromChar = point - this.transform.position;
			
				Ray ray = cam.ScreenPointToRay(Input.mousePosition);
			
				if (HeadCollider != null)
				{
					HeadCollider.gameObject.active = true;
				}
			
				RaycastHit hi;
				if (_forceLook || (HeadCollider != null && HeadCollider.Raycast(ray, out hi, 10000f)))
				{
					_isControllingHead = true;
				}
				else if (diffFromChar.x < 0 && !_forceLook)
				{
					_isControllingLeftArm = true;
				}
				else if (!_forceLook)
				{
					_isControllingRightArm = true;
				}
			
				if (HeadCollider != null)
				{
					HeadCollider.gameObject.active = false;
				}
			}
		}
		else
		{
			// Not pressing: only hover feedback runs, showing the head cursor and a steady
			// highlight while the pointer is over the head.
			_isControllingHead = false;
			_isControllingLeftArm = false;
			_isControllingRightArm = false;
			
			Ray ray = cam.ScreenPointToRay(Input.mousePosition);
			
			if (HeadCollider != null)
			{
				HeadCollider.gameObject.active = true;
			}
			
			RaycastHit hi;
			if (Cursor.Current != null && (HeadCollider != null && HeadCollider.Raycast(ray, out hi, 10000f)))
			{
				if (IsKeyDown(HeadTiltKeys))
				{
					Cursor.Current.CursorToShow = Cursor.CursorType.HeadTilt;
				}
				else
				{
					Cursor.Current.CursorToShow = Cursor.CursorType.Head;
				}
				
				isPoint = true;
				
				_headBlinkOffset = Time.time;
			}
			
			if (HeadCollider != null)
			{
				HeadCollider.gameObject.active = false;
			}
		}

		if (IsControllingLeftArm)
		{
			float newZOffset = 0;
			
			// Mirroring reflects x about the character's x; with the character at x 2 and the
			// pointer at x 3, the right arm gets x 1.
			if (IsKeyDown(MirrorKeys) || Input.GetMouseButton(1))
			{
				Vector3 mirroredPoint = point + LeftArmOffset;
				mirroredPoint.x = -(point.x - this.transform.position.x) + this.transform.position.x;
				
				SetRightArmTo(mirroredPoint);
				
				_isControllingHead = false;
				
				// When the left hand crosses past the character's centre, its depth is lowered by
				// 0.25 through SetArmTo's additionalZ.
				if (point.x > this.transform.position.x)
				{
					newZOffset -= 0.25f;
				}
			}
			else
			{
				// Without mirroring the head may follow too, unless the camera disables head
				// pointing or the pointer is within HeadLookDist.
				if (HeadControl != null && HeadEnd != null)
				{
					CameraLogic cam2 = CameraLogic.LocalCamera;
					if (cam2 == null || !cam2.IsHeadPointDisabled)
					{
						Vector3 diff = point - HeadEnd.position;
						if (diff.sqrMagnitude >= HeadLookDist * HeadLookDist)
						{
							_isControllingHead = true;
						}
						else
						{
							_isControllingHead = false;
						}
					}
					else
					{
						_isControllingHead = false;
					}
				}
				else
				{
					_isControllingHead = false;
				}
			}


			SetLeftArmTo(point, newZOffset);
		}
		else
		if (!IsKeyDown(MirrorKeys) && !Input.GetMouseButton(1))
		{
			if (LeftArmControl != null && LeftElbowJoint != null)
			{
				LeftArmControl.LocalTarget = LeftArmControl.WorldPointToLocal(LeftElbowJoint.position);
				LeftArmControl.FollowingTransform = true;
			}
			
			if (LeftElbowControl != null && LeftArmEnd != null)
			{
				LeftElbowControl.LocalTarget = LeftElbowControl.WorldPointToLocal(LeftArmEnd.position);
				LeftElbowControl.FollowingTransform = true;
			}
		}

		if (IsControllingRightArm)
		{
			float newZOffset = 0;
			
			if (IsKeyDown(MirrorKeys) || Input.GetMouseButton(1))
			{
				Vector3 mirroredPoint = point + RightArmOffset;
				mirroredPoint.x = -(point.x - this.transform.position.x) + this.transform.position.x;
				
				SetLeftArmTo(mirroredPoint);
				
				_isControllingHead = false;
				
				// Mirror of the left arm case: crossing left of the centre lowers the right hand's
				// depth by 0.25.
				if (point.x < this.transform.position.x)
				{
					newZOffset -= 0.25f;
				}
			}
			else
			{
				if (HeadControl != null && HeadEnd != null)
				{
					CameraLogic cam2 = CameraLogic.LocalCamera;
					if (cam2 == null || !cam2.IsHeadPointDisabled)
					{
						Vector3 diff = point - HeadEnd.position;
						if (diff.sqrMagnitude >= HeadLookDist * HeadLookDist)
						{
							_isControllingHead = true;
						}
						else
						{
							_isControllingHead = false;
						}
					}
					else
					{
						_isControllingHead = false;
					}
				}
				else
				{
					_isControllingHead = false;
				}
			}


			SetRightArmTo(point, newZOffset);
		}
		else
		if (!IsKeyDown(MirrorKeys) && !Input.GetMouseButton(1))
		{
			if (RightArmControl != null && RightElbowJoint != null)
			{
				RightArmControl.LocalTarget = RightArmControl.WorldPointToLocal(RightElbowJoint.position);
				RightArmControl.FollowingTransform = true;
			}
			
			if (RightElbowControl != null && RightArmEnd != null)
			{
				RightElbowControl.LocalTarget = RightElbowControl.WorldPointToLocal(RightArmEnd.position);
				RightElbowControl.FollowingTransform = true;
			}
		}
		
		if (IsControllingHead)
		{
			// Look mode applies when no tilt input is held, or whenever an arm is also grabbed,
			// since && binds tighter than ||.
			if (!IsKeyDown(HeadTiltKeys) && !Input.GetMouseButton(1) || IsControllingArms)
			{
				if (HeadControl != null && HeadEnd != null)
				{
					Vector3 diff = point - HeadEnd.position;
					
					Vector3 diffScaled = diff;
					diffScaled.Scale(HeadScaleFactor);
					
					Vector3 positionScaled = diffScaled + HeadEnd.position;
					
					Vector3 position = positionScaled + HeadOffset;
					HeadControl.LocalTarget = HeadControl.WorldPointToLocal(position);
					HeadControl.FollowingTransform = false;
					HeadControl.FollowingTransformDelta = 0;
				}
				
				if (Cursor.Current != null)
				{
					if (!IsControllingArms)
					{
						Cursor.Current.CursorToShow = Cursor.CursorType.Head;
					}
				}
				
				if (HeadTilt != null)
				{
					HeadTilt.LocalTargetZ = 180;
					HeadTilt.FollowingSelf = true;
				}
			}
			else
			{
				if (HeadTilt != null)
				{
					// Pointer 10 units left of the head with scale 1 gives diff -10 and newDiff
					// 10, so LocalTargetZ is 190; 100 units would clamp to 60 and give 240.
					float diff = point.x - HeadTilt.transform.position.x;
					float newDiff = diff * -HeadTiltScaleFactor;
					
					newDiff = Mathf.Min(Mathf.Max(newDiff, -HeadTiltRange), HeadTiltRange);
					
					HeadTilt.LocalTargetZ = newDiff + 180;
					HeadTilt.FollowingSelf = false;
					// Zeroing the blend weight makes HeadTilt apply the new angle fully on its
					// next update.
					HeadTilt.FollowingSelfDelta = 0;
				}
				
				if (Cursor.Current != null)
				{
					Cursor.Current.CursorToShow = Cursor.CursorType.HeadTilt;
				}
				
				if (HeadControl != null && HeadForward != null)
				{
					HeadControl.LocalTarget = HeadControl.WorldPointToLocal(HeadForward.position);
					HeadControl.FollowingTransform = true;
				}
			}
		}
		else
		{
			if (HeadControl != null && HeadForward != null)
			{
				HeadControl.LocalTarget = HeadControl.WorldPointToLocal(HeadForward.position);
				HeadControl.FollowingTransform = true;
			}
			
			if (HeadTilt != null)
			{
				HeadTilt.LocalTargetZ = 180;
				HeadTilt.FollowingSelf = true;
			}
		}
		
		// Any active control fades the cursor.
		if (IsControlling && Cursor.Current != null)
		{
			Cursor.Current.IsFaded = true;
		}

		if (HeadBlink != null)
		{
			float newVal;
			
			if (isPoint)
			{
				newVal = 1;
			}
			else if (cl != null && cl.IsHeadBlinkEnabled && !IsControllingHead)
			{
				// A square wave phased from the last hover: with interval 1, 1.3 seconds after the
				// hover gives remainder 0.3, below 0.5, so the highlight is on.
				newVal = ((Time.time - _headBlinkOffset) % HeadBlinkInterval < HeadBlinkInterval / 2) ? 1 : 0;
			}
			else
			{
				newVal = 0;
			}

			HeadBlink.material.SetFloat("_HighlightFactor", newVal);
		}
		
		// Stored for the press-edge test on the next update; the force flags are one-shot.
		_mouseWasDown = isMouseDown;
		
		_forcePoint = false;
		_forceLook = false;
    }
	
	public void OnGUI()
	{
		// Gesture icons are drawn only without a camera controller or when it controls as if
		// zoomed.
		if (CameraLogic.LocalCamera == null || CameraLogic.LocalCamera.ControlAsIfZoomed)
		{
			// The mirror icon sits on the free hand to show it can be mirrored.
			if (IsControllingLeftArm && !IsMirroringArms && RightArmEnd != null)
			{
				DrawMirrorIcon(RightArmEnd.position, MirrorTextureOffsetRight);
			}
			
			if (IsControllingRightArm && !IsMirroringArms && LeftArmEnd != null)
			{
				DrawMirrorIcon(LeftArmEnd.position, MirrorTextureOffsetLeft);
			}
			
			if (HeadTilt != null)
			{
				if (IsControllingHead && !IsControllingArms && !IsTiltingHead)
				{
					DrawHeadTiltIcon(HeadTilt.transform.position);
				}
			}
		}
	}
	
	/// <summary>
	/// Sends or receives the three control flags so other peers see which part is grabbed.
	/// </summary>
	public void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		stream.Serialize(ref _isControllingHead);
		stream.Serialize(ref _isControllingLeftArm);
		stream.Serialize(ref _isControllingRightArm);
	}
	
	/// <summary>
	/// Queues a one-update pointer at loc; the arm is chosen by loc's side of the character, while
	/// the head test still uses the mouse ray.
	/// </summary>
	public void ForcePoint(Vector3 loc)
	{
		_forceLoc = loc;
		
		_forcePoint = true;
		_forceLook = false;
	}
	
	/// <summary>
	/// Queues a one-update look at loc that grabs only the head.
	/// </summary>
	public void ForceLook(Vector3 loc)
	{
		_forceLoc = loc;
		
		_forcePoint = false;
		_forceLook = true;
	}
	
	private void SetLeftArmTo(Vector3 worldPos, float additionalZ = 0)
	{
		SetArmTo(LeftArmControl, LeftElbowControl, LeftArmJoint, LeftElbowJoint, LeftArmEnd, worldPos, additionalZ);
	}
	
	private void SetRightArmTo(Vector3 worldPos, float additionalZ = 0)
	{
		SetArmTo(RightArmControl, RightElbowControl, RightArmJoint, RightElbowJoint, RightArmEnd, worldPos, additionalZ);
	}
	
	private void DrawMirrorIcon(Vector3 worldPos, Vector2 offset)
	{
		CameraLogic cam = CameraLogic.LocalCamera;
		if (cam != null && cam.IsGestureIconsDisabled)
		{
			return;
		}
		
		Camera cam2;
		
		if (CameraLogic.LocalCamera != null)
		{
			cam2 = CameraLogic.LocalCamera.camera;
		}
		else
		{
			cam2 = Camera.main;
		}
		
		Vector3 screenPos = ScreenToGuiPos(cam2.WorldToScreenPoint(worldPos));
		
		// The icon is centred on the screen position, then shifted by the given offset.
		Rect rect = new Rect(screenPos.x - MirrorTextureSize.x / 2 + offset.x, screenPos.y - MirrorTextureSize.y / 2 + offset.y, MirrorTextureSize.x, MirrorTextureSize.y);
		
		GUI.DrawTexture(rect, MirrorTexture);
	}
	
	private void DrawHeadTiltIcon(Vector3 worldPos)
	{
		CameraLogic cam = CameraLogic.LocalCamera;
		if (cam != null && cam.IsGestureIconsDisabled)
		{
			return;
		}
		
		Camera cam2;
		
		if (CameraLogic.LocalCamera != null)
		{
			cam2 = CameraLogic.LocalCamera.camera;
		}
		else
		{
			cam2 = Camera.main;
		}
		
		Vector3 screenPos = ScreenToGuiPos(cam2.WorldToScreenPoint(worldPos));

		Rect rect = new Rect(screenPos.x - HeadTiltTextureSize.x / 2 + HeadTiltTextureOffset.x, screenPos.y - HeadTiltTextureSize.y / 2 + HeadTiltTextureOffset.y, HeadTiltTextureSize.x, HeadTiltTextureSize.y);
		
		GUI.DrawTexture(rect, HeadTiltTexture);
	}
	
	/// <summary>
	/// Two-bone aim in the XY plane: the upper arm control is aimed at an elbow point and the elbow
	/// control at worldPos. The elbow candidates are where a circle of upper-arm length around the
	/// shoulder meets a circle of forearm length around the target. The elbow and hand lengths come
	/// from the current joint positions, so those transforms must be assigned whenever elbowControl
	/// is.
	/// </summary>
	private void SetArmTo(AimControlMover armControl, AimControlMover elbowControl, Transform armJoint, Transform elbowJoint, Transform armEnd, Vector3 worldPos, float additionalZ = 0)
	{
		if (armControl != null)
		{
			armControl.FollowingTransform = false;
			armControl.FollowingTransformDelta = 0;
			
			if (elbowControl != null)
			{
				elbowControl.FollowingTransform = false;
				elbowControl.FollowingTransformDelta = 0;
				
				float radius0 = (armJoint.position - elbowJoint.position).magnitude;
				float radius1 = (elbowJoint.position - armEnd.position).magnitude;
				
				Vector2 ret0;
				Vector2 ret1;
				bool areIntersections = GetCircleIntersections(
					armJoint.position.x, armJoint.position.y,
					radius0,
					worldPos.x, worldPos.y,
					radius1,
					out ret0,
					out ret1);
				
				// Out of reach: the elbow goes straight toward the target at upper-arm length.
				if (!areIntersections)
				{
					ret0 = armJoint.position + (worldPos - armJoint.position).normalized * radius0;
					ret1 = ret0;
				}
			
				Vector2 ret;
				
				// The candidate farther from the body is kept, smaller x for a shoulder left of
				// the character and larger x otherwise, so the elbow bends outward.
				if (armJoint.position.x < this.transform.position.x)
				{
					if (ret0.x < ret1.x)
					{
						ret = ret0;
					}
					else
					{
						ret = ret1;
					}
				}
				else
				{
					if (ret0.x > ret1.x)
					{
						ret = ret0;
					}
					else
					{
						ret = ret1;
					}
				}
				
				Vector3 newArmPos = new Vector3(ret.x, ret.y, worldPos.z);
				Vector3 newElbowPos = worldPos;
				
				float newArmZ = ModifyControlZ(newArmPos);

				float newElbowZ = ModifyControlZ(newElbowPos);

				// Both targets take the nearer of the two surface depths plus additionalZ, so
				// elbow and hand share one depth.
				float minDepth = Mathf.Min(newArmZ, newElbowZ) + additionalZ;
				
				newArmPos.z = minDepth;
				newElbowPos.z = minDepth;
				
				// Targets are written only when there is no network view or this peer owns it.
				if (armControl.networkView == null || armControl.networkView.isMine)
				{
					armControl.LocalTarget = armControl.WorldPointToLocal(newArmPos);
				}
				
				if (elbowControl.networkView == null || elbowControl.networkView.isMine)
				{
					elbowControl.LocalTarget = elbowControl.WorldPointToLocal(newElbowPos);
				}
			}
			else
			{
				// With no elbow control, the arm control aims straight at worldPos with its depth
				// adjusted.
				Vector3 newPoint = worldPos;
				newPoint.z = ModifyControlZ(newPoint) + additionalZ;

				if (armControl.networkView == null || armControl.networkView.isMine)
				{
					armControl.LocalTarget = armControl.WorldPointToLocal(newPoint);
				}
			}
		}
	}
	
	/// <summary>
	/// Casts a camera ray through pos's screen position onto the gesture collider and returns the
	/// hit depth; without a collider or a hit, pos.z is returned unchanged.
	/// </summary>
	public float ModifyControlZ(Vector3 pos)
	{
		if (MouseGestureCollider != null)
		{
			Camera cam;
			
			if (CameraLogic.LocalCamera != null)
			{
				cam = CameraLogic.LocalCamera.camera;
			}
			else
			{
				cam = Camera.main;
			}
			
			Vector3 screenPos = cam.WorldToScreenPoint(pos);
			screenPos.z = 0;
			
			Ray ray = cam.ScreenPointToRay(screenPos);
			
			MouseGestureCollider.gameObject.active = true;
			
			RaycastHit hi;
			if (MouseGestureCollider.Raycast(ray, out hi, 10000f))
			{
				pos.z = hi.point.z;
			}
			
			MouseGestureCollider.gameObject.active = false;
		}
		
		return pos.z;
	}
}
