/*
 * Base for rows of the asset tables: it reads the shared columns from a JSON dictionary after the
 * base row's own fields and writes back only the deleted flag. The asset id is required and must
 * parse as a GUID; the app user and the friendly name are optional and keep their empty defaults
 * when absent, and a missing or non-bool isDeleted reads as false. Deserialize clears IsDirty and
 * only the IsDeleted setter sets it, so a changed flag is what SerializeDirty sends.
 */
using MiniJSON;
using System;
using System.Collections.Generic;

namespace TorvaTia
{
    /// <summary>
    /// A row of a table of the user's own assets (maps, miniatures): whose it is, which asset, its name,
    /// and whether the user deleted it.
    /// </summary>
    public abstract class AssetTableItem : MobileServiceTableItem, IAssetTableItem
    {
        public AssetTableItem() : base()
        {
            this.assetID = Guid.Empty;
            this.isDeleted = false;
            this.AppUserID = string.Empty;
            this.SanitizedName = string.Empty;
        }

        public AssetTableItem(string appUserID) : this()
        {
            this.AppUserID = appUserID;
        }

        public const string ColumnNameAppUserID = "appuserid";
        public const string ColumnNameAssetID = "assetId";
        public const string ColumnNameFriendlyName = "friendlyName";
        public const string ColumnNameIsDeleted = "isDeleted";

        public string AppUserID { get; protected set; }

        public Guid AssetID
        {
            get { return this.assetID; }
        }

        public bool IsDeleted
        {
            get { return this.isDeleted; }
            set
            {
                // Setting the same value leaves IsDirty alone, so a row is not written back unless
                // its flag really changed.
                if (this.isDeleted != value)
                {
                    this.isDeleted = value;
                    this.IsDirty = true;
                }
            }
        }

        public string SanitizedName { get; protected set; }

        public override bool Deserialize(Dictionary<string, object> jsonDict)
        {
            if (!base.Deserialize(jsonDict))
            {
                return false;
            }

            object value;

            // Rows written by old versions of the app have no app user.
            if (jsonDict.TryGetValue(ColumnNameAppUserID, out value))
            {
                this.AppUserID = value as string ?? string.Empty;
            }

            // On failure the row is rejected; a present but unparsable value leaves assetID at
            // Guid.Empty, since TryParse writes its out field either way.
            if (!jsonDict.TryGetValue(ColumnNameAssetID, out value) || !(value is string) || !Guid.TryParse((string)value, out this.assetID))
            {
                ZalraDor.SafeDebug.LogError("Missing or bad " + ColumnNameAssetID + " when deserializing asset table item " + this.ItemID + ".");
                return false;
            }

            if (jsonDict.TryGetValue(ColumnNameFriendlyName, out value))
            {
                this.SanitizedName = value as string ?? string.Empty;
            }

            this.isDeleted = jsonDict.TryGetValue(ColumnNameIsDeleted, out value) && value is bool && (bool)value;
            // A freshly read row matches the service copy, so it starts clean.
            this.IsDirty = false;

            return true;
        }

        public override string SerializeDirty()
        {
            var dict = new Dictionary<string, object>();
            dict.Add(ColumnNameIsDeleted, this.IsDeleted);

            return Json.Serialize(dict);
        }

        /// <summary>
        /// Protected so derived rows can set it from their own source, such as a map asset.
        /// </summary>
        protected Guid assetID;

        #region private variables
        private bool isDeleted;
        #endregion
    }
}
