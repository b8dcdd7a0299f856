/*
 * Table rows identified by a string ID, serialised to a string and read back from a parsed
 * dictionary, together with a matching serializer interface.
 */
using System.Collections.Generic;
using ZalraDor;

namespace TorvaTia
{
    public interface IMobileServiceStringIDTableItem
    {
        string TableName { get; }
        string ID { get; }
        bool Deserialize(Dictionary<string, object> jsonDict);
        string Serialize();
        void Init(ILogger logger);
    }

    public interface IMobileServiceStringIDTableItemSerializer<T> where T : IMobileServiceStringIDTableItem
    {
        string Serialize(T item);
        /// <summary>
        /// Unlike the item's own Deserialize, this returns the item and reports success through the
        /// out flag.
        /// </summary>
        T Deserialize(Dictionary<string, object> jsonDict, out bool succeeded);
    }
}
