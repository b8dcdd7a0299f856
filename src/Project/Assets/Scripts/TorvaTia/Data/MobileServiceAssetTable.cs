/*
 * Keeps the rows read by the generic table in items and derives two lists from them, active and
 * deleted, which callers read by position. The lists change only when RefreshActiveAndDeleted
 * rebuilds them or Clear empties them, so after a read or a change to a row's IsDeleted they stay
 * stale until the next refresh. Lookups by index or by active asset id go through the lists;
 * TryGetValue searches every row.
 */
using System;
using System.Collections.Generic;

namespace TorvaTia
{
    /// <summary>
    /// A table of the user's assets read from the mobile service, split into the active and the deleted assets
    /// (in the order read) by RefreshActiveAndDeleted.
    /// </summary>
    public class MobileServiceAssetTable<T> : MobileServiceTableGeneric<T>, IMobileServiceAssetTable<T> where T : IAssetTableItem, new()
    {
        public MobileServiceAssetTable(string tableName, IMobileServiceClient client, IMainThreadTasks mainThreadTasks, ZalraDor.ILogger logger)
            : base(tableName, client, mainThreadTasks, logger)
        {
            this.activeItems = new List<T>();
            this.deletedItems = new List<T>();
        }

        public int ActiveCount
        {
            get { return this.activeItems.Count; }
        }

        public int DeletedCount
        {
            get { return this.deletedItems.Count; }
        }

        /// <summary>
        /// Empties the base rows and both derived lists, so both counts read zero afterwards.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            this.activeItems.Clear();
            this.deletedItems.Clear();
        }

        /// <summary>
        /// An index outside 0 to ActiveCount minus 1 gives false with both outputs set to empty
        /// strings.
        /// </summary>
        public bool GetActiveAssetIDAndName(int index, out string assetID, out string sanitizedName)
        {
            T item;
            if (TryGetActiveAsset(index, out item))
            {
                assetID = item.AssetID.ToString();
                sanitizedName = item.SanitizedName;
                return true;
            }
            assetID = string.Empty;
            sanitizedName = string.Empty;
            return false;
        }

        public bool GetDeletedAssetID(int index, out string assetID)
        {
            // For example, index 3 with three deleted rows gives false and an empty id.
            if (index >= 0 && index < this.deletedItems.Count)
            {
                assetID = this.deletedItems[index].AssetID.ToString();
                return true;
            }
            assetID = string.Empty;
            return false;
        }

        public void RefreshActiveAndDeleted()
        {
            // Cleared first so that repeated refreshes do not add the same rows twice.
            this.activeItems.Clear();
            this.deletedItems.Clear();

            foreach (T item in this.items.Values)
            {
                if (item.IsDeleted)
                {
                    this.deletedItems.Add(item);
                }
                else
                {
                    this.activeItems.Add(item);
                }
            }

            ZalraDor.SafeDebug.Log("MobileServiceAssetTable " + this.TableName + " active: " + this.activeItems.Count + ", deleted: " + this.deletedItems.Count);
        }

        /// <summary>
        /// Linear search of the active list only; if two active rows share an asset id, the first
        /// in list order is returned.
        /// </summary>
        public bool TryGetActiveAsset(Guid assetID, out T asset)
        {
            foreach (T item in this.activeItems)
            {
                if (item.AssetID == assetID)
                {
                    asset = item;
                    return true;
                }
            }
            asset = default(T);
            return false;
        }

        public bool TryGetActiveAsset(int index, out T value)
        {
            if (index >= 0 && index < this.activeItems.Count)
            {
                value = this.activeItems[index];
                return true;
            }
            value = default(T);
            return false;
        }

        /// <summary>
        /// Unlike TryGetActiveAsset, this searches all rows read, so it also finds a deleted row,
        /// and it does not need a refresh first.
        /// </summary>
        public bool TryGetValue(Guid assetID, out T value)
        {
            foreach (T item in this.items.Values)
            {
                if (item.AssetID == assetID)
                {
                    value = item;
                    return true;
                }
            }
            value = default(T);
            return false;
        }

        #region private variables
        private List<T> activeItems;
        private List<T> deletedItems;
        #endregion
    }
}
