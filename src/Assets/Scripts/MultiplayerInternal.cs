using Photon;
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using DraleVik;
using ZalraDor;
using Hashtable = ExitGames.Client.Photon.Hashtable;

///<summary>All the gameplay logic supporting Multiplayer.</summary>
public class MultiplayerInternal
{
    ///<summary>Sets up internal event listeners.</summary>
    public MultiplayerInternal(MultiplayerState state)
    {
        // State is reset before any handler is attached, so the first event always sees a clean
        // state.
        Clear(state);

        state.AppHelper.Began +=
            () =>
            {
                OnApplicationBegan(state);
            };

        state.Account.LoggedIn +=
            () =>
            {
                OnLoggedIn(state);
            };

        state.MultiplayerBehaviour.ConnectionFail +=
            (c) =>
            {
                OnConnectionFail(c, state);
            };

        state.MultiplayerBehaviour.CreatedRoom +=
            () =>
            {
                OnCreatedGame(state);
            };

        state.MultiplayerBehaviour.FailedToConnectToPhoton +=
            () =>
            {
                OnFailedToConnectToPhoton(state);
            };

        state.MultiplayerBehaviour.JoinedRoom +=
            () =>
            {
                OnJoinedGame(state);
            };

        state.MultiplayerBehaviour.JoinedLobby +=
            () =>
            {
                OnJoinedLobby(state);
            };

        state.MultiplayerBehaviour.PlayerConnected +=
            (p) =>
            {
                OnPlayerConnected(p, state);
            };

        state.MultiplayerBehaviour.PlayerDisconnected +=
            () =>
            {
                OnPlayerDisconnected(state);
            };
    }

    #region Events

    ///<summary>Issued after the game is created.</summary>
    public event Action CreatedGame;

    ///<summary>Issued when we start joining a game.</summary>
    public event Action JoiningGame;

    ///<summary>Issued after joining another subscriber's automatically created game.</summary>
    public event Action JoinedOthersGame;

    ///<summary>Issued after creating or joining one's own automatically created game.</summary>
    public event Action JoinedOwnGame;

    ///<summary>Issued after another user has connected to the game.</summary>
    public event Action<PhotonPlayer> PlayerConnected;

    ///<summary>Issued after another user has disconnected from the game.</summary>
    public event Action PlayerDisconnected;

    ///<summary>Issued after all attempts to connect to the photon server fail,
    ///so we have given up.</summary>
    public event Action ConnectionFailed;

    #endregion

    #region Public Methods

    ///<summary>Does the current player have Game master status
    ///for the current game?</summary>
    public bool AmGM(MultiplayerState state)
    {
        // Only a joined room has properties to check. The other branches decide without them.
        if (state.MultiplayerBehaviour.ConnectionStateDetailed == PeerState.Joined)
        {
            Hashtable map = state.MultiplayerBehaviour.GetCustomPropertiesForCurrentRoom();
            object array;
            // "gms" is written by OnCreatedGame as a string array. Any other type, or a missing
            // key, means not GM.
            if (map.TryGetValue("gms", out array))
            {
                string[] gms = array as string[];
                if (gms != null)
                {
                    foreach (string gm in gms)
                    {
                        if (gm == state.SystemInfo.DeviceUniqueIdentifier)
                        {
                            return true;
                        }
                    }
                }
            }

            // Joined but not listed in "gms", or no "gms" property yet, means not GM.
            return false;
        }
        else if (IsTransitioning(state))
        {
            //If we're in the middle of connecting to the photon servers, conceravbly the presence of
            //a property might make us the GM, but we haven't looked it up yet, so don't assume we are.
            return false;
        }
        else
        {
            //Nobody is logged in and connected to games, so a future GM property will hand out
            //the permission. Just assume we are it until then.
            return true;
        }
    }

    ///<summary>Reset the reconnection delay when the application starts.</summary>
    void OnApplicationBegan(MultiplayerState state)
    {
        // Each application start begins reconnect backoff from zero.
        state.AutoReconnect.DelaySeconds = 0;
    }

    ///<summary>Cancel the interval that records the game duration every power of 2 minutes.</summary>
    public void CancelGameDurationTimer(MultiplayerState state)
    {
        state.TimeWrapper.Cancel("gameelapsed");
    }

    ///<summary>Forget all the state we were using.</summary>
    public void Clear(MultiplayerState state)
    {
        state.AutoReconnect.DelaySeconds = 0;
        state.AutoReconnect.GameSearchStartTime = DateTime.MinValue;
        state.AutoReconnect.LastGameName = null;
        state.AutoReconnect.LastGameConnectionTime = DateTime.MinValue;
        state.AutoReconnect.PendingGameName = null;

        state.GameProperties = null;

        state.LastRecordedDurationMinutes = 0;
    }

    ///<summary>Start the subroutine that creates a new lobby with a given
    ///name and use it for future automatic joins/reconnects.</summary>
    ///<remarks>
    /// Call from UI.
    ///</remarks>
    public void CreateGame(string gameName, MultiplayerState state)
    {
        AnalyticsBridge.LogEvent("CreateGame");
        ResetAutomaticReconnectionParameters(state);
        SetPlayerCustomProperties(state);
        GamePropertiesItem gameProps = new GamePropertiesItem();
        gameProps.Init(state.Logger);
        gameProps.Name = gameName;
        // This starts equal to the creator's subscription count. That matches what
        // SetAvailableGuestSpotsIfMasterClient computes with one player present: N + 1 - 1 = N.
        gameProps.GuestSpotsAvailable = state.Account.ActiveTubsCount;
        if (ApplicationWrapper.IsLiveInEditor)
        {
            // In the editor the database insert is skipped and a fixed row is fed to the success
            // handler, so room creation proceeds the same way.
            Dictionary<string, object> dummyReturn = new Dictionary<string, object>();
            dummyReturn.Add("id", "DC0CCF45-4BBC-4497-B4D6-240049F02C87");
            dummyReturn.Add("name", gameName);
            dummyReturn.Add("guestspotsavailable", 1);
            OnInsertGamePropertiesSucceeded(state, dummyReturn);
        }
        else
        {
            state.TableManager.BeginInsert(gameProps,
                (i) =>
                {
                    OnInsertGamePropertiesSucceeded(state, i);
                },
                (e) =>
                {
                    OnInsertGamePropertiesFailed(state, e);
                });
        }
    }
    void OnInsertGamePropertiesSucceeded(MultiplayerState state, Dictionary<string, object> item)
    {
        GamePropertiesItem gameProps = new GamePropertiesItem();
        gameProps.Init(state.Logger);
        // If the row cannot be deserialized, no room is created and the error is left for the UI
        // to show.
        if (gameProps.Deserialize(item))
        {
            state.GameProperties = gameProps;
            // Must be set before CreateRoom, because OnCreatedGame promotes PendingGameName into
            // LastGameName. Without it the saved reconnect name would be null.
            state.AutoReconnect.PendingGameName = state.GameProperties.Name;
            state.MultiplayerBehaviour.CreateRoom(state.GameProperties.Name);
        }
        else
        {
            state.ErrorDescription = "Deserialization error during set up of guest spots.";
        }
    }
    void OnInsertGamePropertiesFailed(MultiplayerState state, string errorDescription)
    {
        // Clearing it ensures no later room event treats this failed creation as the game to
        // reconnect to.
        state.AutoReconnect.PendingGameName = null;
        state.Logger.LogError("Failed to set guest spots before game creation. " + errorDescription);
        state.ErrorDescription = "Failed to set up guest spots for the game.";
    }

    ///<summary>Forget lobby name and time player last left a lobby, which
    ///are used for automatic reconnections.</summary>
    void DeleteSavedGameReconnectInfo(MultiplayerState state)
    {
        // Save persists the deletion so a restart does not reload a stale game name.
        state.Prefs.DeleteKey("LastGameName");
        state.Prefs.DeleteKey("LastGameTime");
        state.Prefs.Save();
    }

    ///<summary>The time in minutes since the current room was created.</summary>
    public bool GameElapsedMinutes(Hashtable roomProperties, MultiplayerState state, out int minutes)
    {
        object createdAtObj;
        if (roomProperties.TryGetValue("createdat", out createdAtObj))
        {
            try
            {
                string createdAtString = (string)createdAtObj;
                DateTime createdAt = DateTime.Parse(createdAtString,
                    System.Globalization.DateTimeFormatInfo.InvariantInfo,
                    System.Globalization.DateTimeStyles.RoundtripKind);
                DateTime now = state.TimeWrapper.UTCNow();
                TimeSpan elapsed = now - createdAt;
                // Whole minutes, rounded down: 150 seconds gives 2.5, which becomes 2. DateTime
                // subtraction ignores Kind, so the result is only right when the stored time
                // parses as UTC, the same basis as UTCNow.
                minutes = Mathf.FloorToInt((float)(elapsed.TotalMilliseconds / 60000));
                return true;
            }
            catch (InvalidCastException)
            {
                // Logs and falls through, so a "createdat" value that is not a string yields false
                // with minutes 0.
                SafeDebug.LogError("Invalid cast exception when getting creation date of room.");
            }
            catch (FormatException e)
            {
                SafeDebug.LogError("Format exception when getting creation date of room. " + e.Message);
            }
        }

        minutes = 0;
        return false;
    }

    ///<summary>There has been an error that is not yet reported to the user.</summary>
    public bool IsError(MultiplayerState state)
    {
        return !String.IsNullOrEmpty(state.ErrorDescription);
    }

    ///<summary>Do we know that we're able to immediately start a new connection
    ///attempt to the photon servers?</summary>
    ///<remarks>
    /// We don't treat Faulted connections as ready, because we need to wait until
    /// Photon has finished it's retry protocol.
    ///</remarks>
    public bool IsReadyToConnect(MultiplayerState state)
    {
        // Only these states have no connection in progress, so Connect can be called immediately.
        switch (state.MultiplayerBehaviour.ConnectionStateDetailed)
        {
            case PeerState.Disconnected:
            case PeerState.PeerCreated:
            case PeerState.Queued:
            case PeerState.Uninitialized:
                return true;
            default:
                return false;
        }
    }

    ///<summary>Are we in the middle of establishing or closing a photon connection?</summary>
    public bool IsTransitioning(MultiplayerState state)
    {
        switch (state.MultiplayerBehaviour.ConnectionStateDetailed)
        {
            case PeerState.Connecting:
            case PeerState.Connected:
            case PeerState.Authenticated:
            case PeerState.DisconnectingFromMasterserver:
            case PeerState.ConnectingToGameserver:
            case PeerState.ConnectedToGameserver:
            case PeerState.Joining:
            case PeerState.Leaving:
            case PeerState.DisconnectingFromGameserver:
            case PeerState.ConnectingToMasterserver:
            case PeerState.ConnectedComingFromGameserver:
            case PeerState.QueuedComingFromGameserver:
            case PeerState.Disconnecting:
                return true;
            default:
                return false;
        }
    }

    ///<summary>If logged in and connected to a photon lobby, join the game we last connected
    ///to, as long as we didn't switch names and didn't do anything in the meantime.
    /// Otherwise don't forget our intent to join that game.</summary>
    void JoinAutomatically(MultiplayerState state)
    {
        SafeDebug.Log("JoinAutomatically()");

        // Make certain we're supposed to join a game automatically.
        // For reliability, take into account the great number of ways that our state could have changed
        // while the JoinAutomatically interval was waiting.
        if (state.Account.IsLoggedIn)
        {
            if (state.MultiplayerBehaviour.ConnectionStateDetailed == PeerState.JoinedLobby)
            {
                if (state.MultiplayerBehaviour.RoomExists(state.AutoReconnect.LastGameName))
                {
                    // A non-empty TubStatus means the account is busy, so the join is retried
                    // within the same 10-second window instead of joining now.
                    if (String.IsNullOrEmpty(state.Account.TubStatus))
                    {
                        SafeDebug.Log("JoinAutomatically() joining.");
                        // Set before JoinRoom so the room-joined handler can promote it to
                        // LastGameName.
                        state.AutoReconnect.PendingGameName = state.AutoReconnect.LastGameName;
                        SetPlayerCustomProperties(state);
                        JoinRoom(state, state.AutoReconnect.LastGameName);
                    }
                    else
                    {
                        SafeDebug.Log("JoinAutomatically() subs busy.");
                        SetUpAutomaticJoin(state);
                    }
                }
                else
                {
                    SafeDebug.Log("JoinAutomatically() room missing.");
                    SetUpAutomaticJoin(state);
                }
            }
            else
            {
                SafeDebug.Log("JoinAutomatically() not in lobby.");
                SetUpAutomaticJoin(state);
            }
        }
        else
        {
            SafeDebug.Log("JoinAutomatically() logged out.");
            // Logged out, so every trace of the last game is dropped, including the persisted
            // prefs and any pending retry.
            state.AutoReconnect.LastGameName = null;
            state.AutoReconnect.PendingGameName = null;
            state.TimeWrapper.Cancel("multiplayerreconnect");
            DeleteSavedGameReconnectInfo(state);
        }
    }

    ///<summary>Start the subroutine that joins a lobby with a given
    ///name and uses it for future automatic joins/reconnects.</summary>
    ///<param name="gameName">The name of the lobby to join.</param>
    ///<param name="onNoSubscriptionAndNoAvailableGuestSpots">A function that displays a UI
    ///warning of zero-available-guest-spots in the lobby and subscription required based on user input.</param>
    public void JoinGame(string gameName, Action onNoSubscriptionAndNoAvailableGuestSpots, MultiplayerState state)
    {
        SafeDebug.Log("MultiplayerInternal.JoinGame()");
        AnalyticsBridge.LogEvent("JoinGame");
        state.ErrorDescription = String.Empty;
        // Clears pending reconnects but keeps LastGameConnectionTime. That time is zeroed only
        // below when the room turns out not to exist.
        ResetAutomaticReconnectionParametersExceptTime(state);
        if (state.Account.IsLoggedIn)
        {
            SafeDebug.Log("JoinGame is logged in.");
            if (state.MultiplayerBehaviour.RoomExists(gameName))
            {
                SafeDebug.Log("JoinGame room exists.");
                // Set before the asynchronous guest-spot read. Every failure path of that read
                // clears it again so no reconnect targets a game we could not join.
                state.AutoReconnect.PendingGameName = gameName;
                SetPlayerCustomProperties(state);
                int activeTubsCount = state.Account.ActiveTubsCount;
                // A player with no active tub can only enter through a guest spot, so the room's
                // row is read by name first.
                if (activeTubsCount < 1)
                { // Player doesn't have a tub. Check if there are guest spots available.
                    var keyMap = new Dictionary<string, string>();
                    keyMap.Add("name", gameName);
                    state.TableManager.BeginRead(state.GamePropertiesTable.Name, String.Empty, keyMap,
                        (rows) =>
                        {
                            OnReadGamePropertiesSucceeded(rows, gameName, onNoSubscriptionAndNoAvailableGuestSpots, state);
                        },
                        (error) =>
                        {
                            OnReadGamePropertiesFailed(error, gameName, state);
                        });
                }
                else
                { // Player has a tub, so just join.
                    JoinRoom(state, gameName);
                }
            }
            else
            {
                SafeDebug.Log("JoinGame room missing.");
                // Zeroing the time also closes the 240-minute logged-out reconnect window in
                // ReconnectAutomatically.
                state.AutoReconnect.LastGameConnectionTime = DateTime.MinValue;
                DeleteSavedGameReconnectInfo(state);
                state.ErrorDescription = "No game called \"" + gameName + "\".";
            }
        }
        else
        {
            SafeDebug.Log("JoinGame is logged out.");
        }
    }

    ///<summary>Send a notification, then join a room.</summary>
    void JoinRoom(MultiplayerState state, string gameName)
    {
        if (JoiningGame != null)
        {
            JoiningGame();
        }

        state.MultiplayerBehaviour.JoinRoom(gameName);
    }

    ///<summary>Forget the lobby we were in, don't try to reconnect.</summary>
    ///<remarks>
    /// Call from UI.
    ///</remarks>
    public void LeaveGame(MultiplayerState state)
    {
        ResetAutomaticReconnectionParameters(state);
        // Stamped after the reset because ResetAutomaticReconnectionParameters zeroes this time.
        state.AutoReconnect.LastGameConnectionTime = state.TimeWrapper.UTCNow();
        state.GameProperties = null;
        DeleteSavedGameReconnectInfo(state);
    }

    ///<summary>Retrieve the last lobby and connection time, which we'll use for automatic reconnects.</summary>
    void LoadGameReconnectInfo(MultiplayerState state)
    {
        state.AutoReconnect.LastGameName = state.Prefs.GetString("LastGameName", null);
        state.AutoReconnect.LastGameConnectionTime = state.Prefs.GetDate("LastGameTime", DateTime.MinValue);
        SafeDebug.Log("LoadGameReconnectInfo() found game: \"" + state.AutoReconnect.LastGameName + "\" at: " +
            state.AutoReconnect.LastGameConnectionTime.ToShortDateString() + " " +
            state.AutoReconnect.LastGameConnectionTime.ToShortTimeString());
    }

    #endregion

    #region Private Methods

    ///<summary>React to the Photon Multiplayer API having aborted one of our attempts to
    ///connect with the server.</summary>
    void OnConnectionFail(DisconnectCause cause, MultiplayerState state)
    {
        SafeDebug.Log("MultiplayerInternal.OnConnectionFail()");
        // Cached room properties belong to the lost connection and must not be reused for the next
        // room.
        state.GameProperties = null;
        switch (cause)
        {
            case DisconnectCause.DisconnectByServerUserLimit:
            case DisconnectCause.MaxCcuReached: // Can't exclude somebody from an existing game, can't connect without CCUs either.
                break; // So don't bother retrying.
            default:
                SetUpAutomaticReconnection(state);
                break;
        }

        // Raised on every failure, including the ones that are not retried.
        if (ConnectionFailed != null)
        {
            ConnectionFailed();
        }
    }

    ///<summary>React to our creation of the room successfully.</summary>
    ///<remarks>
    /// OnCreatedGame is only called after OnLeftGame, so there is no
    /// room to leave.
    ///</remarks>
    void OnCreatedGame(MultiplayerState state)
    {
        // The parameters must be updated before saving, or the prefs would keep the previous name
        // and time.
        SetAutomaticReconnectionParametersForHavingConnectedToRoom(state);
        SaveGameReconnectInfo(state);
        string me = state.SystemInfo.DeviceUniqueIdentifier;
        string[] gms = new string[] { me };
        Hashtable map = new Hashtable();
        map.Add("gms", gms);
        state.MultiplayerBehaviour.SetCurrentRoomCustomProperties(map);

        if (CreatedGame != null)
        {
            CreatedGame();
        }

        AnalyticsBridge.LogSubscriberEvent("CreatedGame");
    }

    ///<summary>Failed to connect to the photon servers, so try again automatically later.</summary>
    void OnFailedToConnectToPhoton(MultiplayerState state)
    {
        SetUpAutomaticReconnection(state);
    }

    ///<summary>React to joining an existing lobby.</summary>
    void OnJoinedGame(MultiplayerState state)
    {
        SafeDebug.Log("MultiplayerInternal.OnJoinedGame()");
        // The creator is the master client, and OnCreatedGame has already saved its reconnect
        // info. Only non-master joiners run this block, and only they start the duration timer
        // here.
        if (!state.MultiplayerBehaviour.IsMasterClient) // The logic works otherwise, but this is a little strange.
        { // We should just stay in the lobby we created.
            SetAutomaticReconnectionParametersForHavingConnectedToRoom(state);
            SaveGameReconnectInfo(state);
            AnalyticsBridge.LogSubscriberEvent("JoinedGame");
            // True when this device's identifier is in the room's "gms" list. OnCreatedGame puts
            // the creator's identifier there.
            if (AmGM(state))
            {
                if (JoinedOwnGame != null)
                {
                    JoinedOwnGame();
                }
            }
            else if (JoinedOthersGame != null)
            {
                JoinedOthersGame();
            }

            RecordGameDurationAndSetTimer(state);
        }
    }

    ///<summary>Having connected to the photon servers, check if we have a game name
    ///that we can join automatically.</summary>
    void OnJoinedLobby(MultiplayerState state)
    {
        SafeDebug.Log("MultiplayerInternal.OnJoinedLobby()");
        // Reaching the lobby means the connection succeeded. Any pending reconnect timer and stale
        // room state are discarded before a possible automatic join.
        state.AutoReconnect.PendingGameName = null;
        state.GameProperties = null;
        state.TimeWrapper.Cancel("multiplayerreconnect");
        if (!String.IsNullOrEmpty(state.AutoReconnect.LastGameName))
        {
            SafeDebug.Log("LastGameName found, joining \"" + state.AutoReconnect.LastGameName + "\".");
            // Opens the 10-second window that SetUpAutomaticJoin checks.
            state.AutoReconnect.GameSearchStartTime = state.TimeWrapper.UTCNow();
            SetUpAutomaticJoin(state);
        }
        else
        {
            SafeDebug.Log("LastGameName missing.");
        }
    }

    ///<summary>React to successfully connecting to an account that might recorded
    ///being in a lobby last time.</summary>
    void OnLoggedIn(MultiplayerState state)
    {
        SafeDebug.Log("MultiplayerInternal.OnLoggedIn()");
        // Reconnect info is loaded before Connect so that OnJoinedLobby finds LastGameName when
        // the lobby is reached.
        state.TimeWrapper.Cancel("multiplayerreconnect");
        state.AutoReconnect.DelaySeconds = 0;
        LoadGameReconnectInfo(state);
        // Faulted or transitioning states are left alone. A later OnConnectionFail or
        // ReconnectAutomatically starts the connection instead.
        if (IsReadyToConnect(state))
        {
            state.MultiplayerBehaviour.Connect();
        }
    }

    ///<summary>Another player has been added to the current room.
    ///Assuming that we are the master client, calculate the number
    ///of guest spots available after player join.</summary>
    void OnPlayerConnected(PhotonPlayer player, MultiplayerState state)
    {
        SetAvailableGuestSpotsIfMasterClient(state);

        if (PlayerConnected != null)
        {
            PlayerConnected(player);
        }
    }

    ///<summary>Another player has left the current room.
    ///Assuming that we are the master client, calculate the number
    ///of guest spots available after player leave.</summary>
    void OnPlayerDisconnected(MultiplayerState state)
    {
        SafeDebug.Log("MultiplayerInternal.PlayerDisconnected()");
        SetAvailableGuestSpotsIfMasterClient(state);

        if (PlayerDisconnected != null)
        {
            PlayerDisconnected();
        }
    }

    ///<summary>Log that a row could be read and warn if the game is full.</summary>
    void OnReadGamePropertiesSucceeded(List<object> rows, string gameName, Action onNoSubscriptionAndNoAvailableGuestSpots, MultiplayerState state)
    {
        SafeDebug.Log("MultiplayerInternal.OnReadGamePropertiesSucceeded() " + rows.Count);
        state.GamePropertiesTable.Clear();
        if (state.GamePropertiesTable.Deserialize(rows))
        {
            SafeDebug.Log("GameProperties read: " + state.GamePropertiesTable.items.Count);
            Dictionary<string, GamePropertiesItem>.ValueCollection iterValues = state.GamePropertiesTable.items.Values;
            foreach (GamePropertiesItem item in iterValues)
            {
                // Only the first row whose name matches decides. If deserialization fails or no
                // row matches, control reaches the generic error below.
                if (item.Name == gameName)
                {
                    int guestSpotsAvailable = item.GuestSpotsAvailable;
                    if (guestSpotsAvailable > 0)
                    {
                        JoinRoom(state, gameName);
                        return;
                    }
                    else
                    {
                        // Direct the user to subscribe to play.
                        state.ErrorDescription = gameName + " has no available guest spots so you need a subscription to join it.";
                        state.AutoReconnect.PendingGameName = null;
                        // Called without a null check, so callers must pass a non-null action
                        // whenever the player may lack a tub.
                        onNoSubscriptionAndNoAvailableGuestSpots();
                        return;
                    }
                }
            }
        }

        state.ErrorDescription = "Failed to get the available guest spots for " + gameName + ".";
        state.AutoReconnect.PendingGameName = null;
    }
    ///<summary>Log that the rows could not be read.</summary>
    void OnReadGamePropertiesFailed(string errorDescription, string gameName, MultiplayerState state)
    {
        state.ErrorDescription = "Failed to get the available guest spots for " + gameName + ". " + errorDescription;
        state.AutoReconnect.PendingGameName = null;
    }

    ///<summary>Join the photon lobby the player was last in.</summary>
    public void ReconnectAutomatically(MultiplayerState state)
    {
        if (state.Account.IsLoggedIn)
        {
            // When a connection is still in progress or faulted, this waits another backoff period
            // instead of calling Connect.
            if (IsReadyToConnect(state))
            {
                state.MultiplayerBehaviour.Connect();
            }
            else
            {
                SetUpAutomaticReconnection(state);
            }
        }
        else
        {
            // While logged out, reconnect attempts keep being rescheduled only within 240 minutes
            // of the last recorded connection. A time of DateTime.MinValue means no further
            // attempts are scheduled.
            if (state.AutoReconnect.LastGameConnectionTime.AddMinutes(240) >
                state.TimeWrapper.UTCNow())
            {
                SetUpAutomaticReconnection(state);
            }
        }
    }

    ///<summary>Post a record of the game duration, when we are logged in and in a game.
    ///Then post again at powers of 2 total minutes, until out of the current lobby.</summary>
    public void RecordGameDurationAndSetTimer(MultiplayerState state)
    {
        int duration;
        Hashtable properties = state.MultiplayerBehaviour.GetCustomPropertiesForCurrentRoom();
        // Without a readable creation time the timer is cancelled instead of rescheduled. That is
        // what stops posting once out of the room.
        if (GameElapsedMinutes(properties, state, out duration))
        {
            object gameIdObj;
            // Posts only once the elapsed minutes reach the power of two at or above the last
            // recorded value. After recording 5 minutes, NextPowerOfTwo(5) is 8, so nothing is
            // sent until duration is at least 8. A room without "gameid" still gets its timer
            // rescheduled below.
            if ((duration >= Mathf.NextPowerOfTwo(state.LastRecordedDurationMinutes)) && 
                properties.TryGetValue("gameid", out gameIdObj))
            {
                try
                {
                    string gameId = (string)gameIdObj;
                    Dictionary<string, object> args = new Dictionary<string, object>();
                    args.Add("gameid", gameId);
                    args.Add("minutes", duration);
                    SafeDebug.Log("Sending game duration of " + duration);
                    if (ApplicationWrapper.IsLiveInEditor)
                    { // Don't do the post when developing live.
                        state.LastRecordedDurationMinutes = duration;
                    }
                    else
                    {
                        state.Azure.BeginPostToApi("gameduration_v01", args,
                            () =>
                            {
                                // LastRecordedDurationMinutes only advances when the post
                                // succeeds. After a failed post, the gate above still passes on
                                // the next tick, so that tick sends again with the newer duration.
                                state.LastRecordedDurationMinutes = duration;
                            },
                            (s) =>
                            {
                                SafeDebug.Log("Post to gameduration_v01 failed. " + s);
                            });
                    }
                }
                catch (InvalidCastException)
                {
                    SafeDebug.LogError("Invalid cast exception when getting gameid of room.");
                }
            }

            // Schedules the next tick for the next power-of-two minute strictly after now. For
            // duration 5, NextPowerOfTwo(6) is 8, so the delay is (8 - 5) * 60000 = 180000 ms. For
            // duration 8, NextPowerOfTwo(9) is 16, so the next tick is 8 minutes away. The +1
            // keeps an exact power of two from scheduling a zero delay.
            int nextPowerOf2 = Mathf.NextPowerOfTwo(duration + 1);
            double nextPowerOf2Minus1MillisDelay = (nextPowerOf2 - duration) * 60d * 1000d;
            // Uses the "gameelapsed" key, which CancelGameDurationTimer cancels.
            state.TimeWrapper.NewInterval(nextPowerOf2Minus1MillisDelay, "gameelapsed",
                () =>
                {
                    RecordGameDurationAndSetTimer(state); // Readd the same timer at a higher level.
                });
        }
        else
        {
            state.TimeWrapper.Cancel("gameelapsed");
        }
    }

    ///<summary>Clear all but the time we last recorded being in a lobby,
    ///so that we don't try to do an automatic reconnection.</summary>
    void ResetAutomaticReconnectionParameters(MultiplayerState state)
    {
        ResetAutomaticReconnectionParametersExceptTime(state);
        state.AutoReconnect.GameSearchStartTime = DateTime.MinValue;
        state.AutoReconnect.LastGameConnectionTime = DateTime.MinValue;
    }

    ///<summary>Clear all state but the last lobby joined and the time when
    ///it was left, so that automatic connect/rejoins don't take place.</summary>
    void ResetAutomaticReconnectionParametersExceptTime(MultiplayerState state)
    {
        state.AutoReconnect.DelaySeconds = 0;
        state.AutoReconnect.LastGameName = null;
        state.AutoReconnect.PendingGameName = null;
        state.TimeWrapper.Cancel("multiplayerreconnect");
    }

    ///<summary>Remember what lobby we were in and when we last left it.
    ///These pieces of data will be used to automatically reconnect to the same lobby.</summary>
    void SaveGameReconnectInfo(MultiplayerState state)
    {
        state.Prefs.SetString("LastGameName", state.AutoReconnect.LastGameName);
        state.Prefs.SetDate("LastGameTime", state.AutoReconnect.LastGameConnectionTime);
        state.Prefs.Save();
        SafeDebug.Log("SaveGameReconnectInfo() saved game: \"" + state.AutoReconnect.LastGameName + "\" at: " +
            state.AutoReconnect.LastGameConnectionTime.ToShortDateString() + " " +
            state.AutoReconnect.LastGameConnectionTime.ToShortTimeString());
    }

    ///<summary>We've successfully joined a game, so set up for a possible automatic
    ///reconnect.</summary>
    void SetAutomaticReconnectionParametersForHavingConnectedToRoom(MultiplayerState state)
    {
        state.AutoReconnect.DelaySeconds = 0;
        // If PendingGameName was cleared by a failure path before the room event arrived,
        // LastGameName becomes null here and nothing is saved for reconnection.
        state.AutoReconnect.LastGameName = state.AutoReconnect.PendingGameName;
        state.AutoReconnect.PendingGameName = null;
        state.AutoReconnect.LastGameConnectionTime = state.TimeWrapper.UTCNow();
    }

    ///<summary>Assuming that we are the master client, compute the requested number of game
    ///guest spots based on the user tub subscriptions and the actual number of users in the game,
    /// and store it in the room properties and the database.</summary>
    void SetAvailableGuestSpotsIfMasterClient(MultiplayerState state)
    {
        SafeDebug.Log(SafeDebug.eRichTextColour.orange, "MultiplayerInternal.SetAvailableGuestSpotsIfMasterClient()");
        // The editor-live check skips the room and database updates. Only the master client
        // writes, so players do not overwrite each other's counts.
        if (!ApplicationWrapper.IsLiveInEditor && state.MultiplayerBehaviour.IsMasterClient)
        { // Don't do the update during development.
            List<Hashtable> customPropertiesForCurrentRoomPlayers = state.MultiplayerBehaviour.GetCurrentRoomPlayersCustomProperties();
            int playerCount = 0;
            int subCount = 0;
            foreach (Hashtable cp in customPropertiesForCurrentRoomPlayers)
            {
                ++playerCount;
                object subsObj = null;
                if (cp.TryGetValue("Subscriptions", out subsObj))
                {
                    try
                    {
                        int subs = (int)subsObj;
                        subCount += subs;
                        SafeDebug.Log("MultiplayerInternal.SetAvailableGuestSpotsIfMasterClient() " + subs);
                    }
                    catch (InvalidCastException)
                    {
                        SafeDebug.LogError("Subscriptions was not an int.");
                    }
                }
                else
                {
                    SafeDebug.LogError("Player subscription number not found.");
                }
            }

            // Every subscription funds one seat, plus one extra, less the players already present,
            // floored at zero. With 2 players and 3 subscriptions this gives 3 + 1 - 2 = 2. A
            // player whose "Subscriptions" entry is missing or not an int still counts as a player
            // but adds no seats.
            int guestSpots = Math.Max(subCount + 1 - playerCount, 0);
            SafeDebug.Log("Players: " + playerCount + ", subs: " + subCount + ", guest spots: " + guestSpots);
            Hashtable map = new Hashtable();
            map.Add("GuestSpotsAvailable", guestSpots);
            state.MultiplayerBehaviour.SetCurrentRoomCustomProperties(map);
            // GameProperties is non-null for the creator after OnInsertGamePropertiesSucceeded, or
            // after a previous read below. Otherwise the row is looked up by LastGameName first.
            if (state.GameProperties != null)
            {
                state.GameProperties.GuestSpotsAvailable = guestSpots;
                state.TableManager.BeginUpdate(state.GameProperties,
                    (r) =>
                    {
                        // Nothing to do.
                    },
                    (s) =>
                    {
                        SafeDebug.LogError("Error setting gameproperties in db. " + s);
                    });
            }
            else
            {
                var keyMap = new Dictionary<string, string>();
                // LastGameName may be null here, in which case no matching row is found and the
                // failure is logged.
                keyMap.Add("name", state.AutoReconnect.LastGameName);
                state.TableManager.BeginRead(new GamePropertiesItem().TableName, null, keyMap,
                    (r) =>
                    {
                        OnReadGamePropertiesForUpdateSucceeded(state, r, guestSpots);
                    },
                    (s) =>
                    {
                        OnReadGamePropertiesForUpdateFailed(state, s);
                    });
            }
        }
    }
    void OnReadGamePropertiesForUpdateSucceeded(MultiplayerState state, List<object> rows, int guestSpots)
    {
        state.GamePropertiesTable.Clear();
        if (state.GamePropertiesTable.Deserialize(rows))
        {
            SafeDebug.Log("GameProperties read: " + state.GamePropertiesTable.items.Count);
            Dictionary<string, GamePropertiesItem>.ValueCollection iterValues = state.GamePropertiesTable.items.Values;
            foreach (GamePropertiesItem item in iterValues)
            {
                if (item.Name == state.AutoReconnect.LastGameName)
                {
                    item.GuestSpotsAvailable = guestSpots;
                    // The row is cached so later player changes update it directly instead of
                    // reading again.
                    state.GameProperties = item;
                    state.TableManager.BeginUpdate(item,
                        (i) =>
                        {
                            // Nothing to do.
                        },
                        (s) =>
                        {
                            SafeDebug.LogError("Failed to update game properties after reading them. " + s);
                        });
                    return;
                }
            }
        }

        state.Logger.LogError("Failed to get the available guest spots for " + 
            "\"" + state.AutoReconnect.LastGameName + "\"" +
            " from the returned data.");
    }
    void OnReadGamePropertiesForUpdateFailed(MultiplayerState state, string errorDescription)
    {
        state.Logger.LogError("Failed to read the guest spots for " +
            "\"" + state.AutoReconnect.LastGameName + "\"" +
            " to update them. " + errorDescription);
    }

    ///<summary>Send data about the local account to the other players.</summary>
    public void SetPlayerCustomProperties(MultiplayerState state)
    {
        Hashtable map = new Hashtable();
        // Other clients read this as "Subscriptions" when computing guest spots. It is sent before
        // creating or joining so the master client sees it on arrival.
        map.Add("Subscriptions", state.Account.ActiveTubsCount);
        state.MultiplayerBehaviour.SetPlayerCustomProperties(map);
    }

    ///<summary>Grow the reconnection delay to the next power of 2 and schedule
    ///an automatic reconnect attempt after it.</summary>
    void SetUpAutomaticReconnection(MultiplayerState state)
    {
        SafeDebug.Log("MultiplayerInternal.SetUpAutomaticReconnection()");
        // The delay is in seconds and is multiplied by 1000 below because the interval is in
        // milliseconds. Clear, OnApplicationBegan, OnLoggedIn and a successful room connection
        // reset it to 0, which restarts the growth.
        state.AutoReconnect.DelaySeconds = MathUtil.NextPowerOf2GreaterThan(state.AutoReconnect.DelaySeconds);
        SafeDebug.Log("Automatically reconnecting with delay: " + state.AutoReconnect.DelaySeconds);
        state.TimeWrapper.NewInterval(state.AutoReconnect.DelaySeconds * 1000d,
            "multiplayerreconnect",
            () =>
            {
                ReconnectAutomatically(state);
            });
    }

    ///<summary>Save the necessary parameters for the next time we retry an automatic join.</summary>
    void SetUpAutomaticJoin(MultiplayerState state)
    {
        SafeDebug.Log("MultiplayerInternal.SetUpAutomaticJoin()");
        // Automatic joins retry once a second until 10 seconds have passed since
        // GameSearchStartTime, then all saved reconnect state is dropped. If GameSearchStartTime
        // is DateTime.MinValue, the window is already over, so this gives up at once.
        if (state.AutoReconnect.GameSearchStartTime.AddSeconds(10) >=
            state.TimeWrapper.UTCNow())
        { // Give the name later in case the user is switching intentionally.
            // This uses the same "multiplayerreconnect" key as SetUpAutomaticReconnection.
            // Cancelling that key therefore stops either kind of pending retry.
            state.TimeWrapper.NewInterval(1000d,
                "multiplayerreconnect",
                () =>
                {
                    JoinAutomatically(state);
                });
        }
        else
        { // Give up and forget all state; require the user to pick a lobby name again.
            state.AutoReconnect.GameSearchStartTime = DateTime.MinValue;
            state.AutoReconnect.LastGameName = null;
            state.AutoReconnect.LastGameConnectionTime = DateTime.MinValue;
            DeleteSavedGameReconnectInfo(state);
        }
    }

    #endregion
}
