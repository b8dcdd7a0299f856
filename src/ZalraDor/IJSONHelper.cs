/*
 * Converts values to and from dictionary-based JSON. Each Deserialize method reads an entry from a
 * parsed dictionary into an out parameter and returns whether it succeeded; some locate the entry
 * by object and column name, others by a single key. The JSONable overloads go the other way:
 * colours, quaternions and vectors become nested dictionaries, while dates and Guids become
 * strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZalraDor
{
    public interface IJSONHelper
    {
        bool DeserializeBool(Dictionary<string, object> jsonDict, string objectName, string columnName, out bool value);
        bool DeserializeColor32(Dictionary<string, object> jsonDict, string key, out Color32 value);
        bool DeserializeDate(Dictionary<string, object> jsonDict, string objectName, string columnName, out DateTime value);
        /// <summary>
        /// There are two date readers, DeserializeDate and DeserializeDateRoundtripKind, and both
        /// take object and column names.
        /// </summary>
        bool DeserializeDateRoundtripKind(Dictionary<string, object> jsonDict, string objectName, string columnName, out DateTime value);
        bool DeserializeFloat(Dictionary<string, object> jsonDict, string objectName, string columnName, out float value);
        bool DeserializeGuid(Dictionary<string, object> jsonDict, string key, out Guid value);
        bool DeserializeInt(Dictionary<string, object> jsonDict, string objectName, string columnName, out int value);
        bool DeserializeQuaternion(Dictionary<string, object> jsonDict, string key, out Quaternion value);
        bool DeserializeString(Dictionary<string, object> jsonDict, string objectName, string columnName, out string value);
        bool DeserializeVector2(Dictionary<string, object> jsonDict, string key, out Vector2 value);
        /// <summary>
        /// This overload has no key parameter, so the vector is read from jsonDict itself rather
        /// than from an entry inside it.
        /// </summary>
        bool DeserializeVector3(Dictionary<string, object> jsonDict, out Vector3 value);
        bool DeserializeVector3(Dictionary<string, object> jsonDict, string key, out Vector3 value);
        Dictionary<string, object> JSONable(Color32 c);
        string JSONable(DateTime dt);
        string JSONable(Guid guid);
        Dictionary<string, object> JSONable(Quaternion q);
        Dictionary<string, object> JSONable(Vector2 v2);
        Dictionary<string, object> JSONable(Vector3 v3);
    }
}
