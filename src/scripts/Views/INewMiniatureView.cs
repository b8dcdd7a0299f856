/*
 * New-miniature view with back and save events; save passes NewPortraitEventArgs, and ShowError
 * displays an error description.
 */
namespace TorvaTia
{
    public interface INewMiniatureView : IView
    {
        event GUIEventHandler BackEvent;
        event NewPortraitEventHandler SaveEvent;
        void ShowError(string errorDescription);
    }
    public delegate void NewPortraitEventHandler(object sender, NewPortraitEventArgs pe);
}
