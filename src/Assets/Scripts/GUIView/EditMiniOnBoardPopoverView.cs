/*
 * A remove popover for a miniature on the board; all its behaviour comes from RemovePopoverView.
 */
using TorvaTia;

public class EditMiniOnBoardPopoverView : RemovePopoverView, IEditMiniOnBoardPopoverView
{
}
