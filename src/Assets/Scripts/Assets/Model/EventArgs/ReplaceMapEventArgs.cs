/*
 * Event data for replacing a map asset, holding its ID, escaped name, offset and size, all
 * read-only after construction.
 */
using System;
using UnityEngine;

public class ReplaceMapEventArgs : EventArgs
{
    private Guid assetID;
    /// <summary>
    /// Unity's implicit conversion stores the Vector2 offset here with z set to 0, and Offset
    /// converts it back by dropping z.
    /// </summary>
    private Vector3 offset;
    private float size;

    public ReplaceMapEventArgs(Guid assetID, Vector2 offset, float size, string escapedName)
    {
        this.assetID = assetID;
        this.EscapedName = escapedName;
        this.offset = offset;
        this.size = size;
    }

    public Guid AssetID { get { return assetID; } }
    public string EscapedName { get; private set; }
    public Vector2 Offset { get { return (Vector2)offset; } }
    public float Size { get { return size; } }
}
