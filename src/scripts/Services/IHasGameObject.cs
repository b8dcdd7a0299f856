/*
 * Exposes the Unity GameObject that a wrapper holds.
 */
namespace ZalraDor
{
    public interface IHasGameObjectWrapper
    {
        UnityEngine.GameObject GameObject { get; }
    }
}
