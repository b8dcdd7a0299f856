/*
 * Copies the four grid and miniature-name flags out of ISettingsInfo and moves them to and from a
 * JSON-ready dictionary. JSONable always writes the current format version, while TryDeserialize
 * reads the stored version first and uses it to decide which keys must exist.
 */
using System.Collections.Generic;

using ZalraDor;


public class SerializableSettings : IJSONable
{
    #region properties
    public bool ShowGrid = false;
    public bool SnapToGrid = true;
    public bool NameMinisWhenAdding = true;
    public bool ShowMiniNames = true;
    #endregion

    private const string kNameMinisWhenAdding = "nameminiswhenadding";
    private const string kShowGrid = "showgrid";
    private const string kShowMiniNames = "showmininames";
    private const string kSnapToGrid = "snaptogrid";
    private const string kVersion = "version";
    private const string DeserializationObjectName = "SerializableSettings";
    /// <summary>
    /// Always written as the version on output; the version read during TryDeserialize only decides
    /// which keys are required and is not stored.
    /// </summary>
    public const int Version = 2;

    public SerializableSettings()
    { } // for serialization.

    /// <summary>
    /// Normalcase constructor, for when serializing the current settings.
    /// </summary>
    public SerializableSettings(ISettingsInfo settingsInfo)
    {
        this.NameMinisWhenAdding = settingsInfo.NameMinisWhenAdding;
        this.ShowGrid = settingsInfo.ShowGrid;
        this.ShowMiniNames = settingsInfo.ShowMiniNames;
        this.SnapToGrid = settingsInfo.SnapToGrid;
        SafeDebug.Log("SerializableSettings() NameMinisWhenAdding: " + this.NameMinisWhenAdding);
    }

    public object JSONable(IJSONHelper jsonHelper)
    {
        var dictionary = new Dictionary<string, object>();
        dictionary.Add(SerializableSettings.kVersion, SerializableSettings.Version);
        dictionary.Add(SerializableSettings.kNameMinisWhenAdding, this.NameMinisWhenAdding);
        dictionary.Add(SerializableSettings.kShowGrid, this.ShowGrid);
        dictionary.Add(SerializableSettings.kShowMiniNames, this.ShowMiniNames);
        dictionary.Add(SerializableSettings.kSnapToGrid, this.SnapToGrid);
        return dictionary;
    }

    /// <summary>
    /// Each read runs only after the previous one succeeded, and values read before a failure stay
    /// in the fields.
    /// </summary>
    public bool TryDeserialize(object jsonObject, IJSONHelper jsonHelper)
    {
        var dictionary = jsonObject as Dictionary<string, object>;
        bool success = (dictionary != null);
        // Stays 0 when the input is not a dictionary or the version cannot be read, so the version
        // 2 keys are then skipped.
        int version = 0;
        if (success)
        {
            success = jsonHelper.DeserializeInt(dictionary, SerializableSettings.DeserializationObjectName, SerializableSettings.kVersion, out version);
        }
        if (success)
        {
            success = jsonHelper.DeserializeBool(dictionary, SerializableSettings.DeserializationObjectName, SerializableSettings.kShowGrid, out this.ShowGrid);
        }
        if (success)
        {
            success = jsonHelper.DeserializeBool(dictionary, SerializableSettings.DeserializationObjectName, SerializableSettings.kSnapToGrid, out this.SnapToGrid);
        }
        // Data written before version 2 lacks the two name flags: for version 1 only showgrid and
        // snaptogrid are read, and NameMinisWhenAdding and ShowMiniNames keep their current
        // values, both true on a new instance.
        if (version >= 2)
        {
            if (success)
            {
                success = jsonHelper.DeserializeBool(dictionary, SerializableSettings.DeserializationObjectName, SerializableSettings.kNameMinisWhenAdding, out this.NameMinisWhenAdding);
            }
            if (success)
            {
                success = jsonHelper.DeserializeBool(dictionary, SerializableSettings.DeserializationObjectName, SerializableSettings.kShowMiniNames, out this.ShowMiniNames);
            }
        }
        return success;
    }

}
