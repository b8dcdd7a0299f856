/*
 * Popover view for editing a mini in a collection, with a RemoveEvent.
 */
namespace TorvaTia
{
    public interface IEditMiniInCollectionPopoverView : IPopoverView
    {
        event GUIEventHandler RemoveEvent;
    }
}
