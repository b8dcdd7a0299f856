/*
 * Exposes the current Room through a lowercase room property; it is separate from ZalraDor's
 * interface of the same name.
 */
namespace TorvaTia
{
    public interface IPhotonNetworkWrapper
    {
        Room room { get; }
    }
}
