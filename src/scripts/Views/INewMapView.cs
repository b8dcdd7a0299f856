/*
 * New-map view with back and save events; save passes NewMapEventArgs through NewMapEventHandler.
 */
namespace TorvaTia
{
    public interface INewMapView : IView
    {
        event GUIEventHandler BackEvent;
        event NewMapEventHandler SaveEvent;
    }
    public delegate void NewMapEventHandler(object sender, NewMapEventArgs me);
}
