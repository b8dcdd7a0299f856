/*
 * Wrapped GameObject with a settable position and an AddChild method for child transforms.
 */
using UnityEngine;

namespace ZalraDor
{
    public interface IGameObjectWrapper : IHasGameObjectWrapper
    {
        Vector3 Position { get; set; }
        void AddChild(Transform childTransform);
    }
}
