/*
 * Estimates the server clock on clients. The server, while it remains the server, sends its
 * Time.time to the others every UpdateInterval seconds. Each client turns every sample into an
 * offset from its own Time.time and averages the last BufferSize offsets. ServerTime adds that
 * average to local time, and Current points at whichever instance is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class that keeps track and updates server time. This should
/// be put onto a base gameObject that everyone can access.
/// </summary>
[AddComponentMenu("Miscellaneous/Network Time")]
[RequireComponent(typeof(NetworkView))]
public class NetworkTime : BaseScript
{
    // How often we will synchronize network time
    public float UpdateInterval = 0.25f;

    // The size of the buffer we are using to remember the
    // last (N) time offsets to client
    public int BufferSize = 20;

    // Data for the buffer storing the last few time offsets
    private Queue<float> _offsets;
    /// <summary>
    /// Running sum of the queued offsets, so the average needs no loop over the queue.
    /// </summary>
    private float _totalOffsets;

    // Final offset to apply ontop of time
    private float _avgOffset;

    /// <summary>
    /// Returns the server's time.
    /// </summary>
    public float ServerTime
    {
        // On the server the offset stays 0, so this equals the server's own Time.time.
        get { return Time.time + _avgOffset; }
    }
    public static NetworkTime Current { get; private set; }

    public void OnEnable()
    {
        Current = this;
    }

    public void OnDisable()
    {
        Current = null;
    }

    public void Start()
    {
        // Initialize our buffer
        _offsets = new Queue<float>();
        _totalOffsets = 0f;
        _avgOffset = 0f;

        // If we are the server, then we are the master
        // time and we need to start sending our server time
        if (Network.isServer)
            StartCoroutine(ServerCoroutine());
    }

    private IEnumerator ServerCoroutine()
    {
        while (Network.isServer)
        {
            networkView.RPC("SetServerTimeRPC", RPCMode.Others, Time.time);
            yield return new WaitForSeconds(UpdateInterval);
        }
    }

    [RPC]
    private void SetServerTimeRPC(float serverTime)
    {
        // Compute the new offset on a one time sample
        float timeOffset = serverTime - Time.time;

        _offsets.Enqueue(timeOffset);
        _totalOffsets += timeOffset;

        // Remove old entries if we have more than the buffer size allows
        if (_offsets.Count > BufferSize)
        {
            // With BufferSize 20, the 21st sample drops the oldest, and its value leaves the sum
            // too; samples of 2.0 and 2.2 alone would average to 2.1.
            float first = _offsets.Dequeue();
            _totalOffsets -= first;
        }

        // Take the average of all the times in the buffer
        _avgOffset = _totalOffsets / _offsets.Count;
    }
}
