/*
 * MapAsset describes a map image for the asset-storage base type: its fixed texture sizes, folder
 * and store file names, and its placement on a grid. The default constructor gives a square grid,
 * no offset and a size of 81.92 squares, the same default size SerializableMap uses.
 */
using System;

using UnityEngine;

using DraleVik;
using DraleVik.UI;

using ZalraDor;

public class MapAsset : TorvaTia.AssetBase
{
    public MapAsset()
    {
        GridType = eGridType.Square;
        OffsetInSquares = Vector2.zero;
        SizeInSquares = 81.92f;
    }

    /// <summary>
    /// The ID string is parsed first, so new Guid throws FormatException for a malformed string and
    /// ArgumentNullException for null before any property is set.
    /// </summary>
    public MapAsset(string textureName, string sanitizedFriendlyName, float sizeInSqures, Vector2 offsetInSquares, string assetIDString)
    {
        AssetID = new Guid(assetIDString);
        FriendlyName = sanitizedFriendlyName;
        GridType = eGridType.Square;
        OffsetInSquares = offsetInSquares;
        SizeInSquares = sizeInSqures;
        TextureName = textureName;
    }

    public override string IncludedThumbnailSmallFileNameSuffix
    {
        get
        {
            return "128";
        }
    }

    public override string IncludedThumbnailMediumFileNameSuffix
    {
        get
        {
            return "256";
        }
    }
    public override int TextureMediumSize
    {
        get
        {
            // 2048 is exactly twice 1024, the even division UserAssetCollection needs when it
            // copies a medium map's pixels into a small texture.
            return 2048;
        }
    }
    public override int TextureSmallSize
    {
        get
        {
            return 1024;
        }
    }
    public ZalraDor.eGridType GridType
    {
        get;
        set;
    }

    public UnityEngine.Vector2 OffsetInSquares { get; set; }

    public float SizeInSquares { get; set; }

    #region AssetBase

    public override string DownloadedStoreFileName
    {
        get
        {
            return "DownloadedMaps.xml";
        }
    }

    public override string ResourcesFolder
    {
        get
        {
            return "Maps";
        }
    }

    public override string StoreFolder
    {
        get
        {
            return "Maps";
        }
    }

    public override string UserStoreFileName
    {
        get
        {
            return "UserMaps.xml";
        }
    }

    public override string UserStoreBackupFileName
    {
        get
        {
            return "UserMapsBackup.xml";
        }
    }

    #endregion   //  AssetBase
}
