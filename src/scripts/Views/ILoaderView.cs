/*
 * Loader view that raises start and quit events.
 */
namespace TorvaTia
{
    public interface ILoaderView : IView
    {
        event GUIEventHandler StartEvent;
        event GUIEventHandler QuitEvent;
    }
}
