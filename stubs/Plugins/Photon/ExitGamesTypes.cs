// Stand-in for ExitGames' Photon3Unity3D library types that the game names: ExitGames.Client.Photon.Hashtable
// (Photon's property map: a Dictionary<object, object> whose indexer answers null for a missing key) and
// ExitGames.Client.Photon.PeerState (the detailed connection state of old PUN 1.2x, all 20 values in PUN's order).
using System.Collections.Generic;
using System.Text;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable()
        {
        }

        public Hashtable(int x) : base(x)
        {
        }

        public new object this[object key]
        {
            get
            {
                object value;
                base.TryGetValue(key, out value);
                return value;
            }
            set
            {
                base[key] = value;
            }
        }

        // As Photon's SupportClass.DictionaryToString: {(System.String)key=(System.Int32)value, ...}
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("{");
            bool first = true;
            foreach (KeyValuePair<object, object> pair in this)
            {
                if (!first)
                {
                    sb.Append(", ");
                }
                first = false;
                sb.Append('(').Append(pair.Key == null ? "null" : pair.Key.GetType().ToString()).Append(')').Append(pair.Key);
                sb.Append("=(").Append(pair.Value == null ? "null" : pair.Value.GetType().ToString()).Append(')').Append(pair.Value);
            }
            return sb.Append('}').ToString();
        }
    }

    public enum PeerState
    {
        Uninitialized,
        PeerCreated,
        Connecting,
        Connected,
        Queued,
        Authenticated,
        JoinedLobby,
        DisconnectingFromMasterserver,
        ConnectingToGameserver,
        ConnectedToGameserver,
        Joining,
        Joined,
        Leaving,
        DisconnectingFromGameserver,
        ConnectingToMasterserver,
        ConnectedComingFromGameserver,
        QueuedComingFromGameserver,
        Disconnecting,
        Disconnected,
        ConnectedToMaster
    }
}
