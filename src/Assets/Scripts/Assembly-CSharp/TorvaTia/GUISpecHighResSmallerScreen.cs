/*
 * Keeps the doubled high-resolution metrics but shrinks label spacing and thumbnails by a quarter
 * for smaller screens. For example, ThumbnailDisplaySize is 128 times 2 times 0.75, which is 192,
 * and LabelVerticalMargin is 10 times 2 times 0.75, which is 15.
 */
using UnityEngine;

namespace TorvaTia
{
    public class GUISpecHighResSmallerScreen : GUISpecHighResBiggerScreen
    {
        public GUISpecHighResSmallerScreen()
        : base()
        {
            
        }
        
        public override float LabelVerticalMargin { get { return base.LabelVerticalMargin * 0.75f; } }
        
        /// <summary>
        /// Reads the parent's values rather than this class's shrunk overrides, so the portrait
        /// size stays 192 by 256 while thumbnails display at 144 by 192.
        /// </summary>
        public override Vector2 NewMiniaturePortraitSize { get { return new Vector2(base.ThumbnailDisplayTallWidth, base.ThumbnailDisplaySize); } }
        
        public override float ThumbnailDisplaySize { get { return base.ThumbnailDisplaySize * 0.75f; } }
        public override float ThumbnailDisplayTallWidth { get { return base.ThumbnailDisplayTallWidth * 0.75f; } }
        public override Vector2 ThumbnailMargin { get { return base.ThumbnailMargin * 0.75f; } }
        public override Vector2 ThumbnailNameSize { get { return base.ThumbnailNameSize * 0.75f; } }
    }
}
