/*
 * Converts a scene snapshot of camera, GM flag, settings and tabletop to and from a JSON-ready
 * dictionary. The normal constructor captures live state, JSONable nests each part's own JSONable
 * output under fixed keys, and TryDeserialize reads the same keys back into the existing part
 * objects. Each deserializing step runs only if every earlier one succeeded, so the first failure
 * ends the chain.
 */
using System.Collections.Generic;
using ZalraDor;

/// <summary>
/// A serializable version of the scene.
/// </summary>
public class SerializableScene : IJSONable
{
    #region properties
    public SerializableCamera Camera { get; private set; }
    public bool IsGM { get; private set; }
    public SerializableSettings Settings { get; private set; }
    public SerializableTabletop Tabletop { get; private set; }
    public int Version { get; private set; }
    #endregion

    private const string kCamera = "camera";
    private const string kIsGM = "isgm";
    private const string kSettings = "settings";
    private const string kTabletop = "tabletop";
    private const string kVersion = "version";
    private const string DeserializationObjectName = "SerializableScene";

    /// <summary>
    /// Default constructor, required for serialization.
    /// </summary>
    public SerializableScene()
    {
        // All parts start non-null so TryDeserialize can read into them directly; Version 0 stays
        // until a version is read.
        this.Camera = new SerializableCamera();
        this.IsGM = false;
        this.Settings = new SerializableSettings();
        this.Tabletop = new SerializableTabletop();
        this.Version = 0;
    }

    /// <summary>
    /// Normalcase constructor, for when serializing the current scene.
    /// </summary>
    public SerializableScene(ICameraController cameraController, bool isGM, ISettingsInfo settings, SerializableTabletop tabletop)
    {
        // Camera and settings are wrapped in new serializable objects built from the live sources;
        // Version 1 marks data captured this way.
        this.Camera = new SerializableCamera(cameraController);
        this.IsGM = isGM;
        this.Settings = new SerializableSettings(settings);
        // Keeps the caller's tabletop object rather than a copy, and JSONable needs it to be
        // non-null.
        this.Tabletop = tabletop;
        this.Version = 1;
    }

    /// <summary>
    /// Each value is either a plain bool or int or the part's own JSONable result, keyed by the
    /// constants above.
    /// </summary>
    public object JSONable(IJSONHelper jsonHelper)
    {
        var dictionary = new Dictionary<string, object>();
        dictionary.Add(kVersion, this.Version);
        dictionary.Add(kCamera, this.Camera.JSONable(jsonHelper));
        dictionary.Add(kIsGM, this.IsGM);
        dictionary.Add(kSettings, this.Settings.JSONable(jsonHelper));
        dictionary.Add(kTabletop, this.Tabletop.JSONable(jsonHelper));
        return dictionary;
    }

    /// <summary>
    /// Returns false if jsonObject is not a Dictionary&lt;string, object&gt; or any step fails;
    /// parts read before the failure keep their new values. Example: a valid version and camera
    /// with no isgm key sets Version and Camera, skips settings and tabletop, and returns false.
    /// </summary>
    public bool TryDeserialize(object jsonObject, IJSONHelper jsonHelper)
    {
        var dictionary = jsonObject as Dictionary<string, object>;
        bool success = false;
        if (dictionary != null)
        {
            SafeDebug.Log("Items in dictionary: " + dictionary.Count);
            int sceneVersion;
            success = jsonHelper.DeserializeInt(dictionary, SerializableScene.DeserializationObjectName, SerializableScene.kVersion, out sceneVersion);
            SafeDebug.Log("Scene version deserialization succeeded: " + success);
            if (success)
            {
                this.Version = sceneVersion;
            }

            object cameraValue = null;
            if (success)
            {
                // An absent key fails here before the camera part is asked to read anything.
                success = dictionary.TryGetValue(SerializableScene.kCamera, out cameraValue);
            }
            if (success)
            {
                success = this.Camera.TryDeserialize(cameraValue, jsonHelper);
            }
            SafeDebug.Log("Scene camera deserialization succeeded: " + success);

            bool isGM = false;
            if (success)
            {
                success = jsonHelper.DeserializeBool(dictionary, SerializableScene.DeserializationObjectName, SerializableScene.kIsGM, out isGM);
            }
            if (success)
            {
                this.IsGM = isGM;
            }

            object settingsValue = null;
            if (success)
            {
                success = dictionary.TryGetValue(SerializableScene.kSettings, out settingsValue);
            }
            if (success)
            {
                success = this.Settings.TryDeserialize(settingsValue, jsonHelper);
            }

            object tabletopValue = null;
            if (success)
            {
                success = dictionary.TryGetValue(SerializableScene.kTabletop, out tabletopValue);
            }
            if (success)
            {
                success = this.Tabletop.TryDeserialize(tabletopValue, jsonHelper);
            }
            SafeDebug.Log("Scene tabletop deserialization succeeded: " + success);
        }
        else
        {
            SafeDebug.LogError("Scene json was not a dictionary.");
        }
        return success;
    }
}
