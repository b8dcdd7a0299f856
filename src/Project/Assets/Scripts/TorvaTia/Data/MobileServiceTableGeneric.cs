/*
 * Keeps table rows as items of type T keyed by their numeric ItemID, filling the dictionary page
 * by page as the base class's paged read hands over parsed arrays. Each row gets a fresh T, which
 * is given the table's logger through Init and then parses itself.
 */
using System;
using System.Collections.Generic;

namespace TorvaTia
{
    public class MobileServiceTableGeneric<T> : MobileServiceTable where T : IMobileServiceTableItem, new()
    {
        public MobileServiceTableGeneric(string tableName, IMobileServiceClient client, IMainThreadTasks mainThreadTasks, ZalraDor.ILogger logger) : base(tableName, client, logger)
        {
            this.items = new Dictionary<long, T>();
            this.notUsedUserMaps = new Dictionary<long, UserMapsItem>();
            this.notUsedUserMiniatures = new Dictionary<long, UserMiniaturesItem>();
        }

        public override void Clear()
        {
            this.items.Clear();
        }

        protected override bool Deserialize(List<object> jsonList)
        {
            ZalraDor.SafeDebug.Log("MobileServiceTableGeneric.Deserialize() rows: " + jsonList.Count);

            // Array elements that are not JSON objects are skipped here, yet they still count
            // toward the page size that the base class compares with RequestTop.
            foreach (var obj in jsonList)
            {
                if (obj is Dictionary<string, object>)
                {
                    T item = new T();
                    // Init comes first so the item's logger is already set if its own Deserialize
                    // needs to report an error.
                    item.Init(this.logger);

                    var dict = (Dictionary<string, object>)obj;
                    if (item.Deserialize(dict))
                    {
                        // Add throws ArgumentException if an ItemID is already stored, so rows
                        // held from an earlier read collide unless Clear ran first.
                        this.items.Add(item.ItemID, item);
                    }
                    else
                    {
                        // The first rejected row ends the page with false, and rows before it stay
                        // in items.
                        return false;
                    }
                }
            }

            ZalraDor.SafeDebug.Log("MobileServiceTableGeneric.Deserialize() succeeded.");
            return true;
        }

        protected Dictionary<long, T> items;

        #region private variables
        private Dictionary<long, UserMapsItem> notUsedUserMaps;
        private Dictionary<long, UserMiniaturesItem> notUsedUserMiniatures;
        #endregion
    }
}
