/*
 * Miniature behaviour that is initialised with its state and engine, takes a texture with a
 * silhouette mesh or clears its textures, and switches to top-down mode.
 */
using UnityEngine;

namespace TorvaTia
{
    public interface IMiniatureIsolatedBehaviour
    {
        MiniatureState State { get; set; }
        void Init(MiniatureState state, MiniatureEngine miniatureEngine);
        void ClearTextures();
        void UpdateTexture(Texture2D texture, Mesh silhouetteMesh);
        void PutInTopDownMode();
    }
}
