/*
 * Base for table rows identified by a string id. It parses and writes that id and gives subclasses
 * helpers that each pull one typed column from a parsed JSON row. Each helper returns false on a
 * missing key or wrong type and logs through SafeDebug. The subclasses shown call this base
 * Deserialize first and use AddID to include the id. Init is the only place logger is set.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace TorvaTia
{
    public abstract class MobileServiceStringIDTableItem : IMobileServiceStringIDTableItem
    {
        public MobileServiceStringIDTableItem()
        {
            // ID stays null until a row is parsed, and AddID relies on that to leave the id out of
            // new items.
            this.ID = null;
        }

        protected ZalraDor.ILogger logger;

        /// <summary>
        /// Exact pattern for timestamps: four-digit year, month, day, a literal T, 24-hour time
        /// with three fractional second digits, then a time zone designator such as Z or an offset.
        /// </summary>
        protected const string DateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffK";

        public const string ColumnNameID = "id";

        public string ID { get; private set; }

        public void Init(ZalraDor.ILogger logger)
        {
            this.logger = logger;
        }

        public virtual bool Deserialize(Dictionary<string, object> jsonDict)
        {
            // A null row and a missing id both return false. A JSON null id passes the cast and
            // leaves ID null.
            if (jsonDict != null && jsonDict.ContainsKey(MobileServiceStringIDTableItem.ColumnNameID))
            {
                try
                {
                    this.ID = (string)jsonDict[MobileServiceStringIDTableItem.ColumnNameID];
                    return true;
                }
                catch (InvalidCastException)
                {
                    ZalraDor.SafeDebug.LogError("Casting id to string when deserializing failed.");
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        protected bool DeserializeBool(Dictionary<string, object> jsonDict, string columnName, out bool value)
        {
            value = false;

            if (jsonDict.ContainsKey(columnName))
            {
                try
                {
                    // Unboxing requires the stored object to be exactly a bool, so numbers or
                    // strings fail with InvalidCastException.
                    value = (bool)jsonDict[columnName];
                    return true;
                }
                catch (InvalidCastException)
                {
                    ZalraDor.SafeDebug.LogError("Casting " + columnName + " to bool failed when deserializing.");
                    return false;
                }
            }
            else
            {
                ZalraDor.SafeDebug.LogError(columnName + " not found when deserializing.");
                return false;
            }
        }

        /// <summary>
        /// On a missing key, value stays DateTime.Now and the result is false. When the column
        /// holds a string that does not match DateTimeFormat, the mismatch is logged but the result
        /// is still true, and TryParseExact has set value to DateTime.MinValue.
        /// </summary>
        protected bool DeserializeDate(Dictionary<string, object> jsonDict, string columnName, out DateTime value)
        {
            value = System.DateTime.Now;

            if (jsonDict.ContainsKey(columnName))
            {
                try
                {
                    string timestampString = (string)jsonDict[columnName];

                    if (DateTime.TryParseExact(timestampString, MobileServiceStringIDTableItem.DateTimeFormat, CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.None, out value) == false)
                    {
                        ZalraDor.SafeDebug.LogError("Could not parse date from " + timestampString + " during deserialization");
                    }
                    return true;
                }
                catch (InvalidCastException)
                {
                    ZalraDor.SafeDebug.LogError("Casting " + columnName + " to string failed when deserializing.");
                    return false;
                }
            }
            else
            {
                ZalraDor.SafeDebug.LogError(columnName + " not found when deserializing.");
                return false;
            }
        }

        /// <summary>
        /// A JSON null in the column casts to a null string and counts as success, so callers can
        /// receive null despite the empty-string fallback.
        /// </summary>
        protected bool DeserializeString(Dictionary<string, object> jsonDict, string columnName, out string value)
        {
            value = string.Empty;

            if (jsonDict.ContainsKey(columnName))
            {
                try
                {
                    value = (string)jsonDict[columnName];
                    return true;
                }
                catch (InvalidCastException)
                {
                    ZalraDor.SafeDebug.LogError("Casting " + columnName + " to string failed when deserializing.");
                    return false;
                }
            }
            else
            {
                ZalraDor.SafeDebug.LogError(columnName + " not found when deserializing.");
                return false;
            }
        }

        /// <summary>
        /// Base serialization holds only the id, and gives an empty object when ID is null.
        /// </summary>
        public virtual string Serialize()
        {
            var dict = new Dictionary<string, object>();
            this.AddID(ref dict);
            string jsonString = Json.Serialize(dict);
            return jsonString;
        }

        public abstract string TableName { get; }

        /// <summary>
        /// Adds the id only when it is set. Dictionary.Add throws if the caller already put an id
        /// key in dict.
        /// </summary>
        protected void AddID(ref Dictionary<string, object> dict)
        {
            if (this.ID != null)
            {
                dict.Add(MobileServiceStringIDTableItem.ColumnNameID, this.ID);
            }
        }
    }
}
