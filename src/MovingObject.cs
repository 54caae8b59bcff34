/*
 * Slides the object between its starting local position and a destination fixed at Awake,
 * following CurrentState: toward the destination while true and back while false. Each physics
 * step moves at a speed chosen so that each trip takes TimeToDestination or TimeToOrigin. It snaps
 * into place when the next step would overshoot, and starts or stops a MovingSound when motion
 * begins or ends. Nothing moves until both characters exist.
 */
using UnityEngine;

[AddComponentMenu("World Objects/Moving Object")]
public class MovingObject : StateChangeAction
{    
    public enum MoveDestinationType
    {
        Offset,
        Point,
        Transform
    }

    public MoveDestinationType DestinationType;
    public Vector3 Offset;
    public Vector3 Point;
    public Transform Transform;
    public float TimeToDestination = 1.0f;
    public float TimeToOrigin = 1.0f;

    private Vector3 _originalLocalPos;
    private Vector3 _destLocalPos;

    private float _speedToDest;
    private float _speedToOriginal;
    private bool _isMoving = false;

    public override void Awake()
    {
        base.Awake();

        _originalLocalPos = transform.localPosition;
        // The destination is fixed here, so later changes to Offset, Point or Transform have no
        // effect. In Transform mode with no Transform set, it stays the zero vector.
        if(MoveDestinationType.Offset == DestinationType)
        {
            _destLocalPos = WorldPointToLocal(transform.position + Offset);
        }
        else if(MoveDestinationType.Point == DestinationType)
        {
            _destLocalPos = WorldPointToLocal(Point);
        }
        else if(MoveDestinationType.Transform == DestinationType && Transform != null)
        {
            _destLocalPos = WorldPointToLocal(Transform.position);
        }

        // Speed is distance over time: 3 units in 1.5 seconds gives 2 units per second.
        _speedToDest = (_destLocalPos - _originalLocalPos).magnitude / TimeToDestination;
        _speedToOriginal = (_originalLocalPos - _destLocalPos).magnitude / TimeToOrigin;

    }

    public void OnDrawGizmos()
    {
        Gizmos.color = new Color(1f, 0f, 0f, 0.5f);

        if(MoveDestinationType.Offset == DestinationType)
        {
            Gizmos.DrawLine(transform.position, transform.position + Offset);
        }
        else if(MoveDestinationType.Point == DestinationType)
        {
            Gizmos.DrawLine(transform.position, Point);
        }
        else if(MoveDestinationType.Transform == DestinationType && Transform != null)
        {
            Gizmos.DrawLine(transform.position, Transform.position);
        }
    }

    public void FixedUpdate()
    {
        if(CharacterLogic.GetCharacter(WhichCharacter.Sand) == null || CharacterLogic.GetCharacter(WhichCharacter.Snow) == null)
        {
            return;
        }

        if(CurrentState)
        {
            Vector3 delta = (_destLocalPos - transform.localPosition);
            // Inside FixedUpdate, Time.deltaTime is the fixed step length.
            Vector3 curMovement = delta.normalized * _speedToDest * Time.deltaTime;
            // Compares squared lengths to avoid square roots. With 0.05 left at speed 2 and a 0.02
            // step, it moves 0.04; on the next step 0.04 exceeds the 0.01 left, so it snaps.
            if(curMovement.sqrMagnitude >= delta.sqrMagnitude)
            {
                if(transform.localPosition != _destLocalPos)
                {
                    transform.localPosition = _destLocalPos;
                }
                // Called on every resting step, but checkUpdateMoving acts only on a change.
                checkUpdateMoving(false);
            }
            else if(curMovement.sqrMagnitude > 0)
            {
                transform.localPosition += curMovement;
                checkUpdateMoving(true);
            }
        }
        else
        {
            Vector3 delta = (_originalLocalPos - transform.localPosition);
            Vector3 curMovement = delta.normalized * _speedToOriginal * Time.deltaTime;
            if(curMovement.sqrMagnitude >= delta.sqrMagnitude)
            {
                if(transform.localPosition != _originalLocalPos)
                {
                    transform.localPosition = _originalLocalPos;
                }
                checkUpdateMoving(false);
            }
            else if(curMovement.sqrMagnitude > 0)
            {
                transform.localPosition += curMovement;
                checkUpdateMoving(true);
            }
        }
    }
    
    /// <summary>
    /// Acts only when the moving state flips, so the sound starts or stops once per change. Objects
    /// without MovingSound only track the flag.
    /// </summary>
    private void checkUpdateMoving(bool flag)
    {
        if(_isMoving != flag)
        {
            _isMoving = flag;
            MovingSound sound = GetComponent<MovingSound>();
            if(sound != null)
            {
                if(_isMoving)
                {
                    sound.startPlay();
                }
                else
                {
                    sound.stopPlay();
                }
            }
        }
    }

    public bool IsMoving()
    {
        return _isMoving;
    }
}
