/*
 * Read-only GUI layout measures: sizes and margins for buttons, checkboxes, labels, text fields,
 * toolbars, popovers, thumbnails, the logo and the signature, plus widths and limits for the
 * new-map and new-miniature fields.
 */
using UnityEngine;

namespace TorvaTia
{
    public interface IGUISpec
    {
        float ButtonHeight { get; }
        float ButtonHorizontalMargin{ get; }
        float ButtonVerticalMargin { get; }
        float ButtonLogInSize{ get; }
        float CheckBoxMinHeight{ get; }
        float CheckBoxHorizontalMargin{ get; }
        float CheckBoxVerticalMargin{ get; }
        /// <summary>
        /// EmailTextFieldLength, NewMapOffsetMaxLength and ThumbnailTextureSize are ints; every
        /// other member is a float or a Vector2.
        /// </summary>
        int EmailTextFieldLength { get; }
        float LabelHorizontalMargin{ get; }
        float LabelVerticalMargin{ get; }
        /// <summary>
        /// Vertical correction that aligns label text with page-button text.
        /// </summary>
        float LabelTextToPageButtonTextAlignmentVerticalCorrection { get; }
        float LongTextFieldWidth{ get; }
        Vector2 LogoSize { get; }
        float LogoTopMargin{ get; }
        float NewMapWidthFieldWidth{ get; }
        int NewMapOffsetMaxLength { get; }
        float NewMapScale { get; }
        float NewMiniatureSizeFieldWidth{ get; }
        float PageContentTop{ get; }
        float PopoverButtonSize { get; }
        float PopoverToolbarHeight { get; }
        /// <summary>
        /// A single Scale factor is exposed beside the fixed measures.
        /// </summary>
        float Scale { get; }
        float ShadowOffset{ get; }
        float ShadowRadius{ get; }
        Vector2 SignatureSize{ get; }
        float TextFieldExtraHorizontalMargin{ get; }
        float TextFieldExtraVerticalMargin{ get; }
        float ThumbnailDisplaySize { get; }
        float ThumbnailDisplayTallWidth { get; }
        Vector2 ThumbnailMargin{ get; }
        Vector2 ThumbnailNameSize{ get; }
        int ThumbnailTextureSize{ get; }
        float ToolbarButtonHorizontalMargin{ get; }
        float ToolbarButtonSize{ get; }
        float ToolbarButtonVerticalMargin{ get; }
        float ToolbarHeight{ get; }
        float ViewDropShadowLength{ get; }
    }
}
