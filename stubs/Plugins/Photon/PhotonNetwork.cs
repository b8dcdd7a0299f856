// Stand-in for PUN's PhotonNetwork (Photon Unity Networking 1.2x): the client's static entry. Instead of Photon Cloud
// it connects over TCP to the relay of the server stand-in (stubs/Server/PhotonRelay.cs) at VTT_PHOTON_RELAY
// (PhotonStandInSettings). A background thread reads the relay's messages into a queue; the hidden "PhotonMono"
// GameObject's PhotonHandler drains it on the main thread, where the state changes and PUN's callbacks
// (OnJoinedLobby, OnJoinedRoom, ...) are sent by name to every active MonoBehaviour, as PUN does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
    public const int MAX_VIEW_IDS = 1000;

    static PeerState state = PeerState.PeerCreated;
    static PhotonConnection connection;
    static int generation;
    static string gameVersion = string.Empty;
    static PhotonHandler handler;
    static readonly PhotonPlayer localPlayer = new PhotonPlayer(-1, string.Empty);
    static readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    static PhotonPlayer[] playerListCopy = new PhotonPlayer[0];
    static PhotonPlayer master;
    static Room currentRoom;
    static RoomInfo[] roomList = new RoomInfo[0];
    static int lastUsedViewSubId;
    static readonly HashSet<int> manuallyAllocatedViewIds = new HashSet<int>();
    static int sendRateValue = 20;
    static int sendRateOnSerializeValue = 10;
    static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

    // Work from the reader threads, tagged with the connection generation it belongs to.
    static readonly ConcurrentQueue<KeyValuePair<int, Action>> incoming = new ConcurrentQueue<KeyValuePair<int, Action>>();

    static PhotonNetwork()
    {
        players.Add(localPlayer);
        RebuildPlayerList();
    }

    #region Properties
    public static PeerState connectionStateDetailed
    {
        get { return state; }
    }

    public static Room room
    {
        get { return currentRoom; }
    }

    public static PhotonPlayer player
    {
        get { return localPlayer; }
    }

    public static bool isMasterClient
    {
        get { return master != null && master == localPlayer; }
    }

    // Everyone in the room, this client included (outside a room: this client only).
    public static PhotonPlayer[] playerList
    {
        get { return playerListCopy; }
    }

    public static int sendRate
    {
        get { return sendRateValue; }
        // Only stored: nothing in this stub reads it. PUN's setter also sets its handler's send
        // interval and lowers sendRateOnSerialize when that is higher than the new value.
        set { sendRateValue = value; }
    }

    public static int sendRateOnSerialize
    {
        get { return sendRateOnSerializeValue; }
        // Taken as given, with no check against sendRate, where PUN logs an error and clamps a
        // value above sendRate. RunViewUpdate treats 0 or less as one update per second.
        set { sendRateOnSerializeValue = value; }
    }
    #endregion

    #region Connection
    // Connects to the relay and then joins its lobby (as PUN with autoJoinLobby): OnConnectedToPhoton, OnJoinedLobby;
    // OnFailedToConnectToPhoton when the relay cannot be reached.
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (state != PeerState.PeerCreated && state != PeerState.Disconnected && state != PeerState.Uninitialized &&
            state != PeerState.Queued)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
            return false;
        }
        EnsureHandler();
        PhotonNetwork.gameVersion = gameVersion ?? string.Empty;
        string host;
        int port;
        PhotonStandInSettings.ReadRelay(out host, out port);
        int gen = ++generation;
        state = PeerState.Connecting;
        Thread connector = new Thread(() =>
        {
            TcpClient client = new TcpClient();
            try
            {
                client.Connect(host, port);
            }
            catch (Exception e)
            {
                client.Close();
                string reason = "Photon relay at " + host + ":" + port + " unreachable: " + e.Message;
                Enqueue(gen, () => OnTransportConnectFailed(reason));
                return;
            }
            PhotonConnection conn = new PhotonConnection(client);
            // Not generation-filtered, so that a connection finished after Disconnect() still gets closed.
            incoming.Enqueue(new KeyValuePair<int, Action>(-1, () => OnTransportConnected(conn, gen)));
            conn.StartReading(
                (frame) => { Enqueue(gen, () => HandleFrame(frame)); },
                (cause) => { Enqueue(gen, () => OnTransportLost(cause)); });
        });
        connector.IsBackground = true;
        connector.Name = "Photon relay connect";
        connector.Start();
        return true;
    }

    public static void Disconnect()
    {
        if (state == PeerState.Disconnected || state == PeerState.PeerCreated || state == PeerState.Uninitialized)
        {
            return;
        }
        int gen = ++generation;
        PhotonConnection conn = connection;
        connection = null;
        if (conn != null)
        {
            conn.Close();
        }
        LeftRoomCleanup();
        state = PeerState.Disconnected;
        Enqueue(gen, () => SendMonoMessage("OnDisconnectedFromPhoton"));
    }

    static void OnTransportConnectFailed(string reason)
    {
        Debug.LogWarning(reason);
        state = PeerState.Disconnected;
        SendMonoMessage("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
    }

    static void OnTransportConnected(PhotonConnection conn, int gen)
    {
        if (gen != generation)
        {
            conn.Close();
            return;
        }
        connection = conn;
        state = PeerState.Connected;
        SendMonoMessage("OnConnectedToPhoton");
        Send(PhotonOp.Hello, (w) => w.Write(gameVersion));
    }

    static void OnTransportLost(DisconnectCause cause)
    {
        connection = null;
        LeftRoomCleanup();
        state = PeerState.Disconnected;
        SendMonoMessage("OnConnectionFail", cause);
        SendMonoMessage("OnDisconnectedFromPhoton");
    }
    #endregion

    #region Rooms
    public static RoomInfo[] GetRoomList()
    {
        return roomList;
    }

    // OnCreatedRoom and OnJoinedRoom, or OnPhotonCreateRoomFailed when the name is taken.
    public static void CreateRoom(string roomName)
    {
        if (!ReadyForMatchmaking("CreateRoom"))
        {
            return;
        }
        state = PeerState.Joining;
        Send(PhotonOp.CreateRoom, (w) =>
        {
            w.Write(roomName ?? string.Empty);
            w.Write(localPlayer.name ?? string.Empty);
            PhotonCodec.WriteProperties(w, localPlayer.customProperties);
        });
    }

    // OnJoinedRoom, or OnPhotonJoinRoomFailed when there is no such room.
    public static void JoinRoom(string roomName)
    {
        if (!ReadyForMatchmaking("JoinRoom"))
        {
            return;
        }
        state = PeerState.Joining;
        Send(PhotonOp.JoinRoom, (w) =>
        {
            w.Write(roomName ?? string.Empty);
            w.Write(localPlayer.name ?? string.Empty);
            PhotonCodec.WriteProperties(w, localPlayer.customProperties);
        });
    }

    // OnLeftRoom, then back in the lobby (OnJoinedLobby).
    public static void LeaveRoom()
    {
        if (state != PeerState.Joined)
        {
            Debug.LogWarning("PhotonNetwork.LeaveRoom() not possible in state: " + state);
            return;
        }
        state = PeerState.Leaving;
        Send(PhotonOp.LeaveRoom, null);
    }

    static bool ReadyForMatchmaking(string what)
    {
        if (connection == null || (state != PeerState.JoinedLobby && state != PeerState.ConnectedToMaster))
        {
            Debug.LogError(what + " failed. Client is not on the master server or not yet ready to call operations. State: " + state);
            return false;
        }
        return true;
    }
    #endregion

    #region Views
    // A view ID owned by this player: actor ID * 1000 + a free sub ID, as PUN.
    public static int AllocateViewID()
    {
        int ownerIdOffset = localPlayer.ID * MAX_VIEW_IDS;
        HashSet<int> used = new HashSet<int>();
        foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
        {
            used.Add(view.viewID);
        }
        int newSubId = lastUsedViewSubId;
        for (int i = 1; i < MAX_VIEW_IDS; i++)
        {
            newSubId = (newSubId + 1) % MAX_VIEW_IDS;
            if (newSubId == 0)
            {
                continue;
            }
            int newViewId = newSubId + ownerIdOffset;
            if (!used.Contains(newViewId) && !manuallyAllocatedViewIds.Contains(newViewId))
            {
                lastUsedViewSubId = newSubId;
                manuallyAllocatedViewIds.Add(newViewId);
                return newViewId;
            }
        }
        throw new Exception(string.Format("AllocateViewID() failed. User {0} is out of subIds, as all viewIDs are used.", localPlayer.ID));
    }

    internal static void RPC(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
    {
        if (!CanSendRpc(methodName))
        {
            return;
        }
        parameters = parameters ?? new object[0];
        switch (target)
        {
            case PhotonTargets.All:
            case PhotonTargets.AllBuffered:
                SendRpc(view, methodName, target == PhotonTargets.AllBuffered ? PhotonOp.BufferedForOthers : 0, parameters);
                ExecuteRpc(localPlayer, view.viewID, methodName, Now(), parameters);
                break;
            case PhotonTargets.Others:
            case PhotonTargets.OthersBuffered:
                SendRpc(view, methodName, target == PhotonTargets.OthersBuffered ? PhotonOp.BufferedForOthers : 0, parameters);
                break;
            case PhotonTargets.MasterClient:
                if (isMasterClient)
                {
                    ExecuteRpc(localPlayer, view.viewID, methodName, Now(), parameters);
                }
                else if (master != null)
                {
                    SendRpc(view, methodName, master.ID, parameters);
                }
                break;
        }
    }

    internal static void RPC(PhotonView view, string methodName, PhotonPlayer targetPlayer, object[] parameters)
    {
        if (!CanSendRpc(methodName))
        {
            return;
        }
        if (targetPlayer == null)
        {
            Debug.LogError("RPC \"" + methodName + "\": the target player is null.");
            return;
        }
        parameters = parameters ?? new object[0];
        if (targetPlayer.ID == localPlayer.ID)
        {
            ExecuteRpc(localPlayer, view.viewID, methodName, Now(), parameters);
        }
        else
        {
            SendRpc(view, methodName, targetPlayer.ID, parameters);
        }
    }

    static bool CanSendRpc(string methodName)
    {
        if (currentRoom == null || connection == null)
        {
            Debug.LogWarning("Cannot send RPCs in Lobby or when not connected! RPC \"" + methodName + "\" dropped.");
            return false;
        }
        return true;
    }

    static void SendRpc(PhotonView view, string methodName, int targetActor, object[] parameters)
    {
        byte[] payload;
        using (MemoryStream ms = new MemoryStream())
        using (BinaryWriter w = new BinaryWriter(ms))
        {
            w.Write(view.viewID);
            w.Write(methodName);
            w.Write(Now());
            PhotonCodec.WriteValue(w, parameters);
            w.Flush();
            payload = ms.ToArray();
        }
        Send(PhotonOp.Rpc, (w) => { w.Write(targetActor); w.Write(payload.Length); w.Write(payload); });
    }

    // Calls the [RPC] method of that name on the behaviours of every view with that ID (PUN: the view's GameObject).
    static void ExecuteRpc(PhotonPlayer sender, int viewID, string methodName, double timestamp, object[] parameters)
    {
        bool foundView = false;
        bool foundMethod = false;
        foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
        {
            if (view.viewID != viewID)
            {
                continue;
            }
            foundView = true;
            PhotonMessageInfo info = new PhotonMessageInfo(sender, timestamp, view);
            foreach (UnityEngine.MonoBehaviour behaviour in view.GetComponents<UnityEngine.MonoBehaviour>())
            {
                // Methods are matched by name, [RPC] mark and parameter count only, and the first
                // one found is invoked. PUN also checks the argument types against the parameters,
                // so here an overload with the same count but other types can be picked and then
                // fail in Invoke with an ArgumentException.
                MethodInfo method = FindMethod(behaviour.GetType(), methodName, parameters.Length, true);
                if (method == null)
                {
                    continue;
                }
                foundMethod = true;
                object[] args = parameters;
                ParameterInfo[] declared = method.GetParameters();
                if (declared.Length == parameters.Length + 1)
                {
                    args = new object[parameters.Length + 1];
                    Array.Copy(parameters, args, parameters.Length);
                    args[parameters.Length] = info;
                }
                Invoke(behaviour, method, args);
            }
        }
        if (!foundView)
        {
            Debug.LogWarning("Received RPC \"" + methodName + "\" for viewID " + viewID + " but this PhotonView does not exist!");
        }
        else if (!foundMethod)
        {
            Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [RPC] attribute with " + parameters.Length + " parameters.");
        }
    }

    static double nextSerializeTime;

    // Runs OnPhotonSerializeView of the observed component of each view this client owns, at sendRateOnSerialize,
    // and sends its state to the others each time (as PUN's Unreliable mode), so a view that appears later gets it too.
    internal static void RunViewUpdate()
    {
        if (state != PeerState.Joined || connection == null || players.Count <= 1)
        {
            return;
        }
        double now = clock.Elapsed.TotalSeconds;
        if (now < nextSerializeTime)
        {
            return;
        }
        nextSerializeTime = now + 1.0 / Math.Max(1, sendRateOnSerializeValue);
        List<KeyValuePair<int, byte[]>> updates = new List<KeyValuePair<int, byte[]>>();
        foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
        {
            if (view.observed == null || !view.isMine)
            {
                continue;
            }
            PhotonStream stream = new PhotonStream(true, null);
            if (!CallSerialize(view, stream, new PhotonMessageInfo(localPlayer, Now(), view)) || stream.Count == 0)
            {
                continue;
            }
            updates.Add(new KeyValuePair<int, byte[]>(view.viewID, PhotonCodec.Encode(stream.ToArray())));
        }
        if (updates.Count == 0)
        {
            return;
        }
        byte[] payload;
        using (MemoryStream ms = new MemoryStream())
        using (BinaryWriter w = new BinaryWriter(ms))
        {
            w.Write(Now());
            w.Write(updates.Count);
            foreach (KeyValuePair<int, byte[]> update in updates)
            {
                w.Write(update.Key);
                w.Write(update.Value.Length);
                w.Write(update.Value);
            }
            w.Flush();
            payload = ms.ToArray();
        }
        Send(PhotonOp.Serialize, (w) => { w.Write(payload.Length); w.Write(payload); });
    }

    static bool CallSerialize(PhotonView view, PhotonStream stream, PhotonMessageInfo info)
    {
        // Only a component that declares OnPhotonSerializeView takes part. PUN also synchronizes
        // an observed Transform, Rigidbody or Animation by itself; here such a view sends and
        // receives nothing.
        MethodInfo method = FindMethod(view.observed.GetType(), "OnPhotonSerializeView", 2, false);
        if (method == null)
        {
            return false;
        }
        Invoke(view.observed, method, new object[] { stream, info });
        return true;
    }

    static void ReceiveSerialized(PhotonPlayer sender, byte[] payload)
    {
        Dictionary<int, object[]> byView = new Dictionary<int, object[]>();
        double timestamp;
        using (BinaryReader r = new BinaryReader(new MemoryStream(payload)))
        {
            timestamp = r.ReadDouble();
            int count = r.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int viewID = r.ReadInt32();
                byView[viewID] = (object[])PhotonCodec.Decode(r.ReadBytes(r.ReadInt32()));
            }
        }
        foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
        {
            object[] data;
            if (view.observed != null && byView.TryGetValue(view.viewID, out data))
            {
                CallSerialize(view, new PhotonStream(false, data), new PhotonMessageInfo(sender, timestamp, view));
            }
        }
    }

    #endregion

    #region Properties of rooms and players
    // As PUN's MergeStringKeys + StripKeysWithNullValues.
    internal static void MergeStringKeys(Hashtable target, Hashtable addHash)
    {
        foreach (KeyValuePair<object, object> pair in addHash)
        {
            if (!(pair.Key is string))
            {
                continue;
            }
            if (pair.Value == null)
            {
                target.Remove(pair.Key);
            }
            else
            {
                target[pair.Key] = pair.Value;
            }
        }
    }

    internal static void SendRoomProperties(Hashtable properties)
    {
        if (state == PeerState.Joined)
        {
            Send(PhotonOp.SetRoomProps, (w) => PhotonCodec.WriteProperties(w, properties));
        }
    }

    internal static void SendPlayerProperties(PhotonPlayer target, Hashtable properties)
    {
        if (state == PeerState.Joined && players.Contains(target))
        {
            Send(PhotonOp.SetPlayerProps, (w) => { w.Write(target.ID); PhotonCodec.WriteProperties(w, properties); });
        }
    }
    #endregion

    #region Relay messages (main thread)
    static void HandleFrame(byte[] frame)
    {
        using (BinaryReader r = new BinaryReader(new MemoryStream(frame)))
        {
            byte op = r.ReadByte();
            switch (op)
            {
                case PhotonOp.Welcome:
                    state = PeerState.Authenticated;
                    Send(PhotonOp.JoinLobby, null);
                    break;
                case PhotonOp.RoomList:
                    {
                        int count = r.ReadInt32();
                        RoomInfo[] rooms = new RoomInfo[count];
                        for (int i = 0; i < count; i++)
                        {
                            string name = r.ReadString();
                            int playerCount = r.ReadInt32();
                            int maxPlayers = r.ReadInt32();
                            rooms[i] = new RoomInfo(name, playerCount, maxPlayers, PhotonCodec.ReadProperties(r));
                        }
                        roomList = rooms;
                        SendMonoMessage("OnReceivedRoomListUpdate");
                    }
                    break;
                case PhotonOp.JoinedLobby:
                    state = PeerState.JoinedLobby;
                    SendMonoMessage("OnJoinedLobby");
                    break;
                case PhotonOp.CreateFailed:
                    state = PeerState.JoinedLobby;
                    Debug.LogWarning("CreateRoom failed: " + r.ReadString());
                    SendMonoMessage("OnPhotonCreateRoomFailed");
                    break;
                case PhotonOp.JoinFailed:
                    state = PeerState.JoinedLobby;
                    Debug.LogWarning("JoinRoom failed: " + r.ReadString());
                    SendMonoMessage("OnPhotonJoinRoomFailed");
                    break;
                case PhotonOp.Joined:
                    {
                        bool created = r.ReadBoolean();
                        string roomName = r.ReadString();
                        int maxPlayers = r.ReadInt32();
                        int actor = r.ReadInt32();
                        int masterId = r.ReadInt32();
                        Hashtable roomProperties = PhotonCodec.ReadProperties(r);
                        players.Clear();
                        localPlayer.ChangeID(actor);
                        int count = r.ReadInt32();
                        for (int i = 0; i < count; i++)
                        {
                            int id = r.ReadInt32();
                            string name = r.ReadString();
                            Hashtable props = PhotonCodec.ReadProperties(r);
                            if (id == actor)
                            {
                                players.Add(localPlayer);
                            }
                            else
                            {
                                PhotonPlayer other = new PhotonPlayer(id, name);
                                MergeStringKeys(other.customProperties, props);
                                players.Add(other);
                            }
                        }
                        if (!players.Contains(localPlayer))
                        {
                            players.Add(localPlayer);
                        }
                        RebuildPlayerList();
                        master = PhotonPlayer.Find(masterId);
                        currentRoom = new Room(roomName, maxPlayers, roomProperties);
                        state = PeerState.Joined;
                        if (created)
                        {
                            SendMonoMessage("OnCreatedRoom");
                        }
                        SendMonoMessage("OnJoinedRoom");
                    }
                    break;
                case PhotonOp.PlayerJoined:
                    {
                        PhotonPlayer newPlayer = new PhotonPlayer(r.ReadInt32(), r.ReadString());
                        MergeStringKeys(newPlayer.customProperties, PhotonCodec.ReadProperties(r));
                        players.Remove(newPlayer);
                        players.Add(newPlayer);
                        RebuildPlayerList();
                        SendMonoMessage("OnPhotonPlayerConnected", newPlayer);
                    }
                    break;
                case PhotonOp.PlayerLeft:
                    {
                        PhotonPlayer leaving = PhotonPlayer.Find(r.ReadInt32());
                        int masterId = r.ReadInt32();
                        if (leaving != null)
                        {
                            players.Remove(leaving);
                            RebuildPlayerList();
                        }
                        PhotonPlayer newMaster = PhotonPlayer.Find(masterId);
                        if (newMaster != master)
                        {
                            master = newMaster;
                            SendMonoMessage("OnMasterClientSwitched", newMaster);
                        }
                        if (leaving != null)
                        {
                            SendMonoMessage("OnPhotonPlayerDisconnected", leaving);
                        }
                    }
                    break;
                case PhotonOp.RoomProps:
                    {
                        Hashtable props = PhotonCodec.ReadProperties(r);
                        if (currentRoom != null)
                        {
                            MergeStringKeys(currentRoom.customProperties, props);
                            SendMonoMessage("OnPhotonCustomRoomPropertiesChanged");
                        }
                    }
                    break;
                case PhotonOp.PlayerProps:
                    {
                        PhotonPlayer target = PhotonPlayer.Find(r.ReadInt32());
                        Hashtable props = PhotonCodec.ReadProperties(r);
                        if (target != null)
                        {
                            MergeStringKeys(target.customProperties, props);
                            SendMonoMessage("OnPhotonPlayerPropertiesChanged", target);
                        }
                    }
                    break;
                case PhotonOp.RpcFrom:
                    {
                        PhotonPlayer sender = PhotonPlayer.Find(r.ReadInt32());
                        byte[] payload = r.ReadBytes(r.ReadInt32());
                        using (BinaryReader p = new BinaryReader(new MemoryStream(payload)))
                        {
                            int viewID = p.ReadInt32();
                            string methodName = p.ReadString();
                            double timestamp = p.ReadDouble();
                            object[] parameters = (object[])PhotonCodec.ReadValue(p);
                            if (currentRoom != null)
                            {
                                ExecuteRpc(sender, viewID, methodName, timestamp, parameters);
                            }
                        }
                    }
                    break;
                case PhotonOp.SerializeFrom:
                    {
                        PhotonPlayer sender = PhotonPlayer.Find(r.ReadInt32());
                        byte[] payload = r.ReadBytes(r.ReadInt32());
                        if (currentRoom != null)
                        {
                            ReceiveSerialized(sender, payload);
                        }
                    }
                    break;
                case PhotonOp.Left:
                    LeftRoomCleanup();
                    state = PeerState.ConnectedComingFromGameserver;
                    SendMonoMessage("OnLeftRoom");
                    Send(PhotonOp.JoinLobby, null);
                    break;
                default:
                    Debug.LogWarning("Unknown message from the Photon relay: " + op);
                    break;
            }
        }
    }

    static void LeftRoomCleanup()
    {
        currentRoom = null;
        master = null;
        players.Clear();
        localPlayer.ChangeID(-1);
        players.Add(localPlayer);
        RebuildPlayerList();
    }

    static void RebuildPlayerList()
    {
        playerListCopy = players.ToArray();
    }
    #endregion

    #region Main-thread plumbing
    static void Send(byte op, Action<BinaryWriter> writeFields)
    {
        PhotonConnection conn = connection;
        if (conn != null)
        {
            conn.Send(op, writeFields);
        }
    }

    static void Enqueue(int gen, Action action)
    {
        incoming.Enqueue(new KeyValuePair<int, Action>(gen, action));
    }

    // Called by PhotonHandler.Update on the main thread.
    internal static void DispatchIncoming()
    {
        KeyValuePair<int, Action> item;
        while (incoming.TryDequeue(out item))
        {
            if (item.Key != -1 && item.Key != generation)
            {
                continue;
            }
            try
            {
                item.Value();
            }
            catch (Exception e)
            {
                Debug.LogError("Photon: " + e);
            }
        }
    }

    /// <summary>
    /// Seconds on this process's own stopwatch, so the timestamps other clients put in RPCs and
    /// serialize messages are on their own clocks, not on a shared time base. In PUN,
    /// PhotonMessageInfo carries the server's time.
    /// </summary>
    static double Now()
    {
        return clock.Elapsed.TotalSeconds;
    }

    static void EnsureHandler()
    {
        // PUN builds its PhotonMono object once, in PhotonNetwork's static constructor. This stub
        // builds it only when ConnectUsingSettings is called, and again there if the previous one
        // was destroyed.
        if (handler == null || handler.destroyed)
        {
            GameObject go = new GameObject("PhotonMono");
            handler = go.AddComponent<PhotonHandler>();
        }
    }

    internal static void HandlerDestroyed(PhotonHandler destroyed)
    {
        if (handler == destroyed)
        {
            handler = null;
        }
    }

    // Sends a PUN callback by name to every active MonoBehaviour (public or private method); a method declared with no
    // parameter gets the call without the arguments, as Unity's SendMessage does.
    internal static void SendMonoMessage(string methodName, params object[] parameters)
    {
        foreach (UnityEngine.MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
        {
            if (behaviour == null)
            {
                continue;
            }
            MethodInfo method = FindMethod(behaviour.GetType(), methodName, parameters.Length, false);
            if (method == null)
            {
                method = FindMethod(behaviour.GetType(), methodName, 0, false);
                if (method == null)
                {
                    continue;
                }
                Invoke(behaviour, method, new object[0]);
            }
            else
            {
                Invoke(behaviour, method, parameters);
            }
        }
    }

    static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

    // The instance method of that name and parameter count (an RPC may also take a trailing PhotonMessageInfo),
    // public or not, declared by the type or a base type; rpcOnly: only methods marked [RPC].
    static MethodInfo FindMethod(Type type, string name, int parameterCount, bool rpcOnly)
    {
        string key = type.AssemblyQualifiedName + "|" + name + "|" + parameterCount + "|" + rpcOnly;
        MethodInfo found;
        if (methodCache.TryGetValue(key, out found))
        {
            return found;
        }
        for (Type t = type; t != null && found == null; t = t.BaseType)
        {
            foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (method.Name != name || method.IsGenericMethodDefinition)
                {
                    continue;
                }
                ParameterInfo[] declared = method.GetParameters();
                bool countMatches = declared.Length == parameterCount ||
                    (rpcOnly && declared.Length == parameterCount + 1 && declared[parameterCount].ParameterType == typeof(PhotonMessageInfo));
                if (countMatches && (!rpcOnly || HasRpcAttribute(method)))
                {
                    found = method;
                    break;
                }
            }
        }
        methodCache[key] = found;
        return found;
    }

    // Unity 4's [RPC] attribute (UnityEngine.RPC), recognized by name.
    static bool HasRpcAttribute(MethodInfo method)
    {
        foreach (object attribute in method.GetCustomAttributes(true))
        {
            string attributeName = attribute.GetType().Name;
            if (attributeName == "RPC" || attributeName == "RPCAttribute" || attributeName == "PunRPC")
            {
                return true;
            }
        }
        return false;
    }

    static void Invoke(object target, MethodInfo method, object[] args)
    {
        try
        {
            method.Invoke(target, args);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogError(method.DeclaringType + "." + method.Name + ": " + e.InnerException);
        }
        catch (ArgumentException e)
        {
            Debug.LogError(method.DeclaringType + "." + method.Name + " cannot take these arguments: " + e.Message);
        }
    }
    #endregion
}
