/*
 * View that raises BackEvent.
 */
namespace TorvaTia
{
    public interface IBackView : IView
    {
        event GUIEventHandler BackEvent;
    }
}
