/*
 * Exposes InGame as a read-only multiplayer flag.
 */
namespace ZalraDor
{
    public interface IMultiplayerCoreInfo
    {
        bool InGame { get; }
    }
}
