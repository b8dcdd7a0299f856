// Stand-in for Photon's wire protocol (Photon3Unity3D's PhotonPeer and its serialization): the client side of the
// small framed TCP protocol spoken with the relay of the server stand-in (stubs/Server/PhotonRelay.cs).
// A frame is an int32 (little-endian) length, then that many bytes: one opcode byte and its fields (BinaryWriter
// encoding: strings are length-prefixed UTF-8). Property maps are an int count of (string key, int length, value bytes);
// the value bytes use the tagged value encoding below, which the relay keeps opaque (a lone tag 0 = null removes a key).
// RPC and serialize payloads are opaque to the relay too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;
using UnityEngine;

internal static class PhotonOp
{
    // Client -> relay.
    public const byte Hello = 1;            // string gameVersion
    public const byte JoinLobby = 2;        //
    public const byte CreateRoom = 3;       // string room, string playerName, props playerProps
    public const byte JoinRoom = 4;         // string room, string playerName, props playerProps
    public const byte LeaveRoom = 5;        //
    public const byte SetRoomProps = 6;     // props
    public const byte SetPlayerProps = 7;   // int actor, props
    public const byte Rpc = 8;              // int targetActor (0 = all others, -1 = all others and later joiners), int length, bytes
    public const int BufferedForOthers = -1; // Rpc's targetActor of a buffered RPC: the relay keeps it for players who join later
    public const byte Serialize = 9;        // int length, bytes (to all others)

    // Relay -> client.
    public const byte Welcome = 101;        //
    public const byte RoomList = 102;       // int n, n x (string name, int playerCount, int maxPlayers, props)
    public const byte JoinedLobby = 103;    //
    public const byte Joined = 104;         // bool created, string room, int maxPlayers, int actor, int master, props, int n, n x (int actor, string name, props)
    public const byte CreateFailed = 105;   // string message
    public const byte JoinFailed = 106;     // string message
    public const byte PlayerJoined = 107;   // int actor, string name, props
    public const byte PlayerLeft = 108;     // int actor, int master
    public const byte RoomProps = 109;      // props
    public const byte PlayerProps = 110;    // int actor, props
    public const byte RpcFrom = 111;        // int sender, int length, bytes
    public const byte SerializeFrom = 112;  // int sender, int length, bytes
    public const byte Left = 113;           //
}

// The tagged encoding of the values Photon can carry (PUN's set plus Unity's vectors), keeping their types.
internal static class PhotonCodec
{
    const byte TNull = 0, TByte = 1, TBool = 2, TShort = 3, TInt = 4, TLong = 5, TFloat = 6, TDouble = 7, TString = 8,
        TVector2 = 9, TVector3 = 10, TQuaternion = 11, THashtable = 12, TObjectArray = 13, TArray = 14, TPlayer = 15,
        TByteArray = 16;

    public static byte[] Encode(object value)
    {
        using (MemoryStream ms = new MemoryStream())
        using (BinaryWriter w = new BinaryWriter(ms))
        {
            WriteValue(w, value);
            w.Flush();
            return ms.ToArray();
        }
    }

    public static object Decode(byte[] bytes)
    {
        using (BinaryReader r = new BinaryReader(new MemoryStream(bytes)))
        {
            return ReadValue(r);
        }
    }

    public static void WriteValue(BinaryWriter w, object value)
    {
        if (value == null) { w.Write(TNull); return; }
        if (value is byte[])
        {
            byte[] bytes = (byte[])value;
            w.Write(TByteArray); w.Write(bytes.Length); w.Write(bytes);
            return;
        }
        if (value.GetType() == typeof(object[])) // Not "is": a string[] is an object[] too.
        {
            object[] items = (object[])value;
            w.Write(TObjectArray); w.Write(items.Length);
            foreach (object item in items) { WriteValue(w, item); }
            return;
        }
        if (value is Array)
        {
            Array array = (Array)value;
            if (array.Rank != 1) { throw new ArgumentException("cannot serialize(): " + value.GetType()); }
            w.Write(TArray); WriteType(w, value.GetType().GetElementType()); w.Write(array.Length);
            foreach (object item in array) { WriteValue(w, item); }
            return;
        }
        if (value is Hashtable)
        {
            Hashtable table = (Hashtable)value;
            w.Write(THashtable); w.Write(table.Count);
            foreach (KeyValuePair<object, object> pair in table) { WriteValue(w, pair.Key); WriteValue(w, pair.Value); }
            return;
        }
        if (value is PhotonPlayer) { w.Write(TPlayer); w.Write(((PhotonPlayer)value).ID); return; }
        if (value is byte) { w.Write(TByte); w.Write((byte)value); return; }
        if (value is bool) { w.Write(TBool); w.Write((bool)value); return; }
        if (value is short) { w.Write(TShort); w.Write((short)value); return; }
        if (value is int) { w.Write(TInt); w.Write((int)value); return; }
        if (value is long) { w.Write(TLong); w.Write((long)value); return; }
        if (value is float) { w.Write(TFloat); w.Write((float)value); return; }
        if (value is double) { w.Write(TDouble); w.Write((double)value); return; }
        if (value is string) { w.Write(TString); w.Write((string)value); return; }
        if (value is Vector2) { Vector2 v = (Vector2)value; w.Write(TVector2); w.Write(v.x); w.Write(v.y); return; }
        if (value is Vector3) { Vector3 v = (Vector3)value; w.Write(TVector3); w.Write(v.x); w.Write(v.y); w.Write(v.z); return; }
        if (value is Quaternion)
        {
            Quaternion q = (Quaternion)value;
            w.Write(TQuaternion); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w);
            return;
        }
        throw new ArgumentException("cannot serialize(): " + value.GetType());
    }

    public static object ReadValue(BinaryReader r)
    {
        byte tag = r.ReadByte();
        switch (tag)
        {
            case TNull: return null;
            case TByte: return r.ReadByte();
            case TBool: return r.ReadBoolean();
            case TShort: return r.ReadInt16();
            case TInt: return r.ReadInt32();
            case TLong: return r.ReadInt64();
            case TFloat: return r.ReadSingle();
            case TDouble: return r.ReadDouble();
            case TString: return r.ReadString();
            case TVector2: return new Vector2(r.ReadSingle(), r.ReadSingle());
            case TVector3: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            case TQuaternion: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            case TByteArray: return r.ReadBytes(r.ReadInt32());
            case TPlayer:
                {
                    int id = r.ReadInt32();
                    PhotonPlayer player = PhotonPlayer.Find(id);
                    return player != null ? player : new PhotonPlayer(id, string.Empty);
                }
            case THashtable:
                {
                    int count = r.ReadInt32();
                    Hashtable table = new Hashtable(count);
                    for (int i = 0; i < count; i++)
                    {
                        object key = ReadValue(r);
                        table[key] = ReadValue(r);
                    }
                    return table;
                }
            case TObjectArray:
                {
                    object[] items = new object[r.ReadInt32()];
                    for (int i = 0; i < items.Length; i++) { items[i] = ReadValue(r); }
                    return items;
                }
            case TArray:
                {
                    Type elementType = ReadType(r);
                    Array array = Array.CreateInstance(elementType, r.ReadInt32());
                    for (int i = 0; i < array.Length; i++) { array.SetValue(ReadValue(r), i); }
                    return array;
                }
        }
        throw new InvalidDataException("Unknown Photon value tag " + tag);
    }

    static void WriteType(BinaryWriter w, Type type)
    {
        if (type.IsArray && type != typeof(byte[]) && type != typeof(object[]))
        {
            w.Write(TArray); WriteType(w, type.GetElementType());
            return;
        }
        w.Write(TagOf(type));
    }

    static Type ReadType(BinaryReader r)
    {
        byte tag = r.ReadByte();
        if (tag == TArray)
        {
            return ReadType(r).MakeArrayType();
        }
        return TypeOf(tag);
    }

    static byte TagOf(Type type)
    {
        if (type == typeof(byte)) return TByte;
        if (type == typeof(bool)) return TBool;
        if (type == typeof(short)) return TShort;
        if (type == typeof(int)) return TInt;
        if (type == typeof(long)) return TLong;
        if (type == typeof(float)) return TFloat;
        if (type == typeof(double)) return TDouble;
        if (type == typeof(string)) return TString;
        if (type == typeof(Vector2)) return TVector2;
        if (type == typeof(Vector3)) return TVector3;
        if (type == typeof(Quaternion)) return TQuaternion;
        if (type == typeof(Hashtable)) return THashtable;
        if (type == typeof(object[])) return TObjectArray;
        if (type == typeof(byte[])) return TByteArray;
        if (type == typeof(PhotonPlayer)) return TPlayer;
        if (type == typeof(object)) return TNull;
        throw new ArgumentException("cannot serialize(): array of " + type);
    }

    static Type TypeOf(byte tag)
    {
        switch (tag)
        {
            case TByte: return typeof(byte);
            case TBool: return typeof(bool);
            case TShort: return typeof(short);
            case TInt: return typeof(int);
            case TLong: return typeof(long);
            case TFloat: return typeof(float);
            case TDouble: return typeof(double);
            case TString: return typeof(string);
            case TVector2: return typeof(Vector2);
            case TVector3: return typeof(Vector3);
            case TQuaternion: return typeof(Quaternion);
            case THashtable: return typeof(Hashtable);
            case TObjectArray: return typeof(object[]);
            case TByteArray: return typeof(byte[]);
            case TPlayer: return typeof(PhotonPlayer);
            case TNull: return typeof(object);
        }
        throw new InvalidDataException("Unknown Photon type tag " + tag);
    }

    // Property maps: string keys only (as PUN's SetCustomProperties), values encoded one by one so the relay can merge them.
    public static void WriteProperties(BinaryWriter w, Hashtable properties)
    {
        List<KeyValuePair<string, byte[]>> entries = new List<KeyValuePair<string, byte[]>>();
        if (properties != null)
        {
            foreach (KeyValuePair<object, object> pair in properties)
            {
                if (pair.Key is string)
                {
                    entries.Add(new KeyValuePair<string, byte[]>((string)pair.Key, Encode(pair.Value)));
                }
            }
        }
        w.Write(entries.Count);
        foreach (KeyValuePair<string, byte[]> entry in entries)
        {
            w.Write(entry.Key); w.Write(entry.Value.Length); w.Write(entry.Value);
        }
    }

    public static Hashtable ReadProperties(BinaryReader r)
    {
        int count = r.ReadInt32();
        Hashtable properties = new Hashtable(count);
        for (int i = 0; i < count; i++)
        {
            string key = r.ReadString();
            properties[key] = Decode(r.ReadBytes(r.ReadInt32()));
        }
        return properties;
    }
}

// One TCP connection to the relay: framed sends from the main thread, and a background reader thread.
internal sealed class PhotonConnection
{
    const int MaxFrame = 64 * 1024 * 1024;
    readonly TcpClient client;
    readonly NetworkStream stream;
    readonly object sendLock = new object();
    volatile bool closed;

    public PhotonConnection(TcpClient client)
    {
        this.client = client;
        client.NoDelay = true;
        stream = client.GetStream();
    }

    public void Send(byte op, Action<BinaryWriter> writeFields)
    {
        byte[] frame;
        using (MemoryStream ms = new MemoryStream())
        using (BinaryWriter w = new BinaryWriter(ms))
        {
            w.Write(0);
            w.Write(op);
            if (writeFields != null) { writeFields(w); }
            w.Flush();
            frame = ms.ToArray();
        }
        BitConverter.TryWriteBytes(new Span<byte>(frame, 0, 4), frame.Length - 4);
        if (!BitConverter.IsLittleEndian) { Array.Reverse(frame, 0, 4); }
        lock (sendLock)
        {
            if (closed) { return; }
            try
            {
                stream.Write(frame, 0, frame.Length);
            }
            catch (Exception e)
            {
                if (e is IOException || e is ObjectDisposedException || e is SocketException)
                {
                    Close(); // The reader thread then reports the lost connection.
                    return;
                }
                throw;
            }
        }
    }

    // onFrame gets each frame's body (opcode first); onLost once, with the cause, when the connection ends.
    public void StartReading(Action<byte[]> onFrame, Action<DisconnectCause> onLost)
    {
        Thread reader = new Thread(() =>
        {
            DisconnectCause cause = DisconnectCause.DisconnectByServer;
            try
            {
                while (true)
                {
                    byte[] header = ReadExactly(4);
                    if (header == null) { break; }
                    int length = header[0] | (header[1] << 8) | (header[2] << 16) | (header[3] << 24);
                    if (length < 1 || length > MaxFrame) { cause = DisconnectCause.InternalReceiveException; break; }
                    byte[] body = ReadExactly(length);
                    if (body == null) { break; }
                    onFrame(body);
                }
            }
            catch (Exception)
            {
                cause = DisconnectCause.InternalReceiveException;
            }
            Close();
            onLost(cause);
        });
        reader.IsBackground = true;
        reader.Name = "Photon relay reader";
        reader.Start();
    }

    byte[] ReadExactly(int count)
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

    public void Close()
    {
        closed = true;
        try { client.Close(); } catch (Exception) { }
    }
}
