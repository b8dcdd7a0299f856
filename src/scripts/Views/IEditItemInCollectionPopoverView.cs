/*
 * Popover controller that adds a RemoveEvent.
 */
namespace TorvaTia
{
    public interface IEditItemInCollectionPopoverViewController : IPopoverViewController
    {
        event GUIEventHandler RemoveEvent;
    }
}
