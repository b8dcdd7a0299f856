/*
 * Supplies the baseline IGUISpec layout numbers. They are used as is for low-resolution bigger
 * screens and serve as the base that the other specs scale or shrink. Almost every member is
 * virtual and returns a constant. A few are computed from other virtual members, so a subclass
 * that changes an input changes them as well without overriding them.
 */
using UnityEngine;

namespace TorvaTia
{
    public class GUISpecLowResBiggerScreen : IGUISpec
    {
        public GUISpecLowResBiggerScreen()
        {
        }
        
        public virtual float ButtonHeight { get { return 30f; } }
        public virtual float ButtonHorizontalMargin { get { return 7f; } }
        public virtual float ButtonVerticalMargin { get { return 7f; } }
        public virtual float ButtonLogInSize { get { return 64f; } }
        public virtual float CheckBoxMinHeight { get { return 34f; } }
        public virtual float CheckBoxHorizontalMargin { get { return 10f; } }
        public virtual float CheckBoxVerticalMargin { get { return 10f; } }
        
        /// <summary>
        /// An integer that the high-resolution spec does not scale.
        /// </summary>
        public virtual int EmailTextFieldLength { get { return 70; } }
        
        
        public virtual float LabelHorizontalMargin { get { return 7f; } }
        public virtual float LabelVerticalMargin { get { return 10f; } }
        public virtual float LabelTextToPageButtonTextAlignmentVerticalCorrection { get { return 4f; } }
        
        
        /// <summary>
        /// Takes the larger of 40% of the screen width and the threshold, then caps it at half the
        /// screen width less two text field margins and one label margin. At width 1024: max(409.6,
        /// 568) is 568, the cap is 512 minus 14 minus 7, which is 491, and the result is 491. At
        /// width 3000 the result is 1200, the 40% term.
        /// </summary>
        public virtual float LongTextFieldWidth {
            get {
                float effective = Mathf.Max(Screen.width * 0.4f, TextFieldFullWidthThresholdSize);
                return Mathf.Min(Screen.width * 0.5f - 2 * TextFieldExtraHorizontalMargin - LabelHorizontalMargin, effective);
            }
        }
        
        public virtual Vector2 LogoSize { get { return new Vector2(349f, 30f); } }
        
        
        /// <summary>
        /// Not virtual, so no subclass can override it. The high-resolution spec hides it with new,
        /// and callers holding a reference of this type always get 5.
        /// </summary>
        public float LogoTopMargin { get { return 5f; } }
        
        
        
        /// <summary>
        /// Follows NewMiniatureSizeFieldWidth, so it is 44 here and 88 in the high-resolution spec.
        /// </summary>
        public virtual float NewMapWidthFieldWidth { get { return NewMiniatureSizeFieldWidth; } }
        /// <summary>
        /// Not virtual and not hidden by the specs derived from this one, so each of them returns
        /// 10.
        /// </summary>
        public int NewMapOffsetMaxLength { get { return 10; } }
        
        public virtual float NewMapScale { get { return 1f; } }
        /// <summary>
        /// Built from the two thumbnail members through virtual dispatch, so it follows their
        /// overrides. Here it is 96 by 128.
        /// </summary>
        public virtual Vector2 NewMiniaturePortraitSize { get { return new Vector2(ThumbnailDisplayTallWidth, ThumbnailDisplaySize); } }
        public virtual float NewMiniatureSizeFieldWidth { get { return 44f; } }
        /// <summary>
        /// Toolbar height plus label margin: 44 + 10 = 54 here, 88 + 20 = 108 in the
        /// high-resolution spec, and 44 + 7.5 = 51.5 for low-resolution smaller screens.
        /// </summary>
        public virtual float PageContentTop { get { return ToolbarHeight + LabelVerticalMargin; } }
        public virtual float PopoverButtonSize { get { return 64f; } }
        public virtual float PopoverToolbarHeight { get { return 66f; } }
        
        /// <summary>
        /// Baseline factor of 1. The high-resolution spec returns 2 and multiplies its sizes by it.
        /// </summary>
        public virtual float Scale{ get { return 1; } }
        public virtual float ShadowOffset { get { return 1f; } }
        public virtual float ShadowRadius { get { return 4f; } }
        
        public virtual Vector2 SignatureSize { get { return new Vector2(14f, 18f); } }
        public virtual float TextFieldExtraHorizontalMargin { get { return 7f; } }
        public virtual float TextFieldExtraVerticalMargin { get { return 4f; } }
        public virtual float TextFieldFullWidthThresholdSize { get { return 568f; } }
        
        
        public virtual float ThumbnailDisplaySize { get { return 128f; } }
        public virtual float ThumbnailDisplayTallWidth { get { return 96f; } }
        public virtual Vector2 ThumbnailMargin{ get{ return new Vector2(8f, 24f); } }
        public virtual Vector2 ThumbnailNameSize { get { return new Vector2(128f, 68f); } }
        public virtual int ThumbnailTextureSize { get { return 128; } }
        
        public virtual float ToolbarButtonHorizontalMargin { get { return 1f; } }
        public virtual float ToolbarButtonSize { get { return 42f; } }
        public virtual float ToolbarButtonVerticalMargin { get { return 1f; } }
        public virtual float ToolbarHeight { get { return 44f; } }
        /// <summary>
        /// Not overridden by the high-resolution spec, so it stays 1024 there.
        /// </summary>
        public virtual float ToolbarImageWidth { get { return 1024f; } }
        
        public virtual float ViewDropShadowLength { get { return 4f; } }
    }
}
