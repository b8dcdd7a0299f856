/*
 * Holds a map grid's position and visibility, copied from an IMapGrid when that constructor is
 * used, with a fixed version of 1.
 */
using System;

/// <summary>
/// Map grid serialized for compatibility.
/// </summary>
public class SerializableMapGrid
{
    public int Version = 1;
    public UnityEngine.Vector3 Position = UnityEngine.Vector3.zero;
    public bool Visible = true;

    public SerializableMapGrid()
    { }

    public SerializableMapGrid(IMapGrid gridSquare)
    {
        this.Version = 1;
        this.Position = gridSquare.Position;
        this.Visible = gridSquare.Visible;
    }
}
