/*
 * A row of the userMaps table describing a map the user owns: on top of the shared asset columns
 * it carries the map's offset in squares and its size. It is built either empty, for Deserialize
 * to fill from a service row, or from a MapAsset for insertion. Serialize writes every column for
 * a full write, while Deserialize reads the three numbers through NetworkUtility with the logger
 * field.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using ZalraDor;

namespace TorvaTia
{
    public class UserMapsItem : AssetTableItem
    {
        public UserMapsItem() : base()
        {
            // Zero until Deserialize fills them.
            this.OffsetX = 0f;
            this.OffsetY = 0f;
            this.Size = 0f;
        }

        /// <summary>
        /// Copies the id, name, offset and size from the map; Init runs here so the logger is set
        /// for this row.
        /// </summary>
        public UserMapsItem(MapAsset map, string appUserID, ILogger logger) : base(appUserID)
        {
            this.Init(logger);
            this.assetID = map.AssetID;
            this.SanitizedName = map.FriendlyName;
            this.OffsetX = map.OffsetInSquares.x;
            this.OffsetY = map.OffsetInSquares.y;
            this.Size = map.SizeInSquares;
        }

        public const string ColumnNameOffsetX = "offsetX";
        public const string ColumnNameOffsetY = "offsetY";
        public const string ColumnNameSize = "size";

        private const string ItemTypeDescription = "user maps";

        public float OffsetX { get; private set; }
        public float OffsetY { get; private set; }
        public float Size { get; private set; }

        public override string TableName
        {
            get { return "userMaps"; }
        }

        public override bool Deserialize(Dictionary<string, object> jsonDict)
        {
            if (!base.Deserialize(jsonDict))
            {
                return false;
            }

            var networkUtility = new NetworkUtility(logger);

            bool wasSuccessful;
            // The three numbers are read in order, each only if the one before it succeeded; the
            // first failure stops the rest and leaves them at their earlier values.
            this.OffsetX = networkUtility.DeserializeSingle(jsonDict, ColumnNameOffsetX, this.ItemID.ToString(), ItemTypeDescription, out wasSuccessful);

            if (wasSuccessful)
            {
                this.OffsetY = networkUtility.DeserializeSingle(jsonDict, ColumnNameOffsetY, this.ItemID.ToString(), ItemTypeDescription, out wasSuccessful);
            }
            if (wasSuccessful)
            {
                this.Size = networkUtility.DeserializeSingle(jsonDict, ColumnNameSize, this.ItemID.ToString(), ItemTypeDescription, out wasSuccessful);
            }

            // Reflects the last read attempted, so false means at least one column was missing or
            // unreadable.
            return wasSuccessful;
        }

        public override string Serialize()
        {
            var dict = new Dictionary<string, object>();
            dict.Add(ColumnNameAppUserID, this.AppUserID);
            dict.Add(ColumnNameAssetID, this.AssetID.ToString());
            dict.Add(ColumnNameFriendlyName, this.SanitizedName);
            // A full write always records the map as not deleted; a deleted flag is only sent
            // through SerializeDirty.
            dict.Add(ColumnNameIsDeleted, false);
            dict.Add(ColumnNameOffsetX, this.OffsetX);
            dict.Add(ColumnNameOffsetY, this.OffsetY);
            dict.Add(ColumnNameSize, this.Size);

            string jsonString = Json.Serialize(dict);

            // The whole JSON, including the app user id, goes to the log.
            ZalraDor.SafeDebug.Log("UserMapsItem serialised as: '" + jsonString + "'");
            return jsonString;
        }
    }
}
