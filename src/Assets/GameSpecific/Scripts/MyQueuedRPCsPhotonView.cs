/*
 * Extends PhotonView so subclasses queue RPCs instead of sending them at once. EnqueueRPC wraps
 * each call in a closure, and Update sends at most one per frame, no sooner than 200 ms after the
 * previous send. The queue is created in Start, so EnqueueRPC must not be called before Start has
 * run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MyQueuedRPCsPhotonView : PhotonView
{
    private const int RPCsToProcessPerFrame = 1;
    private Queue<Action> rpcs;
    private bool processingRPCs = false;
    private DateTime nextSendTime;

    protected void Update()
    {
        if (rpcs.Count > 0 && DateTime.Now > nextSendTime)
        {
            Action rpc = rpcs.Dequeue();
            rpc();
            // Each send pushes the next one 200 ms later, so five queued RPCs take at least 800 ms
            // after the first goes out.
            nextSendTime = DateTime.Now.AddMilliseconds(200);
            ZalraDor.SafeDebug.Log("Sent queued RPC, remaining: " + rpcs.Count + " at " + DateTime.Now.ToString("HH:mm:ss.fff"));
        }
    }

    protected void Start()
    {
        rpcs = new Queue<Action>();
        nextSendTime = DateTime.Now;
    }

    protected void EnqueueRPC(string name, PhotonPlayer player, params object[] parameters)
    {
        ZalraDor.SafeDebug.Log("EnqueueRPC(" + name + ")");
        rpcs.Enqueue(() => base.RPC(name, player, parameters));
    }

    protected void EnqueueRPC(string name, PhotonTargets target, params object[] parameters)
    {
        rpcs.Enqueue(() => base.RPC(name, target, parameters));
    }

    /// <summary>
    /// Coroutine alternative to Update's pacing: it sends up to RPCsToProcessPerFrame calls per
    /// frame until the queue empties, with processingRPCs true while it runs.
    /// </summary>
    IEnumerator ProcessRPCs()
    {
        processingRPCs = true;
        while (rpcs.Count > 0)
        {
            int rpcsProcessedThisFrame = 0;
            while (rpcsProcessedThisFrame < RPCsToProcessPerFrame && rpcs.Count > 0)
            {
                Action rpc = rpcs.Dequeue();
                rpc();
                ++rpcsProcessedThisFrame;
            }
            ZalraDor.SafeDebug.Log("RPCs processed this frame from queue: " + rpcsProcessedThisFrame);
            yield return null;
        }
        processingRPCs = false;
    }
}
