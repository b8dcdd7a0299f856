/*
 * PortraitAsset describes a miniature's portrait image for the asset-storage system. It supplies
 * per-type folders, store file names and 512/256 texture sizes, plus the model, form factor and
 * size category used to place it on the board. Both constructors set the same defaults: an empty
 * model, a rounded full-height card model type and the card form factor. They differ only in the
 * identity, name, texture and size category values the second one accepts.
 */
using System;
using UnityEngine;

using DraleVik.UI;

/// <summary>
/// Basic portrait asset intended for placement to the store system. It has a model type, and a preferred
/// form factor.
/// </summary>
public class PortraitAsset : TorvaTia.AssetBase
{
    #region defaults
    public PortraitAsset()
    {
        Model = string.Empty;
        ModelType = eMiniatureModelType.RoundedCardFullHeight;
        PreferredFormFactor = eBoardPieceFormFactor.Card;
        SizeCategory = 1;
    }

    public PortraitAsset(string textureName, 
                         string sanitizedFriendlyName, 
                         int sizeCategory,
                         string assetIDString)
    {
        // Parsed first, so a malformed or null ID string throws before any property is assigned.
        AssetID = new Guid(assetIDString);
        FriendlyName = sanitizedFriendlyName;
        Model = string.Empty;
        ModelType = eMiniatureModelType.RoundedCardFullHeight;
        PreferredFormFactor = eBoardPieceFormFactor.Card;
        SizeCategory = sizeCategory;
        TextureName = textureName;
    }
    #endregion    //  defaults
    #region AssetBase

    /// <summary>
    /// The suffix matches the 512 medium size set below.
    /// </summary>
    public override string IncludedTextureSuffix
    {
        get
        {
            return "512x512";
        }
    }
    /// <summary>
    /// 512 divides evenly by the 256 small size, as UserAssetCollection expects when it downsizes a
    /// medium texture.
    /// </summary>
    public override int TextureMediumSize
    {
        get
        {
            return 512;
        }
    }

    public override int TextureSmallSize
    {
        get
        {
            return 256;
        }
    }
    public string Model { get; set; }

    public eMiniatureModelType ModelType { get; set; }

    public eBoardPieceFormFactor PreferredFormFactor { get; set; }

    public int SizeCategory { get; set; }

    public override string DownloadedStoreFileName
    {
        get
        {
            return "DownloadedPortraits.xml";
        }
    }

    public override string ResourcesFolder
    {
        get
        {
            return "Portraits";
        }
    }

    public override string StoreFolder
    {
        get
        {
            return "Portraits";
        }
    }

    public override string UserStoreFileName
    {
        get
        {
            return "UserPortraits.xml";
        }
    }

    public override string UserStoreBackupFileName
    {
        get
        {
            return "UserPortraitsBackup.xml";
        }
    }
    #endregion    //  AssetBase
}
