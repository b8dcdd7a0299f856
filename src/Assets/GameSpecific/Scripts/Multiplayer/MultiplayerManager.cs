/*
 * Wraps the Photon room behaviour and turns its callbacks into game-level events, status text and
 * guest-spot bookkeeping. The constructor subscribes to two sources. Room callbacks come straight
 * from IMultiplayerBehaviour, and join, connect and player events come from a MultiplayerInternal;
 * both are re-raised as this class's public events. A single MultiplayerState instance is shared
 * with MultiplayerInternal and is passed into each of its calls, and its ErrorDescription holds
 * the current user-facing error. Guest spots live in the room custom property
 * "GuestSpotsAvailable": it is seeded from the creator's subscriptions when the room is created
 * and recomputed by the master client from all players' subscriptions. Creating a room also starts
 * a repeating 60-second "gameelapsed" timer, which leaving the game or a connection failure
 * cancels.
 */
using System;
using System.Collections.Generic;

namespace TorvaTia
{
    public class MultiplayerManager
        : IMultiplayerInfo, IMultiplayerManager
    {
        /// <summary>
        /// Key of each player's subscription count in Photon player custom properties.
        /// SetPlayerCustomProperties writes it, and OnCreatedRoom and the master-client
        /// recalculation read it.
        /// </summary>
        private const string PlayerCustomPropertyKeySubscriptions = "Subscriptions";
        /// <summary>
        /// Room custom property key for the guest-spot count. MultiplayerState declares the same
        /// string, so both must change together.
        /// </summary>
        private const string RoomCustomPropertyKeyGuestSpotsAvailable = "GuestSpotsAvailable";
        private IGuidWrapper guidWrapper;
        private ZalraDor.ILogger logger;
        /// <summary>
        /// Starts as an empty item and is replaced only when OnInsertGamePropertiesSucceeded
        /// deserializes a returned record. SetAvailableGuestSpotsIfMasterClient updates whichever
        /// instance is current and sends it to the table manager.
        /// </summary>
        private DraleVik.GamePropertiesItem gameProperties = new DraleVik.GamePropertiesItem();
        private MobileServiceStringIDTable<DraleVik.GamePropertiesItem> gamePropertiesTable;
        private IMultiplayerBehaviour multiplayerBehaviour;
        private DraleVik.IMobileServiceTableManager tableManager;
        private ZalraDor.ITimeWrapper timeWrapper;
        /// <summary>
        /// Receives the shared state in its constructor and again on every call made from this
        /// class.
        /// </summary>
        private MultiplayerInternal multiplayerInt;
        /// <summary>
        /// Shared with MultiplayerInternal, so an ErrorDescription written here is what its IsError
        /// and IsTransitioning checks see.
        /// </summary>
        private MultiplayerState state;

        public event System.Action JoiningGame;
        public event System.Action CreatedGame;
        public event System.Action JoinedOthersGame;
        public event System.Action JoinedOwnGame;
        public event System.Action LeavingGame;
        public event System.Action<PhotonPlayer> PlayerConnected;
        public event System.Action PlayerDisconnected;
        public event System.Action ConnectionFailed;

        public MultiplayerManager(
            IAccountInfo accountInfo,
            IApplicationHelper ah,
            IAzureMobileServices ams,
            IGuidWrapper guidWrapper,
            ZalraDor.ILogger logger,
            IMultiplayerBehaviour multiplayerBehaviour,
            ZalraDor.IPlayerPrefsWrapper prefs,
            ISystemInfo systemInfo,
            DraleVik.IMobileServiceTableManager tableManager,
            ZalraDor.ITimeWrapper timeWrapper)
        {
            this.guidWrapper = guidWrapper;
            this.logger = logger;
            this.multiplayerBehaviour = multiplayerBehaviour;
            this.tableManager = tableManager;
            this.timeWrapper = timeWrapper;

            gamePropertiesTable = new MobileServiceStringIDTable<DraleVik.GamePropertiesItem>(logger);

            // Room-level callbacks from the behaviour are handled here directly. Game-level join,
            // connect and player events arrive instead through MultiplayerInternal, wired below.
            multiplayerBehaviour.CreatedRoom += OnCreatedRoom;
            multiplayerBehaviour.LeavingRoom += OnLeavingGame;
            multiplayerBehaviour.JoinedLobby += OnJoinedLobby;
            multiplayerBehaviour.ConnectionFail += OnConnectionFail;
            multiplayerBehaviour.CreateRoomFailed += OnCreateRoomFailed;
            multiplayerBehaviour.JoinRoomFailed += OnJoinRoomFailed;

            state = new MultiplayerState(
                accountInfo,
                ah,
                ams,
                logger,
                multiplayerBehaviour,
                prefs,
                systemInfo,
                tableManager,
                timeWrapper);

            multiplayerInt = new MultiplayerInternal(state);
            multiplayerInt.ConnectionFailed += OnConnectionFailed;
            multiplayerInt.JoinedOthersGame += OnJoinedOthersGame;
            multiplayerInt.JoinedOwnGame += OnJoinedOwnGame;
            multiplayerInt.JoiningGame += OnJoiningGame;
            multiplayerInt.PlayerConnected += OnPlayerConnected;
            multiplayerInt.PlayerDisconnected += OnPlayerDisconnected;

            // Must stay after state is assigned, because ClearError writes to state.
            ClearError();
        }

        public bool AmGM
        {
            // Decided by MultiplayerInternal from the shared state, not by the behaviour's
            // master-client flag.
            get { return multiplayerInt.AmGM(state); }
        }

        public PeerState ConnectionStateDetailed
        {
            get { return multiplayerBehaviour.ConnectionStateDetailed; }
        }

        public bool ConnectionStateIsChanging
        {
            get { return false; }
        }

        /// <summary>
        /// Maps each PeerState to user-facing text. States not listed, such as Queued, fall to the
        /// default branch and show the enum name as it stands.
        /// </summary>
        public string ConnectionStateMessage
        {
            get
            {
                string result = string.Empty;
                switch (multiplayerBehaviour.ConnectionStateDetailed)
                {
                    case PeerState.Uninitialized:
                        result = "Uninitialized.";
                        break;
                    case PeerState.PeerCreated:
                        result = "Available to connect.";
                        break;
                    case PeerState.Connecting:
                        result = "Connecting...";
                        break;
                    case PeerState.Connected:
                        result = "Connected...";
                        break;
                    case PeerState.Authenticated:
                        result = "Authenticated...";
                        break;
                    case PeerState.JoinedLobby:
                        result = "Ready to join a game.";
                        break;
                    case PeerState.DisconnectingFromMasterserver:
                        result = "Disconnecting from master server...";
                        break;
                    case PeerState.ConnectingToGameserver:
                        result = "Connecting to game server...";
                        break;
                    case PeerState.ConnectedToGameserver:
                        result = "Connected to game server...";
                        break;
                    case PeerState.Joining:
                        result = "Joining game...";
                        break;
                    case PeerState.Joined:
                        result = "Joined game.";
                        break;
                    case PeerState.Leaving:
                        result = "Leaving game...";
                        break;
                    case PeerState.DisconnectingFromGameserver:
                        result = "Disconnecting from game server...";
                        break;
                    case PeerState.ConnectingToMasterserver:
                        result = "Connecting to master server...";
                        break;
                    case PeerState.ConnectedComingFromGameserver:
                        result = "Connected, coming from game server...";
                        break;
                    case PeerState.QueuedComingFromGameserver:
                        result = "Queued, coming from game server...";
                        break;
                    case PeerState.Disconnecting:
                        result = "Disconnecting...";
                        break;
                    case PeerState.Disconnected:
                        // Disconnected is worded as ready to connect, because EnsureIsConnected
                        // calls Connect from this state.
                        result = "Ready to connect.";
                        break;
                    case PeerState.ConnectedToMaster:
                        result = "Connected without joining lobby.";
                        break;
                    default:
                        result = multiplayerBehaviour.ConnectionStateDetailed.ToString();
                        break;
                }
                return result;
            }
        }

        public string ErrorDescription
        {
            get { return state.ErrorDescription; }
        }

        public bool IsError
        {
            get { return multiplayerInt.IsError(state); }
        }

        public bool IsInGame
        {
            // True only in Joined. Transitional states such as Joining or Leaving count as not in
            // a game.
            get { return multiplayerBehaviour.ConnectionStateDetailed == PeerState.Joined; }
        }

        public bool IsMasterClient
        {
            get { return multiplayerBehaviour.IsMasterClient; }
        }

        public bool IsReadyToEnterAGame
        {
            // Only JoinedLobby counts as ready. ConnectedToMaster without a lobby does not.
            get { return multiplayerBehaviour.ConnectionStateDetailed == PeerState.JoinedLobby; }
        }

        public bool IsTransitioning
        {
            get { return multiplayerInt.IsTransitioning(state); }
        }

        public bool GameExists(string gameName)
        {
            return multiplayerBehaviour.RoomExists(gameName);
        }

        public string GameName
        {
            get { return multiplayerBehaviour.RoomName; }
        }

        public int GuestSpotsAvailableInCurrentGame
        {
            get
            {
                // May be null when there is no current room; the helper then yields 0.
                var roomProperties = multiplayerBehaviour.GetCustomPropertiesForCurrentRoom();
                int result;
                // The success flag is discarded, so a missing or unconvertible property reads as 0
                // spots. Callers that need to tell these apart should use
                // TryGetGuestSpotsAvailableInGame.
                this.TryGetGuestSpotsFromRoomProperties(roomProperties, out result);
                return result;
            }
        }

        public string SupplementaryStatusMessage { get; private set; }

        public bool TryGetGuestSpotsAvailableInGame(string gameName, out int guestSpots)
        {
            // A null table, for example for an unknown room, makes the helper return false with
            // guestSpots set to 0.
            ExitGames.Client.Photon.Hashtable roomProperties = multiplayerBehaviour.GetCustomPropertiesForRoom(gameName);
            return TryGetGuestSpotsFromRoomProperties(roomProperties, out guestSpots);
        }

        public void Connect()
        {
            // Clears any stale error and status text so a message from an earlier attempt does not
            // outlive a new attempt.
            ClearError();
            multiplayerBehaviour.Connect();
        }

        public void CreateGame(string gameName)
        {
            ClearError();
            multiplayerInt.CreateGame(gameName, state);
        }

        /// <summary>
        /// Success callback for inserting the game-properties record. It deserializes the returned
        /// dictionary into a fresh item. Only on success does it replace gameProperties and start
        /// room creation under the name from that record. On failure the previous gameProperties is
        /// kept, and the error and empty status text are set instead.
        /// </summary>
        private void OnInsertGamePropertiesSucceeded(Dictionary<string, object> item)
        {
            DraleVik.GamePropertiesItem gp = new DraleVik.GamePropertiesItem();
            gp.Init(logger);
            if (gp.Deserialize(item))
            {
                gameProperties = gp;
                SupplementaryStatusMessage = "Creating game...";
                // MultiplayerInternal is told about the game first, then the behaviour is asked to
                // create the room with the same name.
                multiplayerInt.CreateGame(gameProperties.Name, state);
                multiplayerBehaviour.CreateRoom(gameProperties.Name);
            }
            else
            {
                SupplementaryStatusMessage = string.Empty;
                state.ErrorDescription = "Deserialization error during set up of guest spots.";
            }
        }

        /// <summary>
        /// Clears the "Creating game..." status and leaves a user-facing error for the UI. The
        /// detailed text goes only to the log.
        /// </summary>
        private void OnInsertGamePropertiesFailed(string errorDescription)
        {
            logger.LogError("Failed to set guest spots before game creation. The error message.");
            SupplementaryStatusMessage = string.Empty;
            state.ErrorDescription = "Failed to set up guest spots for the game.";
        }

        public void JoinGame(string gameName, System.Action onNoSubscriptionAndNoAvailableGuestSpots)
        {
            // Unlike Connect and CreateGame, this does not clear an earlier error first. The
            // callback is handed to MultiplayerInternal together with the shared state.
            multiplayerInt.JoinGame(gameName, onNoSubscriptionAndNoAvailableGuestSpots, state);
        }

        public void LeaveGame()
        {
            // MultiplayerInternal updates its state before the behaviour leaves the room. The
            // timer is cancelled in OnLeavingGame when the behaviour raises LeavingRoom.
            multiplayerInt.LeaveGame(state);
            multiplayerBehaviour.LeaveRoom();
        }

        /// <summary>
        /// Resets both the error and the supplementary status. Called on construction, Connect,
        /// CreateGame and on entering the lobby.
        /// </summary>
        private void ClearError()
        {
            state.ErrorDescription = string.Empty;
            SupplementaryStatusMessage = string.Empty;
        }

        /// <summary>
        /// Only the master client recomputes guest spots, as max((sum of subscriptions + 1) -
        /// players, 0). For example, two players with 2 and 0 subscriptions give max(3 - 2, 0) = 1,
        /// and three players with 1, 0 and a missing value give max(2 - 3, 0) = 0. A player whose
        /// value is missing or not a boxed int still counts as a player but adds nothing.
        /// </summary>
        private void SetAvailableGuestSpotsIfMasterClient()
        {
            if (multiplayerBehaviour.IsMasterClient)
            {
                List<ExitGames.Client.Photon.Hashtable> playersProperties =
                    multiplayerBehaviour.GetCurrentRoomPlayersCustomProperties();
                int players = 0;
                int subscriptions = 0;
                foreach (ExitGames.Client.Photon.Hashtable pp in playersProperties)
                {
                    players++;
                    object subsObj = null;
                    if (pp.TryGetValue(PlayerCustomPropertyKeySubscriptions, out subsObj))
                    {
                        try
                        {
                            // A direct unbox, unlike the Convert.ToInt32 used by the Try helpers.
                            // A value boxed as long or short throws InvalidCastException here and
                            // contributes 0.
                            int s = (int)subsObj;
                            subscriptions += s;
                            ZalraDor.SafeDebug.Log("MultiplayerManager.SetAvailableGuestSpotsIfMasterClient() " + s);
                        }
                        catch (InvalidCastException)
                        {
                            ZalraDor.SafeDebug.LogError("Subscriptions was not an int.");
                        }
                    }
                    else
                    {
                        ZalraDor.SafeDebug.LogError("Player subscription number not found.");
                    }
                }
                int availableGuestSpots = Math.Max((subscriptions + 1) - players, 0);
                ZalraDor.SafeDebug.Log("Players: " + players + ", subs: " + subscriptions + ", guest spots: " + availableGuestSpots);
                ExitGames.Client.Photon.Hashtable roomProperties = new ExitGames.Client.Photon.Hashtable();
                // The count is first published to the room for all clients, then mirrored into
                // gameProperties and the table. Success of the table update is ignored and failure
                // is only logged.
                roomProperties.Add(RoomCustomPropertyKeyGuestSpotsAvailable, availableGuestSpots);
                multiplayerBehaviour.SetCurrentRoomCustomProperties(roomProperties);

                gameProperties.GuestSpotsAvailable = availableGuestSpots;
                tableManager.BeginUpdate(gameProperties, (Dictionary<string, object> response) => { }, (string e) => {
                    logger.LogError("Error setting gameproperies in db. " + e);
                });
            }
        }

        /// <summary>
        /// Runs every 60 seconds from the "gameelapsed" interval set up in OnCreatedRoom. Recording
        /// the duration is left to MultiplayerInternal.
        /// </summary>
        private void OnTimerGameElapsed()
        {
            multiplayerInt.RecordGameDurationAndSetTimer(state);
        }

        private void OnPlayerConnected(PhotonPlayer player)
        {
            if (PlayerConnected != null)
            {
                PlayerConnected(player);
            }
        }

        private void OnPlayerDisconnected()
        {
            if (PlayerDisconnected != null)
            {
                PlayerDisconnected();
            }
        }

        /// <summary>
        /// Seeds the new room's properties. Guest spots equal the creator's subscriptions, or 1
        /// when that property is missing or unconvertible, because subscriptions is overwritten
        /// only on a true return. This matches the master-client formula with one player: 2
        /// subscriptions give (2 + 1) - 1 = 2. The room also gets a creation time and a fresh game
        /// id, then CreatedGame is raised and the elapsed timer is started.
        /// </summary>
        private void OnCreatedRoom()
        {
            ZalraDor.SafeDebug.Log("MultiplayerManager.OnCreatedRoom()");
            ExitGames.Client.Photon.Hashtable playerProperties =
                multiplayerBehaviour.GetCustomPropertiesForPlayer();
            int subscriptions = 1;
            int subs;
            if (TryGetSubscriptionsFromPlayerProperties(playerProperties, out subs))
            {
                subscriptions = subs;
            }
            ExitGames.Client.Photon.Hashtable roomProperties =
                new ExitGames.Client.Photon.Hashtable();
            roomProperties.Add(RoomCustomPropertyKeyGuestSpotsAvailable, subscriptions);
            DateTime utcNow = timeWrapper.UTCNow();
            // ToUniversalTime leaves a Utc-kind value unchanged. The "o" format gives ISO 8601
            // round-trip text that sorts chronologically as a string.
            string sortableDate = string.Format("{0:o}", utcNow.ToUniversalTime());
            roomProperties.Add("createdat", sortableDate);
            Guid guid = guidWrapper.NewGuid();
            roomProperties.Add("gameid", guid.ToString());
            multiplayerBehaviour.SetCurrentRoomCustomProperties(roomProperties);

            if (CreatedGame != null)
            {
                ZalraDor.SafeDebug.Log("MultiplayerManager.OnCreatedRoom() calling CreatedGame()");
                CreatedGame();
            }
            // 60000 ms is one minute. The timer name must match the Cancel calls in OnLeavingGame
            // and OnConnectionFail and MultiplayerState.TimerNameGameElapsed.
            timeWrapper.NewInterval(60000d, "gameelapsed", () => OnTimerGameElapsed());
        }

        private void OnJoinedLobby()
        {
            // Reaching the lobby clears an error left from, for example, a failed join or create.
            ClearError();
        }

        private void OnJoiningGame()
        {
            if (JoiningGame != null)
            {
                JoiningGame();
            }
        }

        private void OnLeavingGame()
        {
            if (LeavingGame != null)
            {
                LeavingGame();
            }
            // Cancelled after LeavingGame subscribers have run, so no further duration ticks fire
            // once the room is left.
            timeWrapper.Cancel("gameelapsed");
        }

        /// <summary>
        /// Maps each DisconnectCause to a detailed log text and a short ErrorDescription for the
        /// user. Unlisted causes get generic wording. The elapsed timer is cancelled so durations
        /// stop when the connection is lost. The public ConnectionFailed event is not raised here;
        /// it comes from MultiplayerInternal.
        /// </summary>
        private void OnConnectionFail(DisconnectCause cause)
        {
            ZalraDor.SafeDebug.Log("MultiplayerManager.OnConnectionFail()");
            string errorCause = string.Empty;
            switch (cause)
            {
                case DisconnectCause.TimeoutDisconnect:
                    errorCause = "Timeout disconnect by client (which decided an ACK was missing for too long).";
                    state.ErrorDescription = "Disconnected by client because of timeout.";
                    break;
                case DisconnectCause.DisconnectByServerLogic:
                    {
                        errorCause = "Server actively disconnected this client. Possible cause: Server’s send buffer full (too much data for client).";
                        state.ErrorDescription = "Disconnected because there was too much data to send.";
                        break;
                    }
                case DisconnectCause.DisconnectByServer:
                    {
                        errorCause = "Timeout disconnect by server (which decided an ACK was missing for too long).";
                        state.ErrorDescription = "Disconnected by server because of timeout.";
                        break;
                    }
                case DisconnectCause.DisconnectByServerUserLimit:
                    {
                        errorCause = "Server actively disconnected this client. Possible cause: The server’s user limit was hit and client was forced to disconnect (on connect).";
                        state.ErrorDescription = "Disconnected because the maximum number of users has been reached.";
                        break;
                    }
                case DisconnectCause.Exception:
                    {
                        errorCause = "Some exception caused the connection to close.";
                        state.ErrorDescription = "Disconnected because an exception caused the connection to close.";
                        break;
                    }
                case DisconnectCause.ExceptionOnConnect:
                    {
                        errorCause = "Connection could not be established. Possible cause: Local server not running.";
                        state.ErrorDescription = "Connection could not be established.";
                        break;
                    }
                case DisconnectCause.InternalReceiveException:
                    {
                        errorCause = "Exception in the receive-loop. Possible cause: Socket failure.";
                        state.ErrorDescription = "Connection terminated by problem when receiving data.";
                        break;
                    }
                case DisconnectCause.InvalidRegion:
                    {
                        errorCause = "Authorization on the Photon Cloud failed because the app’s subscription does not allow to use a particular region’s server.";
                        state.ErrorDescription = "Disconnected because of no authorization for the region's server.";
                        break;
                    }
                case DisconnectCause.MaxCcuReached:
                    {
                        errorCause = "Authorization on the Photon Cloud failed because the concurrent users (CCU) limit of the app’s subscription is reached.";
                        state.ErrorDescription = "Disconnected because the maximum number of concurrent users has been reached.";
                        break;
                    }
                case DisconnectCause.SecurityExceptionOnConnect:
                    {
                        errorCause = "The security settings for client or server don’t allow a connection.";
                        state.ErrorDescription = "Connection prevented by security settings.";
                        break;
                    }
                default:
                    {
                        errorCause = "Disconnect cause not recognised.";
                        state.ErrorDescription = "Connection failed.";
                        break;
                    }
            }
            logger.LogError("Photon Connection Fail: " + errorCause);
            timeWrapper.Cancel("gameelapsed");
        }

        private void OnConnectionFailed()
        {
            if (ConnectionFailed != null)
            {
                ConnectionFailed();
            }
        }

        private void OnCreateRoomFailed()
        {
            // CreateRoomFailed carries no detail to this handler, so this one message is set for
            // every create failure.
            state.ErrorDescription = "Name already being used.";
        }

        private void OnJoinedOthersGame()
        {
            ZalraDor.SafeDebug.Log("MultiplayerManager.OnJoinedOthersGame()");
            SupplementaryStatusMessage = string.Empty;
            if (JoinedOthersGame != null)
            {
                JoinedOthersGame();
            }
        }

        private void OnJoinedOwnGame()
        {
            ZalraDor.SafeDebug.Log("MultiplayerManager.OnJoinedOwnGame()");
            SupplementaryStatusMessage = string.Empty;
            if (JoinedOwnGame != null)
            {
                JoinedOwnGame();
            }
        }

        private void OnJoinRoomFailed()
        {
            // As with create, every join failure gets this one message, and the status text is
            // cleared.
            state.ErrorDescription = "No game with this name.";
            SupplementaryStatusMessage = string.Empty;
        }

        /// <summary>
        /// Connects only from states with no live or pending connection: Disconnected, PeerCreated,
        /// Queued and Uninitialized. Every other state, including those mid-connection or in a
        /// game, is left alone so a second Connect is not started. Connect also clears the error.
        /// </summary>
        public void EnsureIsConnected()
        {
            switch (multiplayerBehaviour.ConnectionStateDetailed)
            {
                case PeerState.Disconnected:
                    Connect();
                    break;
                case PeerState.PeerCreated:
                    Connect();
                    break;
                case PeerState.Queued:
                    Connect();
                    break;
                case PeerState.Uninitialized:
                    Connect();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Publishes this player's subscription count under the key the master client sums in
        /// SetAvailableGuestSpotsIfMasterClient.
        /// </summary>
        private void SetPlayerCustomProperties(int subscriptions)
        {
            ExitGames.Client.Photon.Hashtable properties =
                new ExitGames.Client.Photon.Hashtable();
            properties.Add(PlayerCustomPropertyKeySubscriptions, subscriptions);
            multiplayerBehaviour.SetPlayerCustomProperties(properties);
        }

        /// <summary>
        /// Returns true only when the key is present and Convert.ToInt32 succeeds; guestSpots is 0
        /// in every other case. Convert.ToInt32 accepts any boxed numeric type and numeric strings,
        /// so "3" gives 3. A stored null converts to 0 and still returns true. Too-large or
        /// non-numeric values are caught and logged.
        /// </summary>
        private bool TryGetGuestSpotsFromRoomProperties(
            ExitGames.Client.Photon.Hashtable roomProperties,
            out int guestSpots)
        {
            guestSpots = 0;
            if (roomProperties != null)
            {
                object guestObj;
                if (roomProperties.TryGetValue(RoomCustomPropertyKeyGuestSpotsAvailable, out guestObj))
                {
                    try
                    {
                        guestSpots = Convert.ToInt32(guestObj);
                        return true;
                    }
                    catch (FormatException)
                    {
                        ZalraDor.SafeDebug.LogError("InvalidCastException when getting available guest spots from room.");
                    }
                    catch (InvalidCastException)
                    {
                        ZalraDor.SafeDebug.LogError("InvalidCastException when getting available guest spots from room.");
                    }
                    catch (OverflowException)
                    {
                        ZalraDor.SafeDebug.LogError("InvalidCastException when getting available guest spots from room.");
                    }
                }
                else
                {
                    ZalraDor.SafeDebug.LogError("Room did not have the GuestSpotsAvailable custom property.");
                }
            }
            return false;
        }

        /// <summary>
        /// Same rules as TryGetGuestSpotsFromRoomProperties, applied to a player's subscription
        /// count. OnCreatedRoom keeps its default of 1 when this returns false.
        /// </summary>
        private bool TryGetSubscriptionsFromPlayerProperties(
            ExitGames.Client.Photon.Hashtable playerProperties,
            out int subscriptions)
        {
            subscriptions = 0;
            if (playerProperties != null)
            {
                object subsObj;
                if (playerProperties.TryGetValue(PlayerCustomPropertyKeySubscriptions, out subsObj))
                {
                    try
                    {
                        subscriptions = Convert.ToInt32(subsObj);
                        return true;
                    }
                    catch (FormatException)
                    {
                        ZalraDor.SafeDebug.LogError("InvalidCastException when getting subscriptions from player.");
                    }
                    catch (InvalidCastException)
                    {
                        ZalraDor.SafeDebug.LogError("InvalidCastException when getting subscriptions from player.");
                    }
                    catch (OverflowException)
                    {
                        ZalraDor.SafeDebug.LogError("InvalidCastException when getting subscriptions from player.");
                    }
                }
                else
                {
                    ZalraDor.SafeDebug.LogError("Player did not have the Subscriptions custom property.");
                }
            }
            return false;
        }
    }
}
