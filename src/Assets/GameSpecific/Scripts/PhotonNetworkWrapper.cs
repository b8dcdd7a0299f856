namespace ZalraDor
{
    public class PhotonNetworkWrapper
        : IPhotonNetworkWrapper
    {
        public PhotonNetworkWrapper()
        {
        }

        public int AllocateViewID()
        {
            return PhotonNetwork.AllocateViewID();
        }
    }
}
