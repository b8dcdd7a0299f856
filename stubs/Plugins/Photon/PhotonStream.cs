// Stand-in for PUN's PhotonStream (what OnPhotonSerializeView writes on the owner and reads on the others) and
// PhotonMessageInfo (who sent an RPC or a serialized view, and when).
using System.Collections.Generic;
using UnityEngine;

public class PhotonStream
{
    private readonly bool write;
    private readonly List<object> data;
    private int currentItem;

    internal PhotonStream(bool write, object[] incomingData)
    {
        this.write = write;
        data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public bool isWriting
    {
        get { return write; }
    }

    internal int Count
    {
        get { return data.Count; }
    }

    public void SendNext(object obj)
    {
        if (!write)
        {
            Debug.LogError("Error: you cannot write/send to a stream that is in read-mode");
            return;
        }
        data.Add(obj);
    }

    // Reading past the end throws ArgumentOutOfRangeException, as PUN's list does (the game relies on it).
    public object ReceiveNext()
    {
        if (write)
        {
            Debug.LogError("Error: you cannot read this stream that you are writing!");
            return null;
        }
        object obj = data[currentItem];
        currentItem++;
        return obj;
    }

    internal object[] ToArray()
    {
        return data.ToArray();
    }
}

public class PhotonMessageInfo
{
    private readonly double time;
    public PhotonPlayer sender;
    public PhotonView photonView;

    internal PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
    {
        sender = player;
        time = timestamp;
        photonView = view;
    }

    public double timestamp
    {
        get { return time; }
    }

    public override string ToString()
    {
        return string.Format("[PhotonMessageInfo: player='{1}' timestamp={0}]", timestamp, sender);
    }
}
