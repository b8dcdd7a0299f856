/*
 * Base type for assets. It holds three settable values per asset (ID, friendly name and texture
 * name) and a set of fixed naming properties. The naming properties supply folder names, file-name
 * suffixes, sizes and the file extension that path-building code combines. The virtual ones let an
 * asset type change suffixes, texture sizes and store names; the others are the same for every
 * type. AssetCollection creates a throwaway instance just to read these values.
 */
namespace TorvaTia
{
    using System;

    public abstract class AssetBase : IAsset
    {
        public AssetBase()
        {
            // A new asset has an empty ID and name and a null texture name until they are
            // assigned.
            this.AssetID = Guid.Empty;
            this.FriendlyName = string.Empty;
            this.TextureName = null;
        }

        /// <summary>
        /// The extra thumbnail suffixes default to the same text as the subfolder names, so a small
        /// extra thumbnail of "x" is named "xthumb128".
        /// </summary>
        public virtual string ExtraThumbnailSmallFileNameSuffix
        {
            get
            {
                return "128";
            }
        }

        public virtual string ExtraThumbnailMediumFileNameSuffix
        {
            get
            {
                return "256";
            }
        }

        public virtual string IncludedTextureSuffix
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The included thumbnail suffixes default to empty, so included thumbnail names end in
        /// "thumb".
        /// </summary>
        public virtual string IncludedThumbnailSmallFileNameSuffix
        {
            get
            {
                return string.Empty;
            }
        }

        public virtual string IncludedThumbnailMediumFileNameSuffix
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The texture sizes default to 1; subclasses are expected to override them.
        /// </summary>
        public virtual int TextureMediumSize
        {
            get
            {
                return 1;
            }
        }

        public virtual int TextureSmallSize
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// The store and resources names default to null in the base type.
        /// </summary>
        public virtual string DownloadedStoreFileName
        {
            get
            {
                return null;
            }
        }

        public virtual string ResourcesFolder
        {
            get
            {
                return null;
            }
        }

        public virtual string StoreFolder
        {
            get
            {
                return null;
            }
        }

        public virtual string UserStoreFileName
        {
            get
            {
                return null;
            }
        }

        public virtual string UserStoreBackupFileName
        {
            get
            {
                return null;
            }
        }

        public Guid AssetID { get; set; }

        public string FriendlyName { get; set; }

        public string TextureName { get; set; }

        /// <summary>
        /// Given without a dot; ExtraThumbnailRelativePath adds the dot itself.
        /// </summary>
        public string FileExtension
        {
            get
            {
                return "png";
            }
        }

        public string ExtraTextureMediumFolder
        {
            get
            {
                return "Medium";
            }
        }

        public string ExtraTextureSmallFolder
        {
            get
            {
                return "Small";
            }
        }

        public string IncludedTextureMediumFolder
        {
            get
            {
                return string.Empty;
            }
        }

        public string IncludedTextureSmallFolder
        {
            get
            {
                return string.Empty;
            }
        }

        public string ThumbnailFolder
        {
            get
            {
                return "Thumbnails";
            }
        }

        /// <summary>
        /// These subfolder names are the text form of ThumbnailSmallSize and ThumbnailMediumSize.
        /// </summary>
        public string ThumbnailHalfSubFolder
        {
            get
            {
                return "128";
            }
        }

        public string ThumbnailDefaultSubFolder
        {
            get
            {
                return "256";
            }
        }

        /// <summary>
        /// AssetCollection compares a requested size with this value: 256 selects the "256" folder,
        /// and any other size selects "128".
        /// </summary>
        public int ThumbnailMediumSize
        {
            get
            {
                return 256;
            }
        }

        public int ThumbnailSmallSize
        {
            get
            {
                return 128;
            }
        }
    }
}
