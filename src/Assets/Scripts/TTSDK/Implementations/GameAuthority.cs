/*
 * Tracks which of four authority kinds the local user holds, based on multiplayer connection and
 * game events and on map replacements. The constructor subscribes to the IMultiplayerInfo events.
 * Every later transition goes through SetCurrent, which raises Changed only when the kind actually
 * differs.
 */
using System;
using ZalraDor;

public class GameAuthority : IGameAuthority {
    public enum eKind {
        MultiplayerGM,
        MultiplayerPlayer,
        StandaloneGM,
        StandaloneWasPlayer
    }

    IMultiplayerInfo multiplayer;

    public event Action<eKind> Changed;

    /// <summary>
    /// Current is assigned directly rather than through SetCurrent, so no Changed event fires
    /// during construction; the starting kind is StandaloneWasPlayer.
    /// </summary>
    public GameAuthority(IMultiplayerInfo multiplayer) {
        Current = eKind.StandaloneWasPlayer;
        this.multiplayer = multiplayer;
        multiplayer.ConnectionFailed += OnConnectionFailed;
        multiplayer.CreatedGame += OnCreatedGame;
        multiplayer.JoinedOthersGame += OnJoinedOthersGame;
        multiplayer.JoinedOwnGame += OnJoinedOwnGame;
        multiplayer.LeavingGame += OnLeavingGame;
    }

    public eKind Current { get; private set; }
    
    /// <summary>
    /// Inside a game, chosenLocally is ignored and AmGM alone decides the kind; outside a game, a
    /// locally chosen map makes the user StandaloneGM.
    /// </summary>
    public void MapReplaced(bool chosenLocally) {
        if (multiplayer.IsInGame) {
            if (multiplayer.AmGM) {
                SetCurrent(eKind.MultiplayerGM);
            } else {
                SetCurrent(eKind.MultiplayerPlayer);
            }
        } else {
            if (chosenLocally) {
                SetCurrent(eKind.StandaloneGM);
            } else {
                SetCurrent(eKind.StandaloneWasPlayer);
            }
        }
    }

    #region Player events
    /// <summary>
    /// Only the two multiplayer kinds drop to standalone, and each keeps its GM or player side;
    /// standalone kinds fall through the switch unchanged.
    /// </summary>
    void OnConnectionFailed() {
        switch(Current) {
            case eKind.MultiplayerGM:
                SetCurrent(eKind.StandaloneGM);
                break;
            case eKind.MultiplayerPlayer:
                SetCurrent(eKind.StandaloneWasPlayer);
                break;
        }
    }
    #endregion

    #region Game Events
    void OnCreatedGame() {
        SetCurrent(eKind.MultiplayerGM);
    }
    void OnJoinedOthersGame() {
        if (multiplayer.AmGM) {
            SafeDebug.Log("GameAuthority.OnJoinedOthersGame() MultiplayerGM.");
            SetCurrent(eKind.MultiplayerGM);
        } else {
            SafeDebug.Log("GameAuthority.OnJoinedOthersGame() MultiplayerPlayer.");
            SetCurrent(eKind.MultiplayerPlayer);
        }
    }
    void OnJoinedOwnGame() {
        SetCurrent(eKind.MultiplayerGM);
    }
    /// <summary>
    /// Every kind other than MultiplayerGM, StandaloneGM included, ends up as StandaloneWasPlayer.
    /// </summary>
    void OnLeavingGame() {
        if(Current == eKind.MultiplayerGM) {
            SetCurrent(eKind.StandaloneGM);
        } else {
            SetCurrent(eKind.StandaloneWasPlayer);
        }
    }
    /// <summary>
    /// Calls with the current kind do nothing. Current is updated before Changed fires, so handlers
    /// that read it see the new value.
    /// </summary>
    void SetCurrent(eKind authority) {
        if (authority != Current) {
            Current = authority;
            SafeDebug.Log("GameAuthority changed to " + authority.ToString());
            if (Changed != null) {
                Changed(Current);
            }
        }
    }
    #endregion
}
