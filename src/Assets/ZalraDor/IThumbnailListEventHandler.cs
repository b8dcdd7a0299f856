/*
 * Receives presses on thumbnail list items by asset ID; alternate presses also carry the input
 * point.
 */
using System;
using UnityEngine;

namespace ZalraDor
{
    public interface IThumbnailListEventHandler
    {
        void OnListItemAlternatePressed(Guid assetID, Vector2 inputPoint);
        void OnListItemPressed(Guid assetID);
    }
}
