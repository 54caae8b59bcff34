/*
 * Drives one of the two player characters in a networked two-player game. Owner input flags set by
 * MoveLeft, MoveRight, Jump and the pull methods become velocity, gravity, platform carry and a
 * CharacterController move in each FixedUpdate, and the same branches drive animation, audio and
 * camera zoom. A static registry of enabled instances lets callers find a character by
 * WhichCharacter or find its partner. The owner broadcasts changes through RPCs to all peers and
 * streams input flags plus target position and velocity. Other peers ease their copy toward those
 * targets and snap it when the error grows too large.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(NetworkView))]
[RequireComponent(typeof(CharacterController))]
[AddComponentMenu("Character/Character")]
public class CharacterLogic : BaseScript
{
    #region variables
	/// <summary>
	/// OnEnable fills this registry and OnDisable empties it. GetCharacter and GetOtherCharacter
	/// scan it in insertion order and return the first match.
	/// </summary>
	private static readonly List<CharacterLogic> _allCharacters = new List<CharacterLogic>();
	
	public WhichCharacter WhichCharacterIsThis;
	public float MoveAcceleration = 1;
	public float AirMoveAcceleration = 1;
	public float MoveDrag;
	public float BrakeDrag;
	public float AirMoveDrag;
	public float AirBrakeDrag;
	public float FallDrag = 1;
	public float JumpVelocity = 10;
	/// <summary>
	/// Seconds after a jump during which gravity is withheld while _jumping stays set.
	/// </summary>
	public float JumpGravityKickIn = 0.5f;
	/// <summary>
	/// Seconds after the last grounded step in which Jump can still start a jump. For example, 0.25
	/// lets a jump begin a quarter second after walking off a ledge.
	/// </summary>
	public float JumpAfterGroundedTime = 0.25f;
	public float PushVelocity = 1;
	/// <summary>
	/// Per-axis distance limits between the character and a handle. PullReach is the distance to
	/// grab it, PullBreakReach the distance beyond which a held handle is released, and
	/// ClickPullReach the distance within which the character only walks toward it.
	/// </summary>
	public Vector2 PullReach = new Vector2(1, 1);
    public Vector2 PullBreakReach = new Vector2(1, 1);
	public Vector2 ClickPullReach = new Vector2(1, 1);
	public LayerMask PushLayers = -1;
	public Vector3 CurrentVelocity;
	public Puppeteer Puppeteer;
	public Emotioneer Emotioneer;
	public CharacterAnimator CharacterAnimator;
	public CharacterAudio CharacterAudio;
	/// <summary>
	/// On non-owners, each fixed step moves velocity this fraction toward the streamed target and
	/// applies this fraction of the position error as extra move. The snap distances force an
	/// immediate jump to the target on receipt.
	/// </summary>
	public float PositionInterpolateFactor = 0.1f;
	public float VelocityInterpolateFactor = 0.1f;
	public float PositionSnapDistance = 0.5f;
	public float VelocitySnapDistance = 10;

	private CharacterController _cc;

	/// <summary>
	/// The Move methods set the input flags on the owner. TryToPull sets the pull flags for one
	/// step, and the end of the owner's FixedUpdate clears them. Both sets are streamed to peers.
	/// </summary>
	private bool _movingLeftByInput;
	private bool _movingLeftByPull;
	private bool _movingRightByInput;
	private bool _movingRightByPull;
	private bool _jumping;
	private float _jumpedAt;
	private PullHandle _handleToPull;
	private Vector3 _pullHandleOffset;
    
	/// <summary>
	/// Reveal timeline read by Update. Both start at float.MinValue, which keeps the alpha at 0
	/// until RevealInvisibility is called.
	/// </summary>
	private float _timeRevealed = float.MinValue;
	private float _timeUnrevealed = float.MinValue;

	/// <summary>
	/// On the owner these mirror the actual state. On other peers they hold the state received from
	/// the owner, which the local simulation eases toward.
	/// </summary>
	private Vector3 _targetPos;
	private Vector3 _targetVelocity;

	/// <summary>
	/// The character position in world space and in platform-local space at the end of the last
	/// step, used to measure how far the platform has moved since then.
	/// </summary>
	private Vector3 _activeGlobalPlatformPoint;
	private Vector3 _activeLocalPlatformPoint;

	private bool _isGrounded;
	private float _timeLastGrounded;
	/// <summary>
	/// Displacement added to the next move and then left out of the rebuilt velocity. It carries
	/// platform motion on all peers and the interpolation correction on non-owners.
	/// </summary>
	private Vector3 _extraMove;

	private float _revealFadeIn;
	private float _revealFadeOut;

	private bool _disconnected;
	private bool _easyJumpMode;
	#endregion

	#region properties
	public static bool EnableEasyJumpMode
	{
		// Defaults to on when no preference is stored. The setter writes only when the value
		// actually changes.
		get { return PlayerPrefs.GetInt("EasyJumpMode", 1) != 0; }
		set
		{
			if (value != EnableEasyJumpMode)
			{
				PlayerPrefs.SetInt("EasyJumpMode", value ? 1 : 0);
			}
		}
	}

	public CameraLogic CorrespondingCamera
	{
		get
		{
			return CameraLogic.GetCamera(WhichCharacterIsThis);
		}
	}

	public CameraLogic OtherCamera
	{
		get
		{
			return CameraLogic.GetOtherCamera(WhichCharacterIsThis);
		}
	}

	public bool IsMovingLeft
	{
		get
		{
			return _movingLeftByInput || _movingLeftByPull;
		}
	}

	public bool IsMovingRight
	{
		get
		{
			return _movingRightByInput || _movingRightByPull;
		}
	}

	public bool IsJumping
	{
		get
		{
			return _jumping;
		}
	}

	public bool IsPullingHandle
	{
		get
		{
			return _handleToPull != null;
		}
	}

	public Pullable ObjectBeingPulled
	{
		get
		{
			return _handleToPull != null ? _handleToPull.ObjectToMove : null;
		}
	}

	/// <summary>
	/// Taken from a FootstepSound on a collider hit below the character's position.
	/// </summary>
	public RandomSoundEffect CurFootstepSound { get; private set; }

	/// <summary>
	/// Cleared before each move and set again by OnControllerColliderHit during the move when the
	/// character lands on a near-horizontal surface.
	/// </summary>
	public Transform ActivePlatform { get; private set; }

	public bool IsDead { get; private set; }

	public float InvisibilityAlphaScale { get; private set; }

	/// <summary>
	/// Returns false, so CharacterRender and Emotioneer pick their non-monster materials.
	/// </summary>
	public bool IsMonster
	{
		get { return false; }
	}

	public static CharacterLogic SnowCharacter
	{
		get { return GetCharacter(WhichCharacter.Snow); }
	}

	public static CharacterLogic SandCharacter
	{
		get { return GetCharacter(WhichCharacter.Sand); }
	}

	public static CharacterLogic LocalCharacter
	{
		get
		{
			if (GameLogic.Current != null)
			{
				return GetCharacter(GameLogic.Current.GetLocalCharacter());
			}
			return null;
		}
	}

	public static CharacterLogic RemoteCharacter
	{
		get
		{
			if (GameLogic.Current != null)
			{
				return GetCharacter(GameLogic.Current.GetRemoteCharacter());
			}
			return null;
		}
	}
    #endregion

	#region unity event functions
	/// <summary>
	/// Only enabled characters are registered, so a disabled character is not found by the static
	/// lookups.
	/// </summary>
	public void OnEnable()
	{
		_allCharacters.Add(this);
	}

	public void OnDisable()
	{
		_allCharacters.Remove(this);
	}

	public void Start()
	{
		_cc = GetComponent<CharacterController>();

		// Seeds the targets from the initial state. Left at zero, a non-owner would ease toward
		// the world origin until the first stream update arrived.
		_targetPos = transform.position;
		_targetVelocity = CurrentVelocity;
		if (WhichCharacterIsThis == WhichCharacter.Sand)
		{
			LoadingIcon.LoadedSandPlayer = true;
		}
		else
		{
			LoadingIcon.LoadedSnowPlayer = true;
		}
    }

    /// <summary>
    /// InvisibilityAlphaScale is 0 before a reveal, ramps to 1 over the fade-in, holds at 1 until
    /// an unreveal and ramps back to 0 over the fade-out. For example, RevealInvisibility(2) at
    /// t=10 gives 0.5 at t=11, and UnrevealInvisibility(1) at t=20 gives 0.5 at t=20.5. A zero fade
    /// never divides because its ramp range is empty.
    /// </summary>
    public void Update()
    {
		if (IsDead)
		{
			InvisibilityAlphaScale = 1;
		}
		else
		{
			if (Time.time < _timeRevealed)
			{
				InvisibilityAlphaScale = 0;
			}
			else if (Time.time < _timeRevealed + _revealFadeIn)
			{
				InvisibilityAlphaScale = (Time.time - _timeRevealed) / _revealFadeIn;
			}
			else if (Time.time < _timeUnrevealed)
			{
				InvisibilityAlphaScale = 1;
			}
			else if (Time.time < _timeUnrevealed + _revealFadeOut)
			{
				InvisibilityAlphaScale = 1 - (Time.time - _timeUnrevealed) / _revealFadeOut;
			}
			else
			{
				InvisibilityAlphaScale = 0;
			}
		}
	}

	public void FixedUpdate()
	{
		// && binds first, so the step is skipped when dead, or when no partner is registered and
		// no disconnect was seen. A lone character can still move after its partner leaves.
		if (IsDead || GetOtherCharacter(WhichCharacterIsThis) == null && !_disconnected)
		{
			return;
		}
		
		var acceleration = _isGrounded ? MoveAcceleration : AirMoveAcceleration;
		var drag = _isGrounded ? MoveDrag : AirMoveDrag;
		// Drag applies before acceleration on each step. With drag 0.9 and acceleration 1, speed
		// settles where v = 0.9v + 1, at 10. The target velocity gets the same change so a
		// non-owner's error stays the same.
		if (IsMovingLeft)
		{
			CurrentVelocity.x *= drag;
			_targetVelocity.x *= drag;
			CurrentVelocity.x -= acceleration;
			_targetVelocity.x -= acceleration;

			if (CharacterAnimator != null)
			{
				if (_isGrounded)
				{
					if (_handleToPull != null)
					{
						var pSpeed = _handleToPull.ObjectToMove != null ? _handleToPull.ObjectToMove.PullSpeedFactor : 1;
						// When grounded and walking away from a held handle, here a handle to the
						// right while moving left, the owner lets go. Walking toward it plays the
						// push animation scaled by the object's pull speed factor.
						if (_handleToPull.transform.position.x > transform.position.x)
						{
							if (networkView.isMine)
							{
								ReleasePullHandle();
							}
						}
						else
						{
							CharacterAnimator.PushingLeft(Mathf.Abs(CurrentVelocity.x) * pSpeed);
						}
					}
					else
					{
						CharacterAnimator.MovingLeft(Mathf.Abs(CurrentVelocity.x));
					}
				}
				else if (_jumping)
				{
					if (CurrentVelocity.y >= 0)
					{
						CharacterAnimator.JumpingLeftUp();
					}
					else
					{
						CharacterAnimator.JumpingLeftDown();
					}
				}
			}
			ZoomOutCamera();
		}
		else if (IsMovingRight)
		{
			CurrentVelocity.x *= drag;
			_targetVelocity.x *= drag;			
			CurrentVelocity.x += acceleration;
			_targetVelocity.x += acceleration;

			if (CharacterAnimator != null)
			{
				if (_isGrounded)
				{
					if (_handleToPull != null)
					{
						var pSpeed = _handleToPull.ObjectToMove != null ? _handleToPull.ObjectToMove.PullSpeedFactor : 1;
						if (_handleToPull.transform.position.x > transform.position.x)
						{
							CharacterAnimator.PushingRight(Mathf.Abs(CurrentVelocity.x) * pSpeed);
						}
						else
						{
							if (networkView.isMine)
							{
								ReleasePullHandle();
							}
						}
					}
					else
					{
						CharacterAnimator.MovingRight(Mathf.Abs(CurrentVelocity.x));
					}
				}
				else if (_jumping)
				{
					if (CurrentVelocity.y >= 0)
					{
						CharacterAnimator.JumpingRightUp();
					}
					else
					{
						CharacterAnimator.JumpingRightDown();
					}
				}
			}
			ZoomOutCamera();
		}
		else
		{
			// With no horizontal input only the brake factor applies, so speed decays
			// geometrically: 0.8 turns 10 into 8, then 6.4.
			var brake = _isGrounded ? BrakeDrag : AirBrakeDrag;
			CurrentVelocity.x *= brake;
			_targetVelocity.x *= brake;

			if (CharacterAnimator != null)
			{
				if (_isGrounded)
				{
					if (_handleToPull != null)
					{
						if (_handleToPull.transform.position.x > transform.position.x)
						{
							CharacterAnimator.PullingLeft(0);
						}
						else
						{
							CharacterAnimator.PullingRight(0);
						}
					}
					else
					{
						CharacterAnimator.Standing();
					}
				}
				else if (_jumping)
				{
					if (CurrentVelocity.y >= 0)
					{
						CharacterAnimator.JumpingStraightUp();
					}
					else
					{
						CharacterAnimator.JumpingStraightDown();
					}
				}
			}

			// With no movement, the owner keeps a handle only while the left mouse button stays
			// down.
			if (!Input.GetMouseButton(0) && networkView.isMine)
			{
				ReleasePullHandle();
			}
		}

		// Gravity is withheld for JumpGravityKickIn seconds after a jump. With 0.5 and a jump at
		// t=2, it resumes after t=2.5. _jumpedAt is set on all peers by RPC so they agree.
		if (!_jumping || Time.time > _jumpedAt + JumpGravityKickIn)
		{
			CurrentVelocity += Physics.gravity * Time.deltaTime;
			_targetVelocity += Physics.gravity * Time.deltaTime;
		}

		// Horizontal platform motion goes through _extraMove so it passes the collision move.
		// Vertical motion shifts the transform directly.
		if (ActivePlatform != null)
		{
			var newGlobalPlatformPoint = ActivePlatform.TransformPoint(_activeLocalPlatformPoint);
			var moveDistance = (newGlobalPlatformPoint - _activeGlobalPlatformPoint);
			_extraMove.x += moveDistance.x;
			transform.position += new Vector3(0, moveDistance.y);
		}
		// Only a surface touched during this step's move carries the character on the next step.
		ActivePlatform = null;

		var velocity = CurrentVelocity * Time.deltaTime + _extraMove;
		velocity.z = 0;
		// if we are pulling an object, it might have smaller pull speed factor - adjust velocity here
		if (_handleToPull != null && _handleToPull.networkView.isMine)
		{
			// Only the peer owning the handle checks the break distance, and it broadcasts the
			// release so every peer drops the handle.
			if (Mathf.Abs(transform.position.x - _handleToPull.transform.position.x) > PullBreakReach.x ||
				Mathf.Abs(transform.position.y - _handleToPull.transform.position.y) > PullBreakReach.y)
			{
				networkView.RPC("ReleasePullHandleRPC", RPCMode.All);
			}
		}
		
		// The character's own velocity is scaled by the object's pull speed factor, and the gap to
		// the stored handle offset is added as a correction. For example, with the character at
		// x=0, offset 1.2 and the handle at x=1.0, the handle gets an extra 0.2. The scaled
		// velocity also moves the character.
		if (_handleToPull != null)
		{
			var pSpeed = _handleToPull.ObjectToMove != null ? _handleToPull.ObjectToMove.PullSpeedFactor : 1;
			velocity.x *= pSpeed;
			
			var targetVelocity = new Vector3(velocity.x, 0, 0);
			
			float targetPosX = transform.position.x + _pullHandleOffset.x;
			float dx = targetPosX - _handleToPull.transform.position.x;
			targetVelocity.x += dx;
			_handleToPull.Pull(targetVelocity);
		}

		var previousPos = transform.position;

		CurrentVelocity.z = 0;
		// CharacterController.Move can call OnControllerColliderHit, which updates the platform,
		// pull, footstep and easy jump state.
		_cc.Move(velocity);

		// The landing sound plays only on the step where grounding switches from false to true.
		if (_cc.isGrounded && !_isGrounded && CharacterAudio != null)
		{
			CharacterAudio.PlayLandSound();
		}
		_isGrounded = _cc.isGrounded;
		if (_isGrounded)
		{
			_timeLastGrounded = Time.time;
		}

		// Velocity is rebuilt from the displacement actually achieved, minus the carried part, so
		// blocked movement cancels the matching velocity. The targets shift by the same amounts to
		// keep their offset from the simulated state.
		var originalMove = transform.position - previousPos;
		_targetPos += originalMove - _extraMove;
		var newVelocity = (originalMove - _extraMove) / Time.deltaTime;
		_targetVelocity += newVelocity - CurrentVelocity;
		CurrentVelocity = newVelocity;

		_extraMove = Vector3.zero;

		if (ActivePlatform != null)
		{
			_activeGlobalPlatformPoint = transform.position;
			_activeLocalPlatformPoint = ActivePlatform.InverseTransformPoint(transform.position);
		}

		// Upward speed is capped at JumpVelocity for both the simulated and the target values.
		if (CurrentVelocity.y >= JumpVelocity)
		{
			CurrentVelocity.y = JumpVelocity;
		}
		if (_targetVelocity.y >= JumpVelocity)
		{
			_targetVelocity.y = JumpVelocity;
		}

		// play/interpolate
		if (networkView.isMine)
		{
			// The owner publishes its real state as the streamed targets and ends click-pull
			// steering after one step.
			_targetPos = transform.position;
			_targetVelocity = CurrentVelocity;

			_movingLeftByPull = false;
			_movingRightByPull = false;
		}
		else
		{
			// we want to interpolate position and velocity to targets
			CurrentVelocity = _targetVelocity * VelocityInterpolateFactor + CurrentVelocity * (1 - VelocityInterpolateFactor);
			// With factor 0.1 and a 2-unit position error, the next step gets 0.2 of extra move.
			_extraMove = (_targetPos - transform.position) * PositionInterpolateFactor;
		}
	}
	#endregion

	#region Unity networking event functions
	/// <summary>
	/// Landing on a surface whose normal points nearly straight up while moving down makes it the
	/// active platform.
	/// </summary>
	public void OnControllerColliderHit(ControllerColliderHit hit)
	{
		if (hit.moveDirection.y < -0.9)
		{
			if (hit.normal.y > 0.9)
			{
				ActivePlatform = hit.collider.transform;
			}
		}
		
		// Touching a Pullable while holding nothing tries to grab it and nudges the object 0.1
		// units further from the character along x.
		if (_handleToPull == null && networkView.isMine)
		{
			var pullable = hit.gameObject.GetComponent<Pullable>();
			if (pullable != null)
			{
				Vector3 delta;
				if (pullable.transform.position.x > transform.position.x)
				{
					delta = new Vector3(0.1f, 0, 0);
				}
				else
				{
					delta = new Vector3(-0.1f, 0, 0);
				}
				TryToPull(pullable, delta);
			}
		}
		
		var footstepSound = hit.gameObject.GetComponent<FootstepSound>();
		if (footstepSound != null)
		{
			if (hit.point.y < transform.position.y)
			{
				CurFootstepSound = footstepSound.Sound;
			}
		}

		var sjm = hit.gameObject.GetComponent<SpecialJumpMode>();
		// Each hit recomputes easy jump mode. A hit without an enabled SpecialJumpMode, or with
		// the preference off, turns it off.
		_easyJumpMode = sjm != null && sjm.EasyJumpEnable && EnableEasyJumpMode;
	}

	/// <summary>
	/// Reading and writing share this fixed field order. On receipt, position or velocity snaps to
	/// its target only when the gap exceeds its snap distance, compared in squared form. Smaller
	/// gaps are eased in FixedUpdate.
	/// </summary>
	public void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		stream.Serialize(ref _movingLeftByInput);
		stream.Serialize(ref _movingLeftByPull);
		stream.Serialize(ref _movingRightByInput);
		stream.Serialize(ref _movingRightByPull);
		stream.Serialize(ref _jumping);
		stream.Serialize(ref _targetPos);
		stream.Serialize(ref _targetVelocity);

		if (stream.isReading)
		{
			if ((transform.position - _targetPos).sqrMagnitude > PositionSnapDistance * PositionSnapDistance)
			{
				transform.position = _targetPos;
			}
			if ((CurrentVelocity - _targetVelocity).sqrMagnitude > VelocitySnapDistance * VelocitySnapDistance)
			{
				CurrentVelocity = _targetVelocity;
			}
		}
	}

	public void OnPlayerDisconnected(NetworkPlayer player)
	{
		_disconnected = true;
	}

	public void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		_disconnected = true;
	}
	#endregion

	#region Game specific functions
	/// <summary>
	/// Owner only. While jumping in easy jump mode a release is ignored, so the direction held at
	/// takeoff keeps steering until _jumping is cleared or easy mode ends.
	/// </summary>
	public void MoveLeft(bool enable)
	{
		if (!networkView.isMine)
		{
			throw new Exception("Cannot control a non-owned character.");
		}
		// if easy jump is enabled, don't set false, only set true if we are easy jump mode to the right
		if (_jumping && _easyJumpMode)
		{
			_movingLeftByInput = _movingLeftByInput || enable;
		}
		else
		{
			_movingLeftByInput = enable;
		}
	}

	public void MoveRight(bool enable)
	{
		if (!networkView.isMine)
		{
			throw new Exception("Cannot control a non-owned character.");
		}
		// if easy jump is enabled, don't set false, only set true if we are easy jump mode to the left
		if (_jumping && _easyJumpMode)
		{
			_movingRightByInput = _movingRightByInput || enable;
		}
		else
		{
			_movingRightByInput = enable;
		}
	}

	/// <summary>
	/// A jump starts only within JumpAfterGroundedTime of grounding and when not already jumping.
	/// Setting _timeLastGrounded to float.MinValue blocks a second jump until the next grounded
	/// step. Jump(false) clears _jumping only while grounded.
	/// </summary>
	public void Jump(bool enable)
	{
		if (!networkView.isMine)
		{
			throw new Exception("Cannot control a non-owned character.");
		}
		if ((Time.time < _timeLastGrounded + JumpAfterGroundedTime) && !_jumping && enable)
		{
			// Sent by RPC so every peer applies the same velocity and target.
			SetVelocity(new Vector3(CurrentVelocity.x, JumpVelocity, CurrentVelocity.z));
			networkView.RPC("SetJumpedAtToCurrentRPC", RPCMode.All);
			_jumping = true;
			_timeLastGrounded = float.MinValue;

			if (CharacterAudio != null)
			{
				CharacterAudio.PlayJumpSound();
			}
		}
		else if (!enable && _cc.isGrounded)
		{
			_jumping = false;
		}
	}

	public float GetPushSpeed()
	{
		if (IsMovingLeft || IsMovingRight)
		{
			return PushVelocity;
		}
		else
		{
			return 0;
		}
	}

	public void SetPosition(Vector3 pos)
	{
		if (!networkView.isMine)
		{
			throw new Exception("Cannot control a non-owned character.");
		}
		// Outside a network session the RPC body runs directly. Otherwise every peer, including
		// this one, applies it.
		if (Network.isClient || Network.isServer)
		{
			networkView.RPC("SetPositionRPC", RPCMode.All, pos);
		}
		else
		{
			SetPositionRPC(pos);
		}
	}

	public void SetVelocity(Vector3 vel)
	{
		if (!networkView.isMine)
		{
			throw new Exception("Cannot control a non-owned character.");
		}
		if (Network.isClient || Network.isServer)
		{
			networkView.RPC("SetVelocityRPC", RPCMode.All, vel);
		}
		else
		{
			SetVelocityRPC(vel);
		}
	}

	/// <summary>
	/// Grabs the handle when within PullReach. If the handle is only within ClickPullReach, steers
	/// toward the object for one step through the pull flags. Does nothing while already pulling or
	/// when no handle is found.
	/// </summary>
	public void TryToPull(Pullable objectToPull, Vector3 objectPosDelta)
	{
		if (objectToPull == null)
		{
			throw new ArgumentNullException("objectToPull");
		}
		if (!networkView.isMine)
		{
			throw new Exception("Cannot control a non-owned character.");
		}
		if (ObjectBeingPulled != null)
		{
			return;
		}
		var ph = objectToPull.GetClosestHandle(transform.position);
		if (ph != null)
		{
			if (Mathf.Abs(transform.position.x - ph.transform.position.x) <= PullReach.x &&
				Mathf.Abs(transform.position.y - ph.transform.position.y) <= PullReach.y)
			{
				AcquirePullHandle(ph, objectPosDelta);
			}
			else if (Mathf.Abs(transform.position.x - ph.transform.position.x) <= ClickPullReach.x &&
				Mathf.Abs(transform.position.y - ph.transform.position.y) <= ClickPullReach.y)
			{
				if (objectToPull.transform.position.x > transform.position.x)
				{
					_movingRightByPull = true;
				}
				else
				{
					_movingLeftByPull = true;
				}
			}
		}
	}

	/// <summary>
	/// Runs the same reach test as TryToPull's grab branch, without side effects. Returns false
	/// while already pulling.
	/// </summary>
	public bool CanPull(Pullable objectToPull)
	{
		if (objectToPull == null)
		{
			throw new ArgumentNullException("objectToPull");
		}
		if (ObjectBeingPulled != null)
		{
			return false;
		}
		var ph = objectToPull.GetClosestHandle(transform.position);
		if (ph != null)
		{
			if (Mathf.Abs(transform.position.x - ph.transform.position.x) <= PullReach.x &&
				Mathf.Abs(transform.position.y - ph.transform.position.y) <= PullReach.y)
			{
				return true;
			}
		}
		return false;
	}

	public bool CanClickPull(Pullable objectToPull)
	{
		if (objectToPull == null)
		{
			throw new ArgumentNullException("objectToPull");
		}
		if (ObjectBeingPulled != null)
		{
			return false;
		}
		var ph = objectToPull.GetClosestHandle(transform.position);
		if (ph != null)
		{
			if (Mathf.Abs(transform.position.x - ph.transform.position.x) <= ClickPullReach.x &&
				Mathf.Abs(transform.position.y - ph.transform.position.y) <= ClickPullReach.y)
			{
				return true;
			}
		}
		return false;
	}

	public void AcquirePullHandle(PullHandle ph, Vector3 objectPosDelta)
	{
		if (ph == null)
		{
			throw new ArgumentNullException("ph");
		}
		if (!networkView.isMine)
		{
			throw new Exception("Cannot control a non-owned character.");
		}
		// The offset is measured here on the owner and sent with the handle's view ID so every
		// peer holds the same offset.
		var pullHandleOffset = ph.transform.position - transform.position;
		networkView.RPC("AcquirePullHandleRPC", RPCMode.All, ph.networkView.viewID, pullHandleOffset, objectPosDelta);
	}

	public void ReleasePullHandle()
	{
		if (!networkView.isMine)
		{
			throw new Exception("Cannot control a non-owned character.");
		}
		if (_handleToPull != null)
		{
			networkView.RPC("ReleasePullHandleRPC", RPCMode.All);
		}
	}

	/// <summary>
	/// Calls after the first do nothing. Dead characters skip FixedUpdate and keep alpha 1.
	/// </summary>
	public void KillCharacter()
	{
		if (!IsDead)
		{
			if (CharacterAnimator != null)
			{
				CharacterAnimator.KillCharacter();
			}
			IsDead = true;
		}
	}

	/// <summary>
	/// Fades in from now and holds at full until an unreveal, clearing any pending fade-out.
	/// </summary>
	public void RevealInvisibility(float fadeInDuration)
	{
		_timeRevealed = Time.time;
		_revealFadeIn = fadeInDuration;
		_timeUnrevealed = float.MaxValue;
		_revealFadeOut = 0;
	}

	public void UnrevealInvisibility(float fadeOutDuration)
	{
		_timeUnrevealed = Time.time;
		_revealFadeOut = fadeOutDuration;
		// Moving _timeRevealed back to float.MinValue makes Update skip the fade-in ranges.
		_timeRevealed = float.MinValue;
		_revealFadeIn = 0;
	}
	#endregion

	#region RPCs
	/// <summary>
	/// Called on every step with horizontal movement.
	/// </summary>
	private void ZoomOutCamera()
	{
		var myCamera = CorrespondingCamera;
		if (myCamera != null)
		{
			myCamera.SetZoom(false);
		}
	}

	[RPC]
	private void SetPositionRPC(Vector3 pos)
	{
		transform.position = pos;
		_targetPos = pos;
	}

	[RPC]
	private void SetVelocityRPC(Vector3 vel)
	{
		CurrentVelocity = vel;
		_targetVelocity = vel;
	}

	[RPC]
	private void SetJumpedAtToCurrentRPC()
	{
		_jumpedAt = Time.time;
	}

	[RPC]
	private void AcquirePullHandleRPC(NetworkViewID pullableHandleID, Vector3 pullHandleOffset, Vector3 objectPosDelta)
	{
		// Runs on every peer. objectPosDelta is added to both the stored offset and the object so
		// the offset still matches after the nudge.
		_handleToPull = NetworkView.Find(pullableHandleID).GetComponent<PullHandle>();
		_handleToPull.OnAcquired();
		_pullHandleOffset = pullHandleOffset;
		_pullHandleOffset += objectPosDelta;
		if (ObjectBeingPulled != null)
		{
			ObjectBeingPulled.transform.position += objectPosDelta;
		}
	}

	[RPC]
	private void ReleasePullHandleRPC()
	{
		// Does nothing when nothing is held.
		if (_handleToPull != null)
		{
			_handleToPull.OnReleased();
			_handleToPull = null;
		}
	}
	#endregion

	#region public static functions
	public static CharacterLogic GetCharacter(WhichCharacter whichCharacter)
	{
		foreach (CharacterLogic character in _allCharacters)
		{
			if (character.WhichCharacterIsThis == whichCharacter)
			{
				return character;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first registered character of a different kind, or null.
	/// </summary>
	public static CharacterLogic GetOtherCharacter(WhichCharacter whichCharacter)
	{
		foreach (CharacterLogic character in _allCharacters)
		{
			if (character.WhichCharacterIsThis != whichCharacter)
			{
				return character;
			}
		}
		return null;
	}
	#endregion
}
