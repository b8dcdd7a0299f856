/*
 * Popover view for editing a mini on the board, with a RemoveEvent.
 */
namespace TorvaTia
{
    public interface IEditMiniOnBoardPopoverView : IPopoverView
    {
        event GUIEventHandler RemoveEvent;
    }
}
