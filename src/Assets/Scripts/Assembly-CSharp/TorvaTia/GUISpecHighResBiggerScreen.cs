/*
 * Doubles the low-resolution, bigger-screen layout metrics for high-resolution screens. Scale
 * returns 2, and nearly every size, margin and vector override returns the base value times Scale.
 * Because Scale is virtual, a subclass that overrides it changes all of these at once. Members the
 * base derives from other virtual members, such as PageContentTop, LongTextFieldWidth and
 * NewMapWidthFieldWidth, are not overridden here; they pick up the doubled inputs through virtual
 * dispatch.
 */
using UnityEngine;

namespace TorvaTia
{
	public class GUISpecHighResBiggerScreen : GUISpecLowResBiggerScreen
	{
		public GUISpecHighResBiggerScreen()
			: base()
		{
		}

		public override float ButtonHeight { get { return base.ButtonHeight * Scale; } }
        public override float ButtonHorizontalMargin { get { return base.ButtonHorizontalMargin * Scale; } }
        public override float ButtonVerticalMargin { get { return base.ButtonVerticalMargin * Scale; } }
        public override float ButtonLogInSize { get { return base.ButtonLogInSize * Scale; } }
        public override float CheckBoxMinHeight { get { return base.CheckBoxMinHeight * Scale; } }
        public override float CheckBoxHorizontalMargin { get { return base.CheckBoxVerticalMargin * Scale; } }
        public override float CheckBoxVerticalMargin { get { return base.CheckBoxVerticalMargin * Scale; } }
        public override float LabelHorizontalMargin { get { return base.LabelHorizontalMargin * Scale; } }
        public override float LabelVerticalMargin { get { return base.LabelVerticalMargin * Scale; } }
        public override float LabelTextToPageButtonTextAlignmentVerticalCorrection { get { return base.LabelTextToPageButtonTextAlignmentVerticalCorrection * Scale; } }
        /// <summary>
        /// Multiplying a Vector2 by a float scales both components, so 349 by 30 becomes 698 by 60.
        /// </summary>
        public override Vector2 LogoSize { get { return base.LogoSize * Scale; } }
        
        /// <summary>
        /// Declared with new because the base property is not virtual. Only code holding this
        /// object through this type or a subclass type sees 10; through a GUISpecLowResBiggerScreen
        /// reference it is 5.
        /// </summary>
        public new float LogoTopMargin { get { return base.LogoTopMargin * Scale; } }
        
        public override float NewMapScale{ get { return base.NewMapScale * Scale; } }
        /// <summary>
        /// Not multiplied by Scale. The base getter builds the vector from
        /// ThumbnailDisplayTallWidth and ThumbnailDisplaySize, which dispatch to the overrides
        /// below, so it already returns 192 by 256. Scaling again would give 384 by 512.
        /// </summary>
        public override Vector2 NewMiniaturePortraitSize { get { return base.NewMiniaturePortraitSize; } }
        public override float NewMiniatureSizeFieldWidth { get { return base.NewMiniatureSizeFieldWidth * Scale; } }
        public override float PopoverButtonSize { get { return base.PopoverButtonSize * Scale; } }
        public override float PopoverToolbarHeight { get { return base.PopoverToolbarHeight * Scale; } }
        
        /// <summary>
        /// Every scaled member reads this value. For example, ButtonHeight 30 becomes 60.
        /// </summary>
        public override float Scale { get { return 2; } }
        public override float ShadowOffset { get { return base.ShadowOffset * Scale; } }
        public override float ShadowRadius { get { return base.ShadowRadius * Scale; } }
        
        public override Vector2 SignatureSize { get { return base.SignatureSize * Scale; } }
        public override float TextFieldExtraHorizontalMargin { get { return base.TextFieldExtraHorizontalMargin * Scale; } }
        public override float TextFieldExtraVerticalMargin { get { return base.TextFieldExtraVerticalMargin * Scale; } }
        public override float TextFieldFullWidthThresholdSize { get { return base.TextFieldFullWidthThresholdSize * Scale; } }
        
        
        public override float ThumbnailDisplaySize { get { return base.ThumbnailDisplaySize * Scale; } }
        public override float ThumbnailDisplayTallWidth { get { return base.ThumbnailDisplayTallWidth * Scale; } }
        public override Vector2 ThumbnailMargin { get { return base.ThumbnailMargin * Scale; } }
        public override Vector2 ThumbnailNameSize { get { return base.ThumbnailNameSize * Scale; } }
        /// <summary>
        /// The cast keeps the multiplication in integers, so 128 becomes 256.
        /// </summary>
        public override int ThumbnailTextureSize { get { return base.ThumbnailTextureSize * (int)Scale; } }
        
        public override float ToolbarButtonHorizontalMargin { get { return base.ToolbarButtonHorizontalMargin * Scale; } }
        public override float ToolbarButtonSize { get { return base.ToolbarButtonSize * Scale; } }
        public override float ToolbarButtonVerticalMargin { get { return base.ToolbarButtonVerticalMargin * Scale; } }
        public override float ToolbarHeight { get { return base.ToolbarHeight * Scale; } }
        public override float ViewDropShadowLength { get { return base.ViewDropShadowLength * Scale; } }
	}
}
