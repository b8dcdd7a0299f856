using UnityEngine;
using System;
using ZalraDor;

/// <summary>
/// Internal state of MiniatureBehaviour
/// </summary>
public class MiniatureState
{
    #region Variables

    #endregion

    #region Constructors

    /// <summary>
    /// Position, Rotation and TopDown are not set here. Position defaults to the zero vector and
    /// Rotation to an all-zero quaternion, not identity.
    /// </summary>
    public MiniatureState(Guid guid, Guid assetID, int sizeCategory, eBoardPieceFormFactor preferredFormFactor, ILabelReactor labelReactor, IMiniatureFogOfWar miniFogOfWar)
    {
        AssetID = assetID;
        Guid = guid;
        SizeCategory = sizeCategory;
        PreferredFormFactor = preferredFormFactor;
        IsDark = false;
        Invisible = false;
        LabelColour = Color.white;
        LabelReactor = labelReactor;
        Locked = false;
        MiniatureFogOfWar = miniFogOfWar;
        MovedOthersMini = false;
    }
    #endregion

    #region Properties

    public Guid AssetID { get; private set; }

    /// <summary>
    /// Unique identifier
    /// </summary>
    public Guid Guid { get; private set; }

    /// <summary>
    /// Requested by a user that this mini should not be seen normally
    /// </summary>
    public bool Invisible { get; set; }

    /// <summary>
    /// Written only by MiniatureInternal's DisplayNormally and SetDark.
    /// </summary>
    public bool IsDark { get; set; }

    /// <summary>
    /// Stored undimmed. Dimming is applied when the colour is read.
    /// </summary>
    public Color32 LabelColour { get; set; }

    public ILabelReactor LabelReactor { get; private set; }

    public bool Locked { get; set; }

    public IMiniatureFogOfWar MiniatureFogOfWar { get; private set; }

    public bool MovedOthersMini { get; set; }

    public int SizeCategory { get; private set; }

    public eBoardPieceFormFactor PreferredFormFactor { get; private set; }

    public Vector3 Position { get; set; }

    public Quaternion Rotation { get; set; }

    /// <summary>
    /// In the form of top down or perspective, geometry exists in a different mode
    /// </summary>
    public bool TopDown { get; set; }
    #endregion
}
