/*
 * Base for table rows identified by a numeric id read from the id column. It parses that id as a
 * 64-bit integer, tracks an IsDirty flag that subclasses may set, and leaves full and dirty-only
 * serialization to subclasses. Init must supply a logger before Deserialize, since the overflow
 * path writes to it.
 */
using MiniJSON;
using System;
using System.Collections.Generic;

namespace TorvaTia
{
    public abstract class MobileServiceTableItem : IMobileServiceTableItem
    {
        public MobileServiceTableItem()
        {
            this.IsDirty = false;
            this.logger = null;
        }

        public const string ColumnNameItemID = "id";

        public bool IsDirty { get; protected set; }

        protected ZalraDor.ILogger logger;

        public void Init(ZalraDor.ILogger logger)
        {
            this.logger = logger;
        }

        public virtual bool Deserialize(Dictionary<string, object> jsonDict)
        {
            if (jsonDict.ContainsKey(MobileServiceTableItem.ColumnNameItemID))
            {
                try
                {
                    // Convert.ToInt64 accepts the number forms a JSON parser yields, so 42 and
                    // 42.0 both give 42. A value beyond the long range is logged and returns
                    // false.
                    this.itemID = Convert.ToInt64(jsonDict[MobileServiceTableItem.ColumnNameItemID]);
                    return true;
                }
                catch (OverflowException)
                {
                    this.logger.LogError("OverflowException when converting id during deserialization.");
                    return false;
                }
            }
            else
            {
                // A row without an id is rejected without logging.
                return false;
            }
        }

        public abstract string Serialize();
        public abstract string SerializeDirty();

        public long ItemID
        {
            get { return this.itemID; }
        }

        public abstract string TableName { get; }

        #region private variables
        private long itemID;
        #endregion
    }
}
