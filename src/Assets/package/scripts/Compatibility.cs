using System.Collections.Generic;
using UnityEngine;

namespace Old
{
    /// <summary>
    /// Flat record of an older saved map entry, with a separate thumbnail path for each size.
    /// </summary>
    public class UserMap
    {
        public string TexturePath;
        public string ThumbnailPath128;
        public string ThumbnailPath256;
        public string FriendlyName;
        public Vector2 Offset;
        public float PixelsPerSquare;
    }

    //this serves as intermediary for reading in old xml data
    public class UserMapCollection
    {
        public int Version;
        public List<UserMap> Maps;

        /// <summary>
        /// Version starts at 0 and Maps starts empty, so an instance never begins with a null list.
        /// </summary>
        public UserMapCollection()
        {
            Version = 0;
            Maps = new List<UserMap>();
        }
    }

    //this serves as intermediary for reading in old xml data
    public class UserPortrait
    {
        public string TexturePath;
        public string ThumbnailPath128;
        public string ThumbnailPath256;
        public string FriendlyName;
        public bool IsTall;
        public string PreferredFormFactor;
        public int PreferredSize;
    }


    //this serves as intermediary for reading in old xml data
    public class UserPortraitsCollection
    {
        public int Version;
        public List<UserPortrait> Portraits;

        /// <summary>
        /// Same defaults as UserMapCollection: version 0 and an empty Portraits list.
        /// </summary>
        public UserPortraitsCollection()
        {
            Version = 0;
            Portraits = new List<UserPortrait>();
        }
    }
}
