/*
 * Holds rows of a table whose items carry string ids, keyed by that id, and fills them from a
 * parsed JSON array. Unlike the numeric-id table, it rejects the whole list when the list is null
 * or holds any non-object element. A repeated id replaces the earlier item instead of throwing.
 */
using System.Collections.Generic;

namespace TorvaTia
{
    public class MobileServiceStringIDTable<T> : IMobileServiceStringIDTable<T> where T : IMobileServiceStringIDTableItem, new()
    {
        public MobileServiceStringIDTable(ZalraDor.ILogger logger)
        {
            this.items = new Dictionary<string, T>();
            this.logger = logger;
        }

        public Dictionary<string, T> items { get; set; }
        public string Name
        {
            get
            {
                // TableName is an instance property on T, so a throwaway T is built on each access
                // just to read it.
                T skeleton = new T();
                return skeleton.TableName;
            }
        }

        public void Clear()
        {
            this.items.Clear();
        }

        public virtual bool Deserialize(List<object> jsonList)
        {
            ZalraDor.SafeDebug.Log("MobileServiceStringIDTable.Deserialize()");

            if (jsonList == null)
            {
                this.logger.LogError("jsonList null when deserializing MobileServiceStringIDTable.");
                return false;
            }

            foreach (var obj in jsonList)
            {
                if (obj is Dictionary<string, object>)
                {
                    T item = new T();
                    item.Init(this.logger);

                    var dict = (Dictionary<string, object>)obj;
                    if (item.Deserialize(dict))
                    {
                        this.items[item.ID] = item;
                    }
                    else
                    {
                        // Returning here leaves the items parsed before the failing row in the
                        // dictionary.
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        private ZalraDor.ILogger logger;
    }
}
