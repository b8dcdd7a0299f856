// Stand-in for PUN's PhotonPlayer: a player (actor) in the current room, with its custom properties. Equal by actor ID,
// so it works as a dictionary key, as in PUN.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    private int actorID;
    private readonly Hashtable properties = new Hashtable();

    public string name;

    internal PhotonPlayer(int actorID, string name)
    {
        this.actorID = actorID;
        this.name = name;
    }

    public int ID
    {
        get { return actorID; }
    }

    public Hashtable customProperties
    {
        get { return properties; }
    }

    // Merges the string keys into this player's properties (a null value removes its key) and, in a room,
    // sends them so that every player sees them.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null)
        {
            return;
        }
        PhotonNetwork.MergeStringKeys(properties, propertiesToSet);
        PhotonNetwork.SendPlayerProperties(this, propertiesToSet);
    }

    internal void ChangeID(int newID)
    {
        actorID = newID;
    }

    internal static PhotonPlayer Find(int ID)
    {
        foreach (PhotonPlayer player in PhotonNetwork.playerList)
        {
            if (player.ID == ID)
            {
                return player;
            }
        }
        return null;
    }

    public override bool Equals(object p)
    {
        PhotonPlayer other = p as PhotonPlayer;
        return other != null && other.ID == ID;
    }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return string.Format("#{0:00} '{1}'", ID, name);
    }
}
