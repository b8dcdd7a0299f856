/*
 * A remove popover for a miniature in a collection; all its behaviour comes from
 * RemovePopoverView.
 */
using TorvaTia;

public class EditMiniInCollectionPopoverView : RemovePopoverView, IEditMiniInCollectionPopoverView
{
}
