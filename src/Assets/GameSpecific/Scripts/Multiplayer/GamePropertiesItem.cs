/*
 * Maps a row of the service's "gameProperties" table to and from JSON. Deserialize needs the base
 * columns, a string name and a guest spot count that converts to an int. It returns false at the
 * first piece that is missing or bad. Serialize writes the ID and the same two columns back.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using TorvaTia;

namespace DraleVik
{
    /// <summary>
    /// A row of the game properties table: a multiplayer game by name, and how many guest spots
    /// (players without a subscription of their own) it has left.
    /// </summary>
    public class GamePropertiesItem : MobileServiceStringIDTableItem
    {
        /// <summary>
        /// Column names shared by Deserialize and Serialize.
        /// </summary>
        public const string ColumnNameName = "name";
        public const string ColumnNameGuestSpotsAvailable = "guestspotsavailable";

        public GamePropertiesItem() : base()
        {
            this.Name = string.Empty;
            this.GuestSpotsAvailable = 0;
        }

        public override string TableName
        {
            get { return "gameProperties"; }
        }

        public int GuestSpotsAvailable { get; set; }
        public string Name { get; set; }

        public override bool Deserialize(Dictionary<string, object> jsonDict)
        {
            // The base columns are read first; a false result there stops before Name is touched.
            if (!base.Deserialize(jsonDict))
            {
                return false;
            }

            string name;
            if (!this.DeserializeString(jsonDict, ColumnNameName, out name))
            {
                return false;
            }
            // Name is set before the guest spots are checked, so a false result can leave Name
            // already updated.
            this.Name = name;

            object value;
            // Convert.ToInt32 turns a JSON number of any numeric type, or a numeric string, into
            // an int: 3L, 3.0 and "3" all give 3. "three" throws FormatException, and a nested
            // object throws InvalidCastException.
            if (jsonDict.TryGetValue(ColumnNameGuestSpotsAvailable, out value))
            {
                try
                {
                    this.GuestSpotsAvailable = Convert.ToInt32(value);
                }
                catch (FormatException)
                {
                    ZalraDor.SafeDebug.LogError("Bad " + ColumnNameGuestSpotsAvailable + " when deserializing game properties.");
                    return false;
                }
                catch (InvalidCastException)
                {
                    ZalraDor.SafeDebug.LogError("Bad " + ColumnNameGuestSpotsAvailable + " when deserializing game properties.");
                    return false;
                }
            }
            else
            {
                ZalraDor.SafeDebug.LogError(ColumnNameGuestSpotsAvailable + " not found when deserializing game properties.");
                return false;
            }

            return true;
        }

        public override string Serialize()
        {
            var dict = new Dictionary<string, object>();

            this.AddID(ref dict);
            dict.Add(ColumnNameName, this.Name);
            dict.Add(ColumnNameGuestSpotsAvailable, this.GuestSpotsAvailable);

            string jsonString = Json.Serialize(dict);
            return jsonString;
        }
    }
}
