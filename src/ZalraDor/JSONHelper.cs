/*
 * Turns JSON text into MiniJSON's object tree, reads typed values out of its dictionaries, and
 * builds the dictionaries and strings that write Unity and system values back. Every reader
 * assigns a default to its out value first and returns false on any failure, so calls can be
 * chained with && as the Quaternion and Vector readers do. Lookups go through TryGetColumn, which
 * reports a missing key at debug level. Wrong types and unparsable text are reported as errors
 * through the injected logger. The JSONable methods write the forms that the matching readers
 * accept.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace ZalraDor
{
    /// <summary>
    /// Reads and writes the JSON compatible objects of MiniJSON (Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, double, bool).
    /// JSONable forms: Vector2/Vector3/Quaternion are dictionaries of "x", "y" (, "z" (, "w")); Color32 is a dictionary of
    /// "r", "g", "b", "a" (as JSONableColor32 reads it); a Guid is its "D" string; a DateTime is its round-trip ("o") string.
    /// </summary>
    public class JSONHelper : IJSONHelper
    {
        /// <summary>
        /// Every failure message of the readers goes here, at error level except for a missing
        /// column, which is logged at debug level.
        /// </summary>
        private ILogger logger;

        public JSONHelper(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Parses JSON text with MiniJSON. False when the text is not JSON.
        /// </summary>
        public bool Deserialize(string json, out object data)
        {
            // Set before any check, so the caller gets null on every false return.
            data = null;
            if (string.IsNullOrEmpty(json))
            {
                logger.LogError("Cannot deserialize empty JSON.");
                return false;
            }

            // A null result counts as a failure unless the text itself is the JSON literal null,
            // with surrounding whitespace allowed, since that text rightly parses to null.
            data = Json.Deserialize(json);
            if (data == null && json.Trim() != "null")
            {
                logger.LogError("Failed to deserialize JSON: \"" + json + "\".");
                return false;
            }
            return true;
        }

        #region Deserialize values

        /// <summary>
        /// Only a real JSON boolean is accepted: the number 1 or the string "true" fails with a
        /// wrong type error and leaves value false.
        /// </summary>
        public bool DeserializeBool(Dictionary<string, object> jsonDict, string objectName, string columnName, out bool value)
        {
            value = false;
            object obj;
            if (!TryGetColumn(jsonDict, objectName, columnName, out obj))
            {
                return false;
            }
            if (obj is bool)
            {
                value = (bool)obj;
                return true;
            }
            LogWrongType(objectName, columnName, "bool", obj);
            return false;
        }

        public bool DeserializeColor32(Dictionary<string, object> jsonDict, string key, out Color32 value)
        {
            // On any failure the colour is opaque white, not the transparent black that a zeroed
            // Color32 would give.
            value = new Color32(255, 255, 255, 255);
            Dictionary<string, object> colourDict;
            if (!TryGetDictionary(jsonDict, key, out colourDict))
            {
                return false;
            }
            // Reading the components is left to JSONableColor32, which is passed this helper.
            var jsonable = new JSONableColor32();
            if (jsonable.TryDeserialize(colourDict, this))
            {
                value = jsonable.Color32;
                return true;
            }
            logger.LogError("Color32 \"" + key + "\" could not be read.");
            return false;
        }

        public bool DeserializeDate(Dictionary<string, object> jsonDict, string objectName, string columnName, out DateTime value)
        {
            // Text without a zone is taken as UTC, and text with an offset is converted to UTC, so
            // the result's Kind is Utc.
            return DeserializeDate(jsonDict, objectName, columnName, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out value);
        }

        public bool DeserializeDateRoundtripKind(Dictionary<string, object> jsonDict, string objectName, string columnName, out DateTime value)
        {
            // Keeps the zone information of the text: a trailing Z gives a Utc result, an offset
            // gives Local, and no zone gives Unspecified. This reads back what JSONable(DateTime)
            // writes.
            return DeserializeDate(jsonDict, objectName, columnName, DateTimeStyles.RoundtripKind, out value);
        }

        public bool DeserializeFloat(Dictionary<string, object> jsonDict, string objectName, string columnName, out float value)
        {
            value = 0f;
            object obj;
            if (!TryGetColumn(jsonDict, objectName, columnName, out obj))
            {
                return false;
            }
            // Accepts any numeric type, so both parsed values (long, double) and dictionaries
            // built by the JSONable methods (float, int) can be read. A numeric string such as "3"
            // fails.
            if (!IsNumber(obj))
            {
                LogWrongType(objectName, columnName, "float", obj);
                return false;
            }
            // A long or double is narrowed to float and keeps only about seven significant digits.
            value = Convert.ToSingle(obj, CultureInfo.InvariantCulture);
            return true;
        }

        public bool DeserializeGuid(Dictionary<string, object> jsonDict, string key, out Guid value)
        {
            value = Guid.Empty;
            string s;
            // The object name passed on is "Guid", so messages name the key as a column of a Guid.
            if (!DeserializeString(jsonDict, "Guid", key, out s))
            {
                return false;
            }
            try
            {
                // The Guid constructor accepts several layouts, not only the D form that
                // JSONable(Guid) writes. Other text throws FormatException, which is caught below.
                value = new Guid(s);
                return true;
            }
            catch (FormatException)
            {
                logger.LogError("Guid \"" + key + "\" has a bad format: \"" + s + "\".");
                return false;
            }
        }

        public bool DeserializeInt(Dictionary<string, object> jsonDict, string objectName, string columnName, out int value)
        {
            value = 0;
            object obj;
            if (!TryGetColumn(jsonDict, objectName, columnName, out obj))
            {
                return false;
            }
            if (!IsNumber(obj))
            {
                LogWrongType(objectName, columnName, "int", obj);
                return false;
            }
            try
            {
                // Convert.ToInt32 rounds a double to the nearest integer, with halves going to the
                // even one, so 3.7 gives 4 and 2.5 gives 2. A value outside the int range, such as
                // 3000000000, throws OverflowException and is reported as a wrong type.
                value = Convert.ToInt32(obj, CultureInfo.InvariantCulture);
                return true;
            }
            catch (OverflowException)
            {
                LogWrongType(objectName, columnName, "int", obj);
                return false;
            }
        }

        public bool DeserializeQuaternion(Dictionary<string, object> jsonDict, string key, out Quaternion value)
        {
            // Stays identity if the key is missing or any one of the four components fails,
            // because the value is only built after all four succeed.
            value = Quaternion.identity;
            Dictionary<string, object> qDict;
            float x, y, z, w;
            // The && chain stops at the first failure, so only that component's problem is logged.
            if (TryGetDictionary(jsonDict, key, out qDict) &&
                DeserializeFloat(qDict, "Quaternion", "x", out x) &&
                DeserializeFloat(qDict, "Quaternion", "y", out y) &&
                DeserializeFloat(qDict, "Quaternion", "z", out z) &&
                DeserializeFloat(qDict, "Quaternion", "w", out w))
            {
                value = new Quaternion(x, y, z, w);
                return true;
            }
            return false;
        }

        public bool DeserializeString(Dictionary<string, object> jsonDict, string objectName, string columnName, out string value)
        {
            value = null;
            object obj;
            if (!TryGetColumn(jsonDict, objectName, columnName, out obj))
            {
                return false;
            }
            // A JSON null and any non-string value, numbers included, are rejected as the wrong
            // type.
            value = obj as string;
            if (value == null)
            {
                LogWrongType(objectName, columnName, "string", obj);
                return false;
            }
            return true;
        }

        public bool DeserializeVector2(Dictionary<string, object> jsonDict, string key, out Vector2 value)
        {
            value = Vector2.zero;
            Dictionary<string, object> vDict;
            float x, y;
            if (TryGetDictionary(jsonDict, key, out vDict) &&
                DeserializeFloat(vDict, "Vector2", "x", out x) &&
                DeserializeFloat(vDict, "Vector2", "y", out y))
            {
                value = new Vector2(x, y);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads a Vector3 from its own JSONable dictionary.
        /// </summary>
        public bool DeserializeVector3(Dictionary<string, object> jsonDict, out Vector3 value)
        {
            // This overload takes the vector's own dictionary. A null one fails without any
            // message, because the chain stops before any lookup.
            value = Vector3.zero;
            float x, y, z;
            if (jsonDict != null &&
                DeserializeFloat(jsonDict, "Vector3", "x", out x) &&
                DeserializeFloat(jsonDict, "Vector3", "y", out y) &&
                DeserializeFloat(jsonDict, "Vector3", "z", out z))
            {
                value = new Vector3(x, y, z);
                return true;
            }
            return false;
        }

        public bool DeserializeVector3(Dictionary<string, object> jsonDict, string key, out Vector3 value)
        {
            value = Vector3.zero;
            Dictionary<string, object> vDict;
            // If the key lookup fails, the out value keeps the zero from the line above. Otherwise
            // the other overload assigns it, again as zero on failure.
            return TryGetDictionary(jsonDict, key, out vDict) && DeserializeVector3(vDict, out value);
        }

        #endregion

        #region JSONable forms

        public Dictionary<string, object> JSONable(Color32 c)
        {
            var dict = new Dictionary<string, object>();
            // The bytes are stored as ints from 0 to 255, which IsNumber accepts if a reader meets
            // this dictionary before it has gone through text.
            dict.Add("r", (int)c.r);
            dict.Add("g", (int)c.g);
            dict.Add("b", (int)c.b);
            dict.Add("a", (int)c.a);
            return dict;
        }

        public string JSONable(DateTime dt)
        {
            // The round-trip form keeps every tick and the zone marker, which is what
            // DeserializeDateRoundtripKind reads.
            return dt.ToString("o", DateTimeFormatInfo.InvariantInfo);
        }

        public string JSONable(Guid guid)
        {
            // D is the hyphenated 32-digit form without braces.
            return guid.ToString("D");
        }

        public Dictionary<string, object> JSONable(Quaternion q)
        {
            var dict = new Dictionary<string, object>();
            // Components are stored as float objects. After a trip through JSON text they come
            // back as doubles, and DeserializeFloat takes either.
            dict.Add("x", q.x);
            dict.Add("y", q.y);
            dict.Add("z", q.z);
            dict.Add("w", q.w);
            return dict;
        }

        public Dictionary<string, object> JSONable(Vector2 v2)
        {
            var dict = new Dictionary<string, object>();
            dict.Add("x", v2.x);
            dict.Add("y", v2.y);
            return dict;
        }

        public Dictionary<string, object> JSONable(Vector3 v3)
        {
            var dict = new Dictionary<string, object>();
            dict.Add("x", v3.x);
            dict.Add("y", v3.y);
            dict.Add("z", v3.z);
            return dict;
        }

        #endregion

        #region Helpers

        private bool DeserializeDate(Dictionary<string, object> jsonDict, string objectName, string columnName, DateTimeStyles styles, out DateTime value)
        {
            // DateTime.MinValue is what the caller sees on every false return, because TryParse
            // also sets it on failure.
            value = DateTime.MinValue;
            string s;
            if (!DeserializeString(jsonDict, objectName, columnName, out s))
            {
                return false;
            }
            // InvariantInfo makes the parse the same whatever culture the device uses.
            if (DateTime.TryParse(s, DateTimeFormatInfo.InvariantInfo, styles, out value))
            {
                return true;
            }
            logger.LogError(objectName + " column \"" + columnName + "\" is not a date: \"" + s + "\".");
            return false;
        }

        private static bool IsNumber(object obj)
        {
            // bool is not listed, so true and false are never read as numbers.
            return obj is long || obj is int || obj is double || obj is float || obj is short || obj is byte ||
                obj is uint || obj is ulong || obj is ushort || obj is sbyte || obj is decimal;
        }

        private void LogWrongType(string objectName, string columnName, string typeName, object obj)
        {
            // Both the value's runtime type name and its text are logged; for example, the string
            // abc shows as String abc.
            logger.LogError(objectName + " column \"" + columnName + "\" is not a " + typeName + ": " +
                (obj == null ? "null" : obj.GetType().Name + " " + obj) + ".");
        }

        private bool TryGetColumn(Dictionary<string, object> jsonDict, string objectName, string columnName, out object obj)
        {
            obj = null;
            // A null dictionary is treated like a missing column, so readers can be chained on
            // nested results that may be absent.
            if (jsonDict == null || !jsonDict.TryGetValue(columnName, out obj))
            {
                // Logged at debug level, unlike a value that is present but of the wrong type,
                // which is logged as an error.
                logger.LogDebug(objectName + " has no column \"" + columnName + "\".");
                return false;
            }
            return true;
        }

        private bool TryGetDictionary(Dictionary<string, object> jsonDict, string key, out Dictionary<string, object> dict)
        {
            dict = null;
            object obj;
            // Messages about a nested object use the generic name "JSON object", because the
            // caller's object name is not passed in.
            if (!TryGetColumn(jsonDict, "JSON object", key, out obj))
            {
                return false;
            }
            dict = obj as Dictionary<string, object>;
            if (dict == null)
            {
                LogWrongType("JSON object", key, "dictionary", obj);
                return false;
            }
            return true;
        }

        #endregion
    }
}
