/*
 * Moves an object around a loop of poses in step with network server time. At Awake a non-keyframe
 * object walks the NextKeyFrame chain from itself and copies each pose and TimeToNext into a list,
 * while keyframe marker objects deactivate themselves. Each physics step maps server time plus
 * offsets into that loop and interpolates position, rotation and scale. StateOn and StateOff pause
 * and resume by shifting _additionalOffset, and only the network view's owner acts on them.
 * OnSerializeNetworkView sends the enabled state, offset and stop flag to the other peers.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("World Objects/Keyframed Object")]
[RequireComponent(typeof(NetworkView))]
public class KeyframedObject : StateChangeAction
{
    public bool IsKeyframe;
    //store next keyframe object in linked list
    public KeyframedObject NextKeyFrame;
    public float TimeOffset;
    public float TimeToNext = 1.0f;
    public StopMode TriggerStopMode;

    private List<KeyframeInfo> _keyframes;
    private float _totalTime;
    private float _lastServerTime;
    private int _lastKeyFrame;
    private float _additionalOffset;
    private bool _shouldStop;

    public int KeyframeIndex { get; private set;}

    public override void Awake()
    {
        if(IsKeyframe)
        {
            gameObject.SetActiveRecursively(false);
        }
        else
        {
            _keyframes = new List<KeyframeInfo>();
            _totalTime = 0;

            KeyframedObject cur = this;

            // The object's own starting pose is keyframe 0. The walk stops at a null link or when
            // it returns to this object, and the last keyframe always blends back to keyframe 0.
            do
            {
                //store each keyframe's info in a data structure List
                KeyframeInfo info = new KeyframeInfo();
                info.Position = cur.transform.position;
                info.Rotation = cur.transform.rotation;
                info.Scale = cur.transform.localScale;
                info.TimeToNext = cur.TimeToNext;

                //save info to a list
                _keyframes.Add(info);
                _totalTime += cur.TimeToNext;

                //go to the next cur
                cur = cur.NextKeyFrame;
            } while(cur != null && cur != this);  
        }

        base.Awake();
    }

    public override void Start()
    {
        // base.Start runs with Immediate mode, so any StateOff it triggers disables at once.
        // _additionalOffset is then zeroed, so a StateOn made while _lastServerTime is still 0
        // leaves no offset, and the configured mode is put back.
        StopMode oldMode = TriggerStopMode;
        TriggerStopMode = StopMode.Immediate;
        base.Start();
        _additionalOffset = 0f;
        TriggerStopMode = oldMode;
    }

    public void FixedUpdate()
    {
        KeyframeInfo info = GetInterpolatedValues();
        transform.position = info.Position;
        transform.rotation = info.Rotation;
        transform.localScale = info.Scale;
    }

    public void OnDrawGizmos()
    {
        if(NextKeyFrame != null)
        {
            Gizmos.color = new Color(0f, 1f, 0f, 1f);
            Gizmos.DrawLine(transform.position, NextKeyFrame.transform.position);
        }
    }

    public void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
    {
        bool isEnabled = enabled;
        // BitStream.Serialize writes when sending and reads when receiving, so one method does
        // both. The field order must match on both sides.
        stream.Serialize(ref isEnabled);
        enabled = isEnabled;
        stream.Serialize(ref _additionalOffset);
        stream.Serialize(ref _shouldStop);
    }

    public override void StateOn()
    {
        if(networkView.isMine)
        {
            enabled = true;
            // _lastServerTime stops advancing while disabled, so this subtracts the paused time.
            // Stopped at 10 and resumed at 13 adds -3, and the loop carries on from the pose it
            // had at 10.
            _additionalOffset += _lastServerTime - NetworkTime.Current.ServerTime;
            _shouldStop = false;
        }
    }

    public override void StateOff()
    {
        if(networkView.isMine)
        {
            _shouldStop = true;
            // The other modes leave the object running, and GetInterpolatedValues disables it when
            // it reaches the chosen keyframe.
            if(StopMode.Immediate == TriggerStopMode)
            {
                enabled = false;
            }
                
        }
    }

    private KeyframeInfo GetInterpolatedValues()
    {
        if(null != _keyframes) 
        {
            // For example, TimeToNext values 1, 2 and 1 sum to 4. Time 5.5 becomes 1.5; keyframe 0
            // uses up 1, leaving 0.5, and 0.5 < 2 picks the segment from 1 to 2 at ratio 0.25.
            float time = (NetworkTime.Current.ServerTime + TimeOffset + _additionalOffset) % _totalTime;
            _lastServerTime = NetworkTime.Current.ServerTime;

            // Looping up to Count, with the index wrapped, gives one extra pass for a remainder
            // that rounding leaves at the end of the last segment.
            for(int i = 0; i <= _keyframes.Count; i++)
            {
                int index = i % _keyframes.Count;
                KeyframeIndex = index;
                KeyframeInfo start = _keyframes[index];
                if(time < start.TimeToNext)
                {
                    KeyframeInfo end = _keyframes[(i + 1) % _keyframes.Count];
                    float ratio = time / start.TimeToNext;
                    KeyframeInfo ret = new KeyframeInfo();
                    ret.Position = Vector3.Lerp(start.Position, end.Position, ratio);
                    ret.Rotation = Quaternion.Lerp(start.Rotation, end.Rotation, ratio);
                    ret.Scale = Vector3.Lerp(start.Scale, end.Scale, ratio);
                    // The time left in the current segment.
                    ret.TimeToNext = start.TimeToNext - time;

                    if(_shouldStop)
                    {
                        // AtFirstKeyFrame stops on entering segment 0 from another segment;
                        // AtNextKeyFrame stops on any change of segment. The pose computed in this
                        // step is still returned and applied.
                        if(TriggerStopMode == StopMode.AtFirstKeyFrame && _lastKeyFrame != 0 && index == 0)
                        {
                            enabled = false;
                        }
                        else if(TriggerStopMode == StopMode.AtNextKeyFrame && _lastKeyFrame != index)
                        {
                            enabled = false;
                        }
                    }

                    _lastKeyFrame = index;
                    return ret;
                }
                else
                {
                    time -= start.TimeToNext;
                }
            }
        }

        // Reached only when _keyframes is null, which is the case on keyframe markers.
        return new KeyframeInfo();
    }

    private struct KeyframeInfo
    {
        public Vector3 Position;
        public Quaternion Rotation;
        public Vector3 Scale;
        public float TimeToNext;
    }

    public enum StopMode
    {
        Immediate,
        AtNextKeyFrame,
        AtFirstKeyFrame
    }
}
