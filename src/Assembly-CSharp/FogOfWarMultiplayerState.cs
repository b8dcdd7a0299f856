/*
 * Holds the dependencies and limits used by FogOfWarMultiplayerInternal. The two settable
 * properties form the wait window for batched reveals: an end time and a flag that the internal
 * code reads and writes.
 */
using System;
using ZalraDor;

public class FogOfWarMultiplayerState
{
    /// <summary>
    /// Per-message cap for grid positions. Each one is three floats, so 258 × 3 = 774 floats.
    /// </summary>
    public const int MaxGridsAtOnce = 258;     // limited by an int value to 1,000 bytes, 258 * 3 = 774

    // Matches limit of 1000 bytes as above
    public const int FloatsPerArea = 4;
    /// <summary>
    /// x, y and z of one Vector3 grid position.
    /// </summary>
    public const int FloatsPerGrid = 3;
    public const int MaxAreasAtOnce = 193;      // limited by an int value to 1,000 bytes, 193 * 4 = 772

    /// <summary>
    /// Length of the wait window. Each batched reveal pushes the end time this far past now.
    /// </summary>
    public const double MaxWaitForSubsequentRevealBeforeProcessingSeconds = 0.5;

    /// <summary>
    /// The Action passed in is expected to start whatever calls ProcessIfNoSubsequestRevealCoBody
    /// repeatedly.
    /// </summary>
    public FogOfWarMultiplayerState(IFogOfWarReactor fogOfWarReactor, IGameAuthority gameAuthority, System.Action startWaitAfterRevealToProcessCoroutine,
        IAsyncQueue<ITabletopController> tabletopControllerQueue, ITimeWrapper time)
	{
        this.FogOfWarReactor = fogOfWarReactor;
        this.GameAuthority = gameAuthority;
        this.StartWaitAfterRevealToProcessCoroutine = startWaitAfterRevealToProcessCoroutine;
        this.TabletopControllerQueue = tabletopControllerQueue;
        this.Time = time;
        // The window starts already expired and the flag false, so nothing is pending.
        this.WaitAfterRevealToProcessEndTime = time.UTCNow();
        this.WaitingAfterRevealToProcess = false;
	}

    public IFogOfWarReactor FogOfWarReactor
    {
        get;
        private set;
    }

    public IGameAuthority GameAuthority
    {
        get;
        private set;
    }

    public Action StartWaitAfterRevealToProcessCoroutine
    {
        get;
        private set;
    }
    
    public IAsyncQueue<ITabletopController> TabletopControllerQueue
    {
        get;
        private set;
    }

    public ITimeWrapper Time
    {
        get;
        private set;
    }

    public DateTime WaitAfterRevealToProcessEndTime
    {
        get;
        set;
    }

    /// <summary>
    /// True while a wait coroutine has been started and no processing pass has been queued yet.
    /// </summary>
    public bool WaitingAfterRevealToProcess
    {
        get;
        set;
    }
}
