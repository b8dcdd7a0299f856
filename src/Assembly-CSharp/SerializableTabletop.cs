/*
 * Holds the tabletop's map, visible regions and board pieces and converts them to and from a
 * JSON-ready dictionary. JSONable nests the map and regions under their keys and the pieces as a
 * list under minis; MapGrids is not written. TryDeserialize reads version, map, regions and pieces
 * in that order, each step only after the previous one succeeded, replacing the map, region set
 * and piece list with fresh objects.
 */
using System.Collections.Generic;

using ZalraDor;

public class SerializableTabletop : IJSONable
{
    #region properties
    public List<SerializableBoardPiece> boardPieces;
    public SerializableMap map;
    public List<SerializableMapGrid> MapGrids;
    public SRegions VisibleRegions;
    public int Version = 2;
    #endregion

    private const string kMap = "map";
    private const string kMiniatures = "minis";
    private const string kVersion = "version";
    private const string kVisibleRegions = "visibleregions";
    private const string DeserializationObjectName = "SerializableTabletop";

    public SerializableTabletop()
    {
        this.boardPieces = new List<SerializableBoardPiece>();
        this.map = new SerializableMap();
        this.MapGrids = new List<SerializableMapGrid>();
        this.VisibleRegions = new SRegions();
    } // for serialization.

    /// <summary>
    /// Normalcase constructor.
    /// </summary>
    public SerializableTabletop(SerializableMap map, int mapGridCount)
    {
        this.boardPieces = new List<SerializableBoardPiece>();
        this.map = map;
        // mapGridCount only sets the list's initial capacity; the list starts empty with a Count
        // of 0.
        this.MapGrids = new List<SerializableMapGrid>(mapGridCount);
        this.VisibleRegions = new SRegions();
    }

    public object JSONable(IJSONHelper jsonHelper)
    {
        var dictionary = new Dictionary<string, object>();
        dictionary.Add(SerializableTabletop.kVersion, this.Version);
        dictionary.Add(SerializableTabletop.kMap, this.map.JSONable(jsonHelper));
        dictionary.Add(SerializableTabletop.kVisibleRegions, this.VisibleRegions.JSONable(jsonHelper));

        var list = new List<object>(this.boardPieces.Count);
        foreach (var miniSer in this.boardPieces)
        {
            list.Add(miniSer.JSONable(jsonHelper));
        }

        // Pieces are written in list order under the minis key, which TryDeserialize reads back in
        // the same order.
        dictionary.Add(kMiniatures, list);
        return dictionary;
    }

    public bool TryDeserialize(object jsonObject, IJSONHelper jsonHelper)
    {
        bool success = false;
        var dictionary = jsonObject as Dictionary<string, object>;
        if (dictionary != null)
        {
            // The assignment inside the condition records whether the version read worked; on
            // failure the map step is skipped and success stays false.
            if (success = jsonHelper.DeserializeInt(dictionary, SerializableTabletop.DeserializationObjectName, SerializableTabletop.kVersion, out this.Version))
            {
                object deserialObj;
                if (dictionary.TryGetValue(SerializableTabletop.kMap, out deserialObj))
                {
                    // The previous map is replaced before reading, so it is gone even if this read
                    // fails.
                    this.map = new SerializableMap();
                    success = this.map.TryDeserialize(deserialObj, jsonHelper);
                }
                else
                {
                    success = false;
                }
            }

            if (success)
            {
                object regionDictionaryJSON;
                success = dictionary.TryGetValue(SerializableTabletop.kVisibleRegions, out regionDictionaryJSON);
                // The region set is replaced even when the visibleregions key is missing, so the
                // previous regions are dropped on that failure.
                this.VisibleRegions = new SRegions();
                if (success)
                {
                    success = this.VisibleRegions.TryDeserialize(regionDictionaryJSON, jsonHelper);
                }
                SafeDebug.Log("Visible region deserialization succeeded: " + success);
            }

            if (success)
            {
                object deserialObj;
                success = dictionary.TryGetValue(SerializableTabletop.kMiniatures, out deserialObj);
                if (success)
                {
                    var deserialObjList = deserialObj as List<object>;
                    success = (deserialObjList != null);
                    if (success)
                    {
                        // Pieces are added one by one; after the first piece that fails, the loop
                        // keeps running but skips the rest, so the list holds only the pieces
                        // before the failure. Example: with three entries where the second fails,
                        // boardPieces holds one piece and the method returns false.
                        this.boardPieces = new List<SerializableBoardPiece>(deserialObjList.Count);
                        foreach (var obj in deserialObjList)
                        {
                            if (success)
                            {
                                var miniSer = new SerializableBoardPiece();
                                success = miniSer.TryDeserialize(obj, jsonHelper);
                                if (success)
                                {
                                    this.boardPieces.Add(miniSer);
                                }
                            }
                        }
                    }
                }
            }
        }
        return success;
    }
}
