/*
 * Logged-in view with back navigation and a log-out event.
 */
namespace TorvaTia
{
    public interface ILoggedInView : IBackView
    {
        event GUIEventHandler LogOutEvent;
    }
}
