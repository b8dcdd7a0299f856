/*
 * Wraps a camera so callers can enable it, place it, render on demand and read its render-target
 * texture.
 */
using UnityEngine;

namespace ZalraDor
{
    public interface ICameraWrapper
    {
        bool Enabled { set; }
        RenderTexture TargetTexture { get; }

        void Render();
        void SetPositionAndRotation(Vector3 position, Quaternion rotation);
    }
}
