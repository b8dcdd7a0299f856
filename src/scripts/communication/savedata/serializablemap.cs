/*
 * SerializableMap records which map asset is on the board, its offset and size in grid squares,
 * and a display name, and converts them to and from a JSON dictionary. As with board pieces, Name
 * is held sanitizer-escaped in memory and written URI-escaped. The name JSONable writes is the
 * same string NameEscapedAsUriData returns. Reading goes key by key in a fixed order and stops at
 * the first failure.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using DraleVik;
using ZalraDor;

public class SerializableMap : IJSONable
{
    #region JSONKeys

    const string kAssetID = "assetid";
    const string kOffset  = "offset";
    const string kSize    = "size";
    const string kVersion = "version";
    const string kName    = "name";

    #endregion   //  JSONKeys

    const string DeserializationObjectName = "SerializableMap";

    public Guid AssetID;

    public Vector2 OffsetInSquares;

    public float SizeInSquares;

    public string Name;

    public int Version;

    #region lifecycle

    public SerializableMap()
    {
        AssetID = Guid.Empty;
        OffsetInSquares = Vector2.zero;
        // Matches MapAsset's default size of 81.92 squares.
        SizeInSquares = 81.92f;
        Name = string.Empty;
        Version = 1;
    }

    /// <summary>
    /// escapedName must be URI-escaped; it is unescaped and then sanitizer-escaped.
    /// Uri.UnescapeDataString throws ArgumentNullException for null.
    /// </summary>
    public SerializableMap(Vector2 offsetInSquares, float sizeInSquares, Guid assetID, string escapedName)
    {
        AssetID = assetID;
        OffsetInSquares = offsetInSquares;
        SizeInSquares = sizeInSquares;
        Version = 1;

        string unescapedName = Uri.UnescapeDataString(escapedName);
        Name = new TorvaTia.Sanitizer().EscapeUserInput(unescapedName);
    }

    #endregion    //  lifecycle
    #region IJSONable interface implementation

    public object JSONable(IJSONHelper jsonHelper)
    {
        Dictionary<string, object> jsonDict = new Dictionary<string, object>();
        jsonDict.Add(kAssetID, jsonHelper.JSONable(AssetID));
        jsonDict.Add(kOffset, jsonHelper.JSONable(OffsetInSquares));
        jsonDict.Add(kSize, SizeInSquares);
        jsonDict.Add(kVersion, Version);
        // Same conversion as NameEscapedAsUriData, done inline.
        jsonDict.Add(kName, Uri.EscapeDataString(new TorvaTia.Sanitizer().UnescapeUserInput(Name)));

        return jsonDict;
    }
    #endregion  //  IJSONable interface implementation
    #region helpers

    public string NameEscapedAsUriData()
    {
        string unescaped = new TorvaTia.Sanitizer().UnescapeUserInput(Name);
        return Uri.EscapeDataString(unescaped);
    }
    #endregion    //  helpers
    #region TryDeserialize

    /// <summary>
    /// Version is read, but it does not change which keys are read; all five are required. Fields
    /// read before a failing key keep their new values.
    /// </summary>
    public bool TryDeserialize(object jsonObject, IJSONHelper jsonHelper)
    {
        bool success = false;
        Dictionary<string, object> jsonDict = jsonObject as Dictionary<string, object>;
        if (jsonDict != null)
        {
            success = jsonHelper.DeserializeInt(jsonDict, DeserializationObjectName, kVersion, out Version);

            if (success)
            {
                success = jsonHelper.DeserializeGuid(jsonDict, kAssetID, out AssetID);
            }

            if (success)
            {
                success = jsonHelper.DeserializeVector2(jsonDict, kOffset, out OffsetInSquares);
            }

            if (success)
            {
                success = jsonHelper.DeserializeFloat(jsonDict, DeserializationObjectName, kSize, out SizeInSquares);
            }

            if (success)
            {
                string s;
                success = jsonHelper.DeserializeString(jsonDict, DeserializationObjectName, kName, out s);
                if (success)
                {
                    // Reverses the JSON form, giving the same in-memory form as the escapedName
                    // constructor.
                    string unescaped = Uri.UnescapeDataString(s);
                    Name = new TorvaTia.Sanitizer().EscapeUserInput(unescaped);
                }
            }
        }

        return success;
    }
    #endregion    //  TryDeserialize
}
