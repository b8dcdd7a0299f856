/*
 * Service table row with a numeric item ID and a table name, which offers SerializeDirty beside
 * Serialize and reports Deserialize success as a bool.
 */
using System.Collections.Generic;
using ZalraDor;

namespace TorvaTia
{
    public interface IMobileServiceTableItem
    {
        long ItemID { get; }
        string TableName { get; }
        bool Deserialize(Dictionary<string, object> jsonDict);
        string Serialize();
        string SerializeDirty();
        void Init(ILogger logger);
    }
}
