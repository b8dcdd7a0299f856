/*
 * Extends a service table row with an asset ID, an owning app user ID, a sanitized name and a
 * deleted flag.
 */
using System;

namespace TorvaTia
{
    public interface IAssetTableItem : IMobileServiceTableItem
    {
        Guid AssetID { get; }
        bool IsDeleted { get; }
        string SanitizedName { get; }
        string AppUserID { get; }
    }
}
