/*
 * Hands out view IDs through AllocateViewID.
 */
namespace ZalraDor
{
    public interface IPhotonNetworkWrapper
    {
        int AllocateViewID();
    }
}
