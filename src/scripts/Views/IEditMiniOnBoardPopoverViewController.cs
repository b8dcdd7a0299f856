/*
 * Popover controller that raises RemoveMiniatureEvent and reports a NoManipulation flag.
 */
namespace TorvaTia
{
    public interface IEditMiniOnBoardPopoverViewController : IPopoverViewController
    {
        event GUIEventHandler RemoveMiniatureEvent;
        bool NoManipulation { get; }
    }
}
