/*
 * Represents one row of a miniatures table that, on top of the fields its base class handles,
 * carries a model string and three integer settings. It can be built empty with defaults, built
 * from a PortraitAsset for upload, or filled from a parsed JSON row. Deserialize runs the base
 * checks first and then reads its own columns in a fixed order. The two sizing integers are
 * required, while the model columns are optional.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using ZalraDor;

namespace TorvaTia
{
    public class UserMiniaturesItem : AssetTableItem
    {
        /// <summary>
        /// These defaults apply before a row is parsed. SizeCategory starts at 1 while the other
        /// integers start at 0.
        /// </summary>
        public UserMiniaturesItem() : base()
        {
            this.Model = string.Empty;
            this.ModelType = 0;
            this.PreferredFormFactor = 0;
            this.SizeCategory = 1;
        }

        public UserMiniaturesItem(PortraitAsset portrait, string appUserID) : base(appUserID)
        {
            this.assetID = portrait.AssetID;
            this.SanitizedName = portrait.FriendlyName;
            this.Model = portrait.Model;
            // Both values pass through Convert.ToInt32, so they are held as plain integers
            // whatever their type on the portrait.
            this.ModelType = System.Convert.ToInt32(portrait.ModelType);
            this.PreferredFormFactor = System.Convert.ToInt32(portrait.PreferredFormFactor);
            this.SizeCategory = portrait.SizeCategory;
        }

        public const string ColumnNameModel = "model";
        public const string ColumnNameModelType = "modelType";
        public const string ColumnNamePreferredFormFactor = "preferredFormFactor";
        public const string ColumnNameSizeCategory = "sizeCategory";

        private const string ItemTypeDescription = "user miniatures";

        public string Model { get; private set; }
        public int ModelType { get; private set; }
        public int PreferredFormFactor { get; private set; }
        public int SizeCategory { get; private set; }

        public override string TableName
        {
            get { return "userMiniatures"; }
        }

        public override bool Deserialize(Dictionary<string, object> jsonDict)
        {
            if (!base.Deserialize(jsonDict))
            {
                return false;
            }

            // Each parse builds its own NetworkUtility with the logger set by Init. A missing or
            // non-numeric preferredFormFactor or sizeCategory ends parsing with false.
            var networkUtility = new NetworkUtility(logger);

            bool wasSuccessful;
            this.PreferredFormFactor = networkUtility.DeserializeInt(jsonDict, ColumnNamePreferredFormFactor, this.ItemID.ToString(), ItemTypeDescription, out wasSuccessful);

            if (wasSuccessful)
            {
                this.SizeCategory = networkUtility.DeserializeInt(jsonDict, ColumnNameSizeCategory, this.ItemID.ToString(), ItemTypeDescription, out wasSuccessful);
            }
            if (wasSuccessful)
            {
                // modelType is optional. When it is absent or unreadable NetworkUtility still logs
                // the error, then ModelType falls back to 0 and parsing carries on.
                this.ModelType = networkUtility.DeserializeInt(jsonDict, ColumnNameModelType, this.ItemID.ToString(), ItemTypeDescription, out wasSuccessful);
                if (!wasSuccessful)
                {
                    this.ModelType = 0;
                    wasSuccessful = true;
                }
            }
            if (wasSuccessful)
            {
                try
                {
                    // model may be absent or JSON null, and both cases end up as an empty string,
                    // so Model is never null after a successful parse.
                    if (jsonDict.ContainsKey(ColumnNameModel))
                    {
                        this.Model = (string)jsonDict[ColumnNameModel];
                    }
                    else
                    {
                        this.Model = string.Empty;
                    }
                    if (this.Model == null)
                    {
                        this.Model = string.Empty;
                    }
                }
                catch (OverflowException)
                {
                    ZalraDor.SafeDebug.LogError("Overflow when deserializing miniature Model.");
                    wasSuccessful = false;
                }
            }

            // False here means a required integer failed; properties read before the failure keep
            // their new values.
            return wasSuccessful;
        }

        /// <summary>
        /// Writes every column by name for an insert, with the deleted flag always false. There is
        /// no id column, so the row's numeric id is not part of the body.
        /// </summary>
        public override string Serialize()
        {
            var dict = new Dictionary<string, object>();
            dict.Add(ColumnNameAppUserID, this.AppUserID);
            dict.Add(ColumnNameAssetID, this.AssetID);
            dict.Add(ColumnNameFriendlyName, this.SanitizedName);
            dict.Add(ColumnNameIsDeleted, false);
            dict.Add(ColumnNameModel, this.Model);
            dict.Add(ColumnNameModelType, this.ModelType);
            dict.Add(ColumnNamePreferredFormFactor, this.PreferredFormFactor);
            dict.Add(ColumnNameSizeCategory, this.SizeCategory);

            string jsonString = Json.Serialize(dict);

            ZalraDor.SafeDebug.Log("UserMiniaturesItem serialised as: '" + jsonString + "'");
            return jsonString;
        }
    }
}
