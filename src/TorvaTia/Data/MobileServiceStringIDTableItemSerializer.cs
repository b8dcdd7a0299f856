/*
 * Generic serializer for string-id items. Its Serialize returns null for any item, and its
 * Deserialize always reports failure and returns default(T), which is null when T is a class.
 */
using System.Collections.Generic;

namespace TorvaTia
{
    public class MobileServiceStringIDTableItemSerializer<T> : IMobileServiceStringIDTableItemSerializer<T> where T : IMobileServiceStringIDTableItem, new()
    {
        public MobileServiceStringIDTableItemSerializer()
        {}

        public string Serialize(T item)
        {
            return null;
        }

        public T Deserialize(Dictionary<string, object> jsonDict, out bool succeeded)
        {
            succeeded = false;
            return default(T);
        }
    }
}
