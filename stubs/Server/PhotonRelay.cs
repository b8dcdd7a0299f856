// Stand-in for Photon Cloud (the master and game servers that PUN connects to): an in-memory relay on loopback that the
// Photon client stand-in (stubs/Plugins/Photon) talks to over TCP. It keeps the lobby's room list, rooms by name with
// their custom properties, the players (actors) of each room with theirs, the master client (the lowest actor number
// left), and forwards RPCs and serialized views between the game processes in a room.
// Protocol (see stubs/Plugins/Photon/PhotonProtocol.cs): frames of an int32 little-endian length and a body that
// starts with an opcode byte; strings as BinaryWriter writes them; property maps as an int count of
// (string key, int length, value bytes), the value bytes opaque except that a lone 0 (null) removes the key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ServerStandIn
{
    /// <summary>
    /// Runs a loopback TCP relay that plays the part of the Photon servers: an accept thread starts
    /// one reader thread per connection, and each reader takes length-prefixed frames and handles
    /// them under one shared lock, which guards the peer list, the rooms and every send. A room is
    /// made by the first create for its name, joined by name, and dropped when its last player
    /// leaves, and each change to the rooms sends a fresh room list to every peer in the lobby.
    /// </summary>
    public class PhotonRelay
    {
        // Client -> relay.
        const byte OpHello = 1, OpJoinLobby = 2, OpCreateRoom = 3, OpJoinRoom = 4, OpLeaveRoom = 5, OpSetRoomProps = 6,
            OpSetPlayerProps = 7, OpRpc = 8, OpSerialize = 9;
        // Relay -> client.
        const byte OpWelcome = 101, OpRoomList = 102, OpJoinedLobby = 103, OpJoined = 104, OpCreateFailed = 105,
            OpJoinFailed = 106, OpPlayerJoined = 107, OpPlayerLeft = 108, OpRoomProps = 109, OpPlayerProps = 110,
            OpRpcFrom = 111, OpSerializeFrom = 112, OpLeft = 113;
        // OpRpc's target actor of a buffered RPC (to all others, and kept for later joiners).
        const int RpcBufferedForOthers = -1;
        const int MaxFrame = 64 * 1024 * 1024;

        class Peer
        {
            public TcpClient Client;
            public NetworkStream Stream;
            public bool InLobby;
            public RelayRoom Room;
            public int Actor;
            public string Name = string.Empty;
            public Dictionary<string, byte[]> Properties = new Dictionary<string, byte[]>();
        }

        class RelayRoom
        {
            public string Name;
            public int MaxPlayers;
            public int NextActor = 1;
            public int Master;
            public Dictionary<string, byte[]> Properties = new Dictionary<string, byte[]>();
            public List<Peer> Peers = new List<Peer>();
            // Buffered RPCs (PUN's AllBuffered / OthersBuffered): sender actor and payload, sent in order to each player
            // who joins later; a player's buffered RPCs go when that player leaves (PUN's CleanupCacheOnLeave).
            public List<KeyValuePair<int, byte[]>> BufferedRpcs = new List<KeyValuePair<int, byte[]>>();
        }

        readonly int requestedPort;
        readonly object sync = new object();
        readonly List<Peer> peers = new List<Peer>();
        readonly Dictionary<string, RelayRoom> rooms = new Dictionary<string, RelayRoom>();
        TcpListener listener;
        volatile bool stopping;

        // port 0: a free port (see Port once started).
        public PhotonRelay(int port)
        {
            requestedPort = port;
        }

        public int Port { get; private set; }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, requestedPort);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Thread acceptor = new Thread(AcceptLoop);
            acceptor.IsBackground = true;
            acceptor.Name = "Photon relay accept";
            acceptor.Start();
        }

        public void Stop()
        {
            stopping = true;
            try { listener?.Stop(); } catch (Exception) { }
            lock (sync)
            {
                foreach (Peer peer in peers.ToArray())
                {
                    try { peer.Client.Close(); } catch (Exception) { }
                }
                peers.Clear();
                rooms.Clear();
            }
        }

        void AcceptLoop()
        {
            while (!stopping)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    if (stopping) { return; }
                    continue;
                }
                client.NoDelay = true;
                Peer peer = new Peer { Client = client, Stream = client.GetStream() };
                lock (sync)
                {
                    peers.Add(peer);
                }
                Thread reader = new Thread(() => ReadLoop(peer));
                reader.IsBackground = true;
                reader.Name = "Photon relay peer";
                reader.Start();
            }
        }

        void ReadLoop(Peer peer)
        {
            try
            {
                while (true)
                {
                    byte[] header = ReadExactly(peer.Stream, 4);
                    if (header == null) { break; }
                    int length = header[0] | (header[1] << 8) | (header[2] << 16) | (header[3] << 24);
                    if (length < 1 || length > MaxFrame) { break; }
                    byte[] body = ReadExactly(peer.Stream, length);
                    if (body == null) { break; }
                    lock (sync)
                    {
                        Handle(peer, body);
                    }
                }
            }
            catch (Exception e)
            {
                if (!stopping && !(e is IOException) && !(e is ObjectDisposedException))
                {
                    Console.Error.WriteLine("Photon relay: " + e.Message);
                }
            }
            lock (sync)
            {
                LeaveRoom(peer);
                peers.Remove(peer);
            }
            try { peer.Client.Close(); } catch (Exception) { }
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                int read = stream.Read(buffer, offset, count - offset);
                if (read <= 0) { return null; }
                offset += read;
            }
            return buffer;
        }

        // Under the lock.
        void Handle(Peer peer, byte[] body)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(body));
            byte op = r.ReadByte();
            switch (op)
            {
                case OpHello:
                    r.ReadString(); // The game version; every version meets in one lobby here.
                    Send(peer, OpWelcome, null);
                    break;
                case OpJoinLobby:
                    peer.InLobby = peer.Room == null;
                    if (peer.InLobby)
                    {
                        SendRoomList(peer);
                        Send(peer, OpJoinedLobby, null);
                    }
                    break;
                case OpCreateRoom:
                case OpJoinRoom:
                    {
                        string name = r.ReadString();
                        peer.Name = r.ReadString();
                        Dictionary<string, byte[]> props = ReadProperties(r);
                        if (peer.Room != null)
                        {
                            Send(peer, op == OpCreateRoom ? OpCreateFailed : OpJoinFailed, (w) => w.Write("Already in a room."));
                            break;
                        }
                        RelayRoom room;
                        rooms.TryGetValue(name, out room);
                        if (op == OpCreateRoom && room != null)
                        {
                            Send(peer, OpCreateFailed, (w) => w.Write("A game with the name \"" + name + "\" already exists."));
                            break;
                        }
                        if (op == OpJoinRoom && room == null)
                        {
                            Send(peer, OpJoinFailed, (w) => w.Write("Game \"" + name + "\" does not exist."));
                            break;
                        }
                        if (room == null)
                        {
                            // MaxPlayers is never set anywhere here, so it stays 0 and the full
                            // check below never turns anyone away; Photon Cloud takes the limit
                            // from the creator's room options and refuses joins once the room
                            // holds that many players.
                            room = new RelayRoom { Name = name };
                            rooms[name] = room;
                        }
                        else if (room.MaxPlayers > 0 && room.Peers.Count >= room.MaxPlayers)
                        {
                            Send(peer, OpJoinFailed, (w) => w.Write("Game \"" + name + "\" is full."));
                            break;
                        }
                        peer.Properties = new Dictionary<string, byte[]>();
                        Merge(peer.Properties, props);
                        peer.Actor = room.NextActor++;
                        peer.Room = room;
                        peer.InLobby = false;
                        room.Peers.Add(peer);
                        if (room.Master == 0)
                        {
                            room.Master = peer.Actor;
                        }
                        bool created = op == OpCreateRoom;
                        Send(peer, OpJoined, (w) =>
                        {
                            w.Write(created);
                            w.Write(room.Name);
                            w.Write(room.MaxPlayers);
                            w.Write(peer.Actor);
                            w.Write(room.Master);
                            WriteProperties(w, room.Properties);
                            w.Write(room.Peers.Count);
                            foreach (Peer member in room.Peers)
                            {
                                w.Write(member.Actor);
                                w.Write(member.Name);
                                WriteProperties(w, member.Properties);
                            }
                        });
                        foreach (KeyValuePair<int, byte[]> buffered in room.BufferedRpcs)
                        {
                            Send(peer, OpRpcFrom, (w) => { w.Write(buffered.Key); w.Write(buffered.Value.Length); w.Write(buffered.Value); });
                        }
                        foreach (Peer other in room.Peers)
                        {
                            if (other != peer)
                            {
                                Send(other, OpPlayerJoined, (w) => { w.Write(peer.Actor); w.Write(peer.Name); WriteProperties(w, peer.Properties); });
                            }
                        }
                        BroadcastRoomList();
                    }
                    break;
                case OpLeaveRoom:
                    if (peer.Room != null)
                    {
                        LeaveRoom(peer);
                        Send(peer, OpLeft, null);
                    }
                    break;
                case OpSetRoomProps:
                    {
                        Dictionary<string, byte[]> props = ReadProperties(r);
                        RelayRoom room = peer.Room;
                        if (room == null) { break; }
                        Merge(room.Properties, props);
                        foreach (Peer other in room.Peers)
                        {
                            if (other != peer)
                            {
                                Send(other, OpRoomProps, (w) => WriteProperties(w, props));
                            }
                        }
                        BroadcastRoomList();
                    }
                    break;
                case OpSetPlayerProps:
                    {
                        int actor = r.ReadInt32();
                        Dictionary<string, byte[]> props = ReadProperties(r);
                        RelayRoom room = peer.Room;
                        if (room == null) { break; }
                        Peer target = room.Peers.Find((p) => p.Actor == actor);
                        if (target == null) { break; }
                        Merge(target.Properties, props);
                        foreach (Peer other in room.Peers)
                        {
                            if (other != peer)
                            {
                                Send(other, OpPlayerProps, (w) => { w.Write(actor); WriteProperties(w, props); });
                            }
                        }
                    }
                    break;
                case OpRpc:
                    {
                        int targetActor = r.ReadInt32();
                        byte[] payload = r.ReadBytes(r.ReadInt32());
                        RelayRoom room = peer.Room;
                        if (room == null) { break; }
                        if (targetActor == RpcBufferedForOthers)
                        {
                            room.BufferedRpcs.Add(new KeyValuePair<int, byte[]>(peer.Actor, payload));
                        }
                        foreach (Peer other in room.Peers)
                        {
                            if (other != peer && (targetActor <= 0 || other.Actor == targetActor))
                            {
                                Send(other, OpRpcFrom, (w) => { w.Write(peer.Actor); w.Write(payload.Length); w.Write(payload); });
                            }
                        }
                    }
                    break;
                case OpSerialize:
                    {
                        byte[] payload = r.ReadBytes(r.ReadInt32());
                        RelayRoom room = peer.Room;
                        if (room == null) { break; }
                        foreach (Peer other in room.Peers)
                        {
                            if (other != peer)
                            {
                                Send(other, OpSerializeFrom, (w) => { w.Write(peer.Actor); w.Write(payload.Length); w.Write(payload); });
                            }
                        }
                    }
                    break;
                default:
                    Console.Error.WriteLine("Photon relay: unknown opcode " + op);
                    break;
            }
        }

        // Under the lock. The room closes when its last player leaves; the master passes to the lowest actor left.
        void LeaveRoom(Peer peer)
        {
            RelayRoom room = peer.Room;
            if (room == null) { return; }
            room.Peers.Remove(peer);
            peer.Room = null;
            int leftActor = peer.Actor;
            peer.Actor = 0;
            room.BufferedRpcs.RemoveAll((b) => b.Key == leftActor);
            if (room.Peers.Count == 0)
            {
                rooms.Remove(room.Name);
            }
            else
            {
                if (room.Master == leftActor)
                {
                    int lowest = int.MaxValue;
                    foreach (Peer member in room.Peers) { lowest = Math.Min(lowest, member.Actor); }
                    room.Master = lowest;
                }
                foreach (Peer member in room.Peers)
                {
                    Send(member, OpPlayerLeft, (w) => { w.Write(leftActor); w.Write(room.Master); });
                }
            }
            BroadcastRoomList();
        }

        void BroadcastRoomList()
        {
            foreach (Peer peer in peers)
            {
                if (peer.InLobby)
                {
                    SendRoomList(peer);
                }
            }
        }

        void SendRoomList(Peer peer)
        {
            Send(peer, OpRoomList, (w) =>
            {
                w.Write(rooms.Count);
                foreach (RelayRoom room in rooms.Values)
                {
                    w.Write(room.Name);
                    w.Write(room.Peers.Count);
                    w.Write(room.MaxPlayers);
                    // Every room property goes into the lobby list here, whereas Photon Cloud
                    // lists only the keys the creator marked as visible to the lobby.
                    WriteProperties(w, room.Properties);
                }
            });
        }

        static Dictionary<string, byte[]> ReadProperties(BinaryReader r)
        {
            int count = r.ReadInt32();
            Dictionary<string, byte[]> props = new Dictionary<string, byte[]>();
            for (int i = 0; i < count; i++)
            {
                string key = r.ReadString();
                props[key] = r.ReadBytes(r.ReadInt32());
            }
            return props;
        }

        static void WriteProperties(BinaryWriter w, Dictionary<string, byte[]> props)
        {
            w.Write(props.Count);
            foreach (KeyValuePair<string, byte[]> pair in props)
            {
                w.Write(pair.Key);
                w.Write(pair.Value.Length);
                w.Write(pair.Value);
            }
        }

        static void Merge(Dictionary<string, byte[]> target, Dictionary<string, byte[]> props)
        {
            foreach (KeyValuePair<string, byte[]> pair in props)
            {
                if (pair.Value.Length == 1 && pair.Value[0] == 0)
                {
                    target.Remove(pair.Key);
                }
                else
                {
                    target[pair.Key] = pair.Value;
                }
            }
        }

        static void Send(Peer peer, byte op, Action<BinaryWriter> writeFields)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(0);
            w.Write(op);
            writeFields?.Invoke(w);
            w.Flush();
            byte[] frame = ms.ToArray();
            int length = frame.Length - 4;
            frame[0] = (byte)length; frame[1] = (byte)(length >> 8); frame[2] = (byte)(length >> 16); frame[3] = (byte)(length >> 24);
            try
            {
                peer.Stream.Write(frame, 0, frame.Length);
            }
            catch (Exception)
            {
                try { peer.Client.Close(); } catch (Exception) { } // Its reader thread then removes it.
            }
        }
    }
}
