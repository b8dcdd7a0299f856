/*
 * Popover view for editing a map in a collection, with a RemoveEvent.
 */
namespace TorvaTia
{
    public interface IEditMapInCollectionPopoverView : IPopoverView
    {
        event GUIEventHandler RemoveEvent;
    }
}
