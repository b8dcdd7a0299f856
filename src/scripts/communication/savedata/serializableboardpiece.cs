/*
 * SerializableBoardPiece captures one board piece's state and converts it to and from a JSON
 * dictionary through IJSONHelper. In memory, Name is sanitizer-escaped; in JSON it is URI-escaped.
 * NameEscapedAsUriData converts from memory to JSON, and the miniature constructor and
 * TryDeserialize convert the other way. Reading follows a fixed key order and stops at the first
 * failing key. Version 2 data also carries the invisible and locked flags, and any fully
 * successful read sets the instance to version 2.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using DraleVik;
using ZalraDor;

/// <summary>
/// A serializable snapshot of the state of a board piece at one point in time.
/// </summary>
public class SerializableBoardPiece : IJSONable
{
    #region JSONKeys

    /// <summary>
    /// These strings are the JSON keys, so changing one makes JSON written with the old key fail to
    /// deserialize.
    /// </summary>
    const string kAssetID       = "assetid";
    const string kGuid          = "guid";
    const string kFormFactor    = "formfactor";
    const string kInvisible     = "invisible";
    const string kLocation      = "location";
    const string kLocked        = "locked";
    const string kName          = "name";
    const string kPhotonViewID  = "photonviewid";
    const string kRotation      = "rotation";
    const string kSizeCategory  = "size";
    const string kVersion       = "version";

    #endregion   //  JSONKeys

    const string DeserializationObjectName = "SerializableBoardPiece";

    public Guid AssetID;
    public Guid Guid;
    public eBoardPieceFormFactor FormFactor;
    public Vector3 Location;
    public int PhotonViewID;
    public Quaternion Rotation;
    public int Size;
    public int Version;
    public string Name;
    public bool Invisible;
    public bool Locked;

    #region lifecycle

    /// <summary>
    /// A fresh piece gets a new random Guid and version 0; TryDeserialize overwrites both.
    /// </summary>
    public SerializableBoardPiece()
    {
        Guid = Guid.NewGuid();
        Version = 0;
        Name = string.Empty;
    }

    public SerializableBoardPiece(IMiniature mini)
    {
        AssetID         = mini.AssetID;
        FormFactor      = mini.PreferredFormFactor;
        Guid            = mini.Guid;
        Invisible       = mini.Invisible;
        Location        = mini.Position;
        Locked          = mini.Locked;
        // The miniature's label is URI-unescaped and then sanitizer-escaped, the same form
        // TryDeserialize produces, so Name is held the same way on both creation paths.
        Name            = new TorvaTia.Sanitizer().EscapeUserInput(Uri.UnescapeDataString(mini.EscapedLabelText));
        PhotonViewID    = mini.PhotonViewID;
        Rotation        = mini.Rotation;
        Size            = mini.SizeCategory;
        // Set to 2 because this path fills Invisible and Locked, which only version 2 reads and
        // writes.
        Version         = 2;
    }

    #endregion   //  lifecycle
    #region IJSONable interface implementation

    public object JSONable(IJSONHelper jsonHelper)
    {
        Dictionary<string, object> jsonDict = new Dictionary<string, object>();
        jsonDict.Add(kVersion,      Version);
        jsonDict.Add(kAssetID,      jsonHelper.JSONable(AssetID));
        // Stores the enum member's name, for example Card as "Card", which TryDeserialize parses
        // back. Renaming a member makes older JSON fail to parse.
        jsonDict.Add(kFormFactor,   Enum.GetName(typeof(eBoardPieceFormFactor), FormFactor));
        jsonDict.Add(kGuid,         jsonHelper.JSONable(Guid));
        jsonDict.Add(kInvisible,    Invisible);
        jsonDict.Add(kLocation,     jsonHelper.JSONable(Location));
        jsonDict.Add(kLocked,       Locked);
        // NameEscapedAsUriData reverses the sanitizer escape and then URI-escapes the name, the
        // opposite of what TryDeserialize does.
        jsonDict.Add(kName,         NameEscapedAsUriData());
        jsonDict.Add(kPhotonViewID, PhotonViewID);
        jsonDict.Add(kRotation,     jsonHelper.JSONable(Rotation));
        jsonDict.Add(kSizeCategory, Size);

        return jsonDict;
    }

    /// <summary>
    /// Each step runs only if all earlier steps succeeded. Fields read before a failure keep their
    /// new values, so a false result can leave the instance partly overwritten.
    /// </summary>
    public bool TryDeserialize(object jsonObject, IJSONHelper jsonHelper)
    {
        bool success = false;
        Dictionary<string, object> jsonDict = jsonObject as Dictionary<string, object>;
        if (jsonDict != null)
        {
            success = jsonHelper.DeserializeInt(jsonDict, DeserializationObjectName, kVersion, out Version);
            if(success)
            {
                success = jsonHelper.DeserializeGuid(jsonDict, kAssetID, out AssetID);
            }

            if (success)
            {
                string s;
                success = jsonHelper.DeserializeString(jsonDict, DeserializationObjectName, kFormFactor, out s);
                if (success)
                {
                    try
                    {
                        // Enum.Parse is case-sensitive here. ArgumentNullException and
                        // ArgumentOutOfRangeException derive from ArgumentException, so they must
                        // be caught before it; C# rejects the reverse order.
                        FormFactor = (eBoardPieceFormFactor)Enum.Parse(typeof(eBoardPieceFormFactor), s);
                    }
                    catch (ArgumentNullException)
                    {
                        success = false;
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        success = false;
                    }
                    catch (ArgumentException)
                    {
                        success = false;
                    }
                }
            }

            if (success)
            {
                success = jsonHelper.DeserializeGuid(jsonDict, kGuid, out Guid);
            }

            if (success)
            {
                success = jsonHelper.DeserializeVector3(jsonDict, kLocation, out Location);
            }

            if (success)
            {
                string s;
                success = jsonHelper.DeserializeString(jsonDict, DeserializationObjectName, kName, out s);
                if (success)
                {
                    // Undoes the URI escaping and then applies the sanitizer escape, matching the
                    // miniature constructor.
                    string unescaped = Uri.UnescapeDataString(s);
                    Name = new TorvaTia.Sanitizer().EscapeUserInput(unescaped);
                }
            }

            if (success)
            {
                success = jsonHelper.DeserializeInt(jsonDict, DeserializationObjectName, kPhotonViewID, out PhotonViewID);
            }

            if (success)
            {
                success = jsonHelper.DeserializeQuaternion(jsonDict, kRotation, out Rotation);
            }

            if (success)
            {
                success = jsonHelper.DeserializeInt(jsonDict, DeserializationObjectName, kSizeCategory, out Size);
            }

            // Version 0 and 1 data lack these keys, so the flags are not read and keep their
            // current values, which are false on a new instance.
            if (success && Version >= 2)
            {
                success = jsonHelper.DeserializeBool(jsonDict, DeserializationObjectName, kInvisible, out Invisible);
                if(success)
                {
                    success = jsonHelper.DeserializeBool(jsonDict, DeserializationObjectName, kLocked, out Locked);
                }
            }

            // For example, a complete version 1 record reads with Invisible and Locked false and
            // becomes version 2. A later JSONable then writes both flags.
            if (success)
            {
                // upconvert this instance's version
                Version = 2;
            }
        }

        return success;
    }

    #endregion   //  IJSONable interface implementation
    #region helpers

    /// <summary>
    /// Undoes the sanitizer escape and then applies Uri.EscapeDataString, which turns, for example,
    /// a space into %20.
    /// </summary>
    public string NameEscapedAsUriData()
    {
        string unescaped = new TorvaTia.Sanitizer().UnescapeUserInput(Name);
        return Uri.EscapeDataString(unescaped);
    }
    #endregion    //  helpers
}
