// Stand-in for PUN's RoomInfo (a room as the lobby lists it) and Room (the room this client is in).
using ExitGames.Client.Photon;

public class RoomInfo
{
    protected string nameField;
    protected int playerCountField;
    protected int maxPlayersField;
    protected Hashtable customPropertiesField = new Hashtable();

    internal RoomInfo(string name, int playerCount, int maxPlayers, Hashtable properties)
    {
        nameField = name;
        playerCountField = playerCount;
        maxPlayersField = maxPlayers;
        if (properties != null)
        {
            customPropertiesField = properties;
        }
    }

    public string name
    {
        get { return nameField; }
    }

    public int playerCount
    {
        get { return playerCountField; }
    }

    public Hashtable customProperties
    {
        get { return customPropertiesField; }
    }

    public override string ToString()
    {
        return string.Format("Room: '{0}' {1}/{2} players", nameField, playerCount, maxPlayersField);
    }
}

public class Room : RoomInfo
{
    internal Room(string name, int maxPlayers, Hashtable properties) : base(name, 0, maxPlayers, properties)
    {
    }

    // Merges the string keys into the room's properties (a null value removes its key) and sends them to the relay,
    // which passes them on to the other players and to the lobby's room list.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null)
        {
            return;
        }
        PhotonNetwork.MergeStringKeys(customPropertiesField, propertiesToSet);
        if (PhotonNetwork.room == this)
        {
            PhotonNetwork.SendRoomProperties(propertiesToSet);
        }
    }
}
