/*
 * Draws the log-in page: a toolbar with a back button, a wrapped explanatory text, and one square
 * button at the screen centre. The toolbar back button or the Android back button raises
 * BackEvent. The centred button raises LogInWithGoogle. Each event is raised only when it has
 * subscribers.
 */
using System;
using UnityEngine;
using TorvaTia;

public class LogInView : GUIView, ILogInView
{
    public event GUIEventHandler BackEvent;
    public event GUIEventHandler LogInWithGoogle;
    public event GUIEventHandler logInWithFacebook;
    public event GUIEventHandler logInWithMicrosoft;
    public event GUIEventHandler logInWithTwitter;

    public override void OnGUI()
    {
        base.OnGUI();

        DrawViewWithTopToolbar("Log In");
        if (ButtonToolbarBack() || ButtonAndroidBack())
        {
            if (BackEvent != null)
            {
                BackEvent(this, EventArgs.Empty);
            }
        }

        // page text
        float labelBottom;
        // Text starts at the standard page content top and wraps within 90% of the screen width.
        LabelAlignedTopCentreWordWrapped(new Vector2(Screen.width * 0.5f, GUISpec.Current.PageContentTop), Screen.width * 0.9f, "Sign in with Google to play with others, and sync your maps and miniatures with your account.", out labelBottom);

        //// log in with google button
        if (ButtonCentredWithSize(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f), new Vector2(GUISpec.Current.ButtonLogInSize, GUISpec.Current.ButtonLogInSize), string.Empty, "buttongoogleplus"))
        {
            // The button is square, with ButtonLogInSize on each side, and shows no text, only its
            // style's image.
            if (LogInWithGoogle != null)
            {
                LogInWithGoogle(this, EventArgs.Empty);
            }
        }
    }
}
