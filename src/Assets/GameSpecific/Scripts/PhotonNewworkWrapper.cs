public class PhotonNewworkWrapper
    : TorvaTia.IPhotonNetworkWrapper
{
    public PhotonNewworkWrapper()
    {
    }

    public Room room
    {
        get { return PhotonNetwork.room; }
    }
}
