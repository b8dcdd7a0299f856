/*
 * Passes PhotonNetwork's current room and view ID allocation straight through, behind two wrapper
 * interfaces.
 */
namespace ZalraDor
{
public class PhotonNetworkWrapper
    : TorvaTia.IPhotonNetworkWrapper, IPhotonNetworkWrapper
{
    public PhotonNetworkWrapper()
    {
    }

    public Room room
    {
        get { return PhotonNetwork.room; }
    }

    public int AllocateViewID()
    {
        return PhotonNetwork.AllocateViewID();
    }
}
}
