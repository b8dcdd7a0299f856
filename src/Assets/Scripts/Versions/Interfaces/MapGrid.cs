/*
 * Holds a map grid square's gridded flag, position and visibility as plain properties with no
 * scene object behind it, so GameObject and AddChild throw NotSupportedException.
 */
using UnityEngine;

public class MapGrid : IMapGrid
{
    public MapGrid()
    {
        Gridded = false;
        Position = Vector3.zero;
        Visible = false;
    }

    public MapGrid(bool gridded, Vector3 position, bool visible)
    {
        Gridded = gridded;
        Position = position;
        Visible = visible;
    }
    public bool Gridded { get; set; }
    public bool Visible { get; set; }

    #region IGameObjectWrapper Members

    /// <summary>
    /// Throws on every read, so code handed this IMapGrid must not reach for its GameObject.
    /// </summary>
    public GameObject GameObject
    {
        get { throw new System.NotSupportedException(); }
    }

    #endregion

    #region IGameObjectWrapper Members


    public Vector3 Position { get; set; }

    #endregion

    #region IGameObjectWrapper Members


    public void AddChild(Transform childTransform)
    {
        throw new System.NotSupportedException();
    }

    #endregion

}
