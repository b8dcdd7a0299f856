/*
 * Holds the mutable state for automatic multiplayer reconnection: the retry delay, when the game
 * search began, and the last and pending game names. The constants fix a 1-second search retry
 * interval and a 10-second search timeout.
 */
using System;
using DraleVik;

public class MultiplayerAutomaticReconnectState {
    public const int GameSearchRetryIntervalSeconds = 1;
    public const int GameSearchRetryTimeoutSeconds = 10;
    public const string TimerName = "multiplayerreconnect";
    /// <summary>
    /// DateTime.MinValue marks times not yet recorded, and null marks names not yet known.
    /// </summary>
    public MultiplayerAutomaticReconnectState() {
        DelaySeconds = 0;
        GameSearchStartTime = DateTime.MinValue;
        LastGameName = null;
        LastGameConnectionTime = DateTime.MinValue;
        PendingGameName = null;
    }

    #region Properties
    public int DelaySeconds { get; set; }
    public DateTime GameSearchStartTime { get; set; }
    public string LastGameName { get; set; }
    public DateTime LastGameConnectionTime { get; set; }
    public string PendingGameName { get; set; }
    #endregion
}
