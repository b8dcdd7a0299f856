/*
 * Log-in view with back and one event per sign-in service: Google, Facebook, Microsoft and
 * Twitter.
 */
namespace TorvaTia
{
    public interface ILogInView : IView
    {
        event GUIEventHandler BackEvent;
        event GUIEventHandler LogInWithGoogle;
        event GUIEventHandler logInWithFacebook;
        event GUIEventHandler logInWithMicrosoft;
        event GUIEventHandler logInWithTwitter;
    }
}
