/*
 * Multiplayer label updates keyed by Guid: add, change text and colour, remove, and a Moved
 * notice.
 */
using System;
using UnityEngine;

namespace ZalraDor
{
    public interface ILabelMultiplayer
    {
        void Add(Guid itemID);
        void Change(Guid guid, string text, Color32 colour);
        void Moved();
        void Remove(Guid guid);
    }
}
