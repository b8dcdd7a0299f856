/*
 * Describes a stored asset by its ID, display name and texture name, plus the folder, file names
 * and extension used to keep it.
 */
using System;

namespace TorvaTia
{
    public interface IAsset
    {
        string StoreFolder { get; }
        string UserStoreFileName { get; }
        string UserStoreBackupFileName { get; }
        string FileExtension { get; }
        string FriendlyName { get; }
        Guid AssetID { get; }
        string TextureName { get; }
    }
}
