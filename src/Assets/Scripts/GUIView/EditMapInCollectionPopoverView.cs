/*
 * A remove popover for a map in a collection; all its behaviour comes from RemovePopoverView.
 */
using TorvaTia;

public class EditMapInCollectionPopoverView : RemovePopoverView, IEditMapInCollectionPopoverView
{
}
