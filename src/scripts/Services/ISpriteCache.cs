/*
 * Looks up a sprite by path, with a bool telling whether one was found.
 */
using UnityEngine;

namespace ZalraDor
{
    public interface ISpriteCache
    {
        bool TryGetSprite(string path, out Sprite sprite);
    }
}
