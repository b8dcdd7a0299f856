/*
 * SRect and SRegions hold rectangular areas and 3D positions as plain fields and convert them to
 * and from JSON dictionaries. SRegions copies a Regions value by wrapping each area in an SRect
 * and copying each position. JSONable nests each SRect's dictionary and each position's JSON in
 * lists, and TryDeserialize rebuilds both lists from scratch. A JSON array is accepted only if it
 * arrives as a List<object>.
 */
using UnityEngine;
using System.Collections.Generic;

using ZalraDor;

/// <summary>
/// Stores a rectangle as its minimum corner plus its size. For example, Rect(2, 3, 4, 5) gives xMin
/// 2, yMin 3, width 4 and height 5, and Rect returns the same rectangle.
/// </summary>
public class SRect : IJSONable
{
    #region JSONKeys

    const string kXMin     = "xmin";
    const string kYMin     = "ymin";
    const string kWidth    = "width";
    const string kHeight   = "height";

    #endregion   //  JSONKeys

    const string DeserializationObjectName = "SRect";

    public float xMin;
    public float yMin;
    public float width;
    public float height;

    #region lifecycle

    public SRect()
    {
        xMin    = 0f;
        yMin    = 0f;
        width   = 0f;
        height  = 0f;
    }

    public SRect(Rect rect)
    {
        xMin    = rect.xMin;
        yMin    = rect.yMin;
        width   = rect.width;
        height  = rect.height;
    }

    #endregion    //  lifecycle
    #region helpers

    public Rect Rect
    {
        get
        {
            // Rect is a struct built fresh on each read, so changing the returned value does not
            // touch these fields.
            return new Rect(xMin, yMin, width, height);
        }
    }

    #endregion    //  helpers
    #region IJSONable interface implementation

    public object JSONable(IJSONHelper jsonHelper)
    {
        Dictionary<string, object> jsonDict = new Dictionary<string, object>();
        jsonDict.Add(kXMin,    xMin);
        jsonDict.Add(kYMin,    yMin);
        jsonDict.Add(kWidth,   width);
        jsonDict.Add(kHeight,  height);
        return jsonDict;
    }

    /// <summary>
    /// Reads four floats in a fixed order. A missing key stops the read and returns false, leaving
    /// earlier fields updated.
    /// </summary>
    public bool TryDeserialize(object jsonObject, IJSONHelper jsonHelper)
    {
        Dictionary<string, object> jsonDict = jsonObject as Dictionary<string, object>;
        bool success = false;
        if (jsonDict != null)
        {
            success = jsonHelper.DeserializeFloat(jsonDict, DeserializationObjectName, kXMin, out xMin);
            if (success)
            {
                success = jsonHelper.DeserializeFloat(jsonDict, DeserializationObjectName, kYMin, out yMin);
            }

            if (success)
            {
                success = jsonHelper.DeserializeFloat(jsonDict, DeserializationObjectName, kWidth, out width);
            }

            if (success)
            {
                success = jsonHelper.DeserializeFloat(jsonDict, DeserializationObjectName, kHeight, out height);
            }
        }
        return success;
    }

    #endregion   //  IJSONable interface implementation
}

/// <summary>
/// Serializable regions class.
/// </summary>
public class SRegions : IJSONable
{
    #region JSONKeys

    const string kAreas     = "areas";
    const string kPositions = "positions";
    const string kVersion   = "version";

    #endregion   //  JSONKeys

    const string DeserializationObjectName = "SRegions";

    public List<SRect> Areas;
    public List<Vector3> Positions;
    /// <summary>
    /// This initializer runs before either constructor body, so both constructors start at version
    /// 1.
    /// </summary>
    public int Version = 1;

    #region lifecycle

    public SRegions()
    {
        Areas       = new List<SRect>();
        Positions   = new List<Vector3>();
    }

    /// <summary>
    /// Both lists are sized up front. Each area becomes an SRect, and each Vector3 is copied by
    /// value, so later changes to regions do not reach this object.
    /// </summary>
    public SRegions(Regions regions)
    {
        int areasCount = regions.Areas.Count;
        int positionsCount = regions.Positions.Count;

        Areas       = new List<SRect>(areasCount);
        Positions   = new List<Vector3>(positionsCount);

        for (int i = 0; i < areasCount; ++i)
        {
            Areas.Add(new SRect(regions.Areas[i]));
        }

        for (int i = 0; i < positionsCount; ++i)
        {
            Positions.Add(regions.Positions[i]);
        }
    }

    #endregion    //  lifecycle
    #region IJSONable interface implementation

    public object JSONable(IJSONHelper jsonHelper)
    {
        Dictionary<string, object> jsonDict = new Dictionary<string, object>();
        // The version is written along with the two lists.
        jsonDict.Add(kVersion, Version);

        List<object> areasList = new List<object>(Areas.Count);
        foreach (var area in Areas)
        {
            areasList.Add(area.JSONable(jsonHelper));
        }
        jsonDict.Add(kAreas, areasList);

        List<object> positionsList = new List<object>(Positions.Count);
        foreach (Vector3 v in Positions)
        {
            positionsList.Add(jsonHelper.JSONable(v));
        }
        jsonDict.Add(kPositions, positionsList);

        return jsonDict;
    }

    /// <summary>
    /// Returns true only if the version, every area and every position parse.
    /// </summary>
    public bool TryDeserialize(object jsonObject, IJSONHelper jsonHelper)
    {
        Dictionary<string, object> jsonDict = jsonObject as Dictionary<string, object>;
        bool success = false;
        if (jsonDict != null)
        {
            SafeDebug.Log("Size of SRegions dict: " + jsonDict.Count);

            success = jsonHelper.DeserializeInt(jsonDict, DeserializationObjectName, kVersion, out Version);

            // Both lists are replaced whenever the input is a dictionary, even if the version read
            // failed, so earlier contents never survive a call.
            Areas = new List<SRect>();
            object areasObject = null;
                // A missing "areas" key fails here.
                if (success) success = jsonDict.TryGetValue(kAreas, out areasObject);

                SafeDebug.Log("Got visible regions areas: " + success);
            if(success)
            {
                List<object> areasList = areasObject as List<object>;
                // The as-cast accepts only List<object>, so an array delivered as another type
                // fails.
                success = (areasList != null);

                SafeDebug.Log("Got areas list: " + success);

                if (success)
                {
                    // The loop keeps going after a failure but skips the remaining items. For
                    // example, [valid, invalid, valid] leaves one area and a false result.
                    foreach(var areaObject in areasList)
                    {
                        if(success)
                        {
                            var area = new SRect();
                            success = area.TryDeserialize(areaObject, jsonHelper);
                            if(success)
                            {
                                 Areas.Add(area);
                            }
                        }
                    }
                }
            }

            SafeDebug.Log("Areas successfully deserialized: " + success);

            // Reset even when areas failed, so a failed call leaves Positions empty.
            Positions = new List<Vector3>();
            object positionsObject = null;
            // Positions are read only if the version and all areas succeeded.
            if (success) success = jsonDict.TryGetValue(kPositions, out positionsObject);
            if(success)
            {
                List<object> positionsList = positionsObject as List<object>;
                success = (positionsList != null);
                if(success)
                {
                    foreach (var positionObject in positionsList)
                    {
                        if (success)
                        {
                            // Each position must itself be a dictionary, which the key-less
                            // DeserializeVector3 overload reads as the vector.
                            Dictionary<string, object> positionDict = positionObject as Dictionary<string, object>;
                            success = (positionDict != null);

                            Vector3 v3 = Vector3.zero;
                            if (success)
                            {
                                success = jsonHelper.DeserializeVector3(positionDict, out v3);
                            }

                            if (success)
                            {
                                Positions.Add(v3);
                            }
                        }
                    }
                }
            }
        }
        // On false, Areas and Positions hold only the items parsed before the failure.
        return success;
    }

    #endregion   //  IJSONable interface implementation
}
