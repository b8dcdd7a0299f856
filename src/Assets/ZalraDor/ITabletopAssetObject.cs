using System;

namespace ZalraDor
{
    /// <summary>
    /// An object that was added by the creator, i.e. an Asset.
    /// </summary>
    public interface ITabletopAssetObject
    {
        /// <summary>
        /// AssetID and Guid are two separate properties, so don't treat them as interchangeable.
        /// </summary>
        Guid AssetID { get; }
        Guid Guid { get; }
    }
}
