/*
 * Account page with a toolbar. The toolbar back or Android back button raises BackEvent, and a
 * toolbar text button raises LogOutEvent.
 */
using System;
using UnityEngine;
using TorvaTia;

public class LoggedInView : GUIView, IBackView, ILoggedInView
{
    public event GUIEventHandler BackEvent;
    public event GUIEventHandler LogOutEvent;

    public override void OnGUI()
    {
        base.OnGUI();

        DrawViewWithTopToolbar("Account");
        if (ButtonToolbarBack() || ButtonAndroidBack())
        {
            if (BackEvent != null)
            {
                BackEvent(this, EventArgs.Empty);
            }
        }

        // Checked on every GUI pass, separately from the back button.
        if (ButtonToolbarText("Log Out"))
        {
            if (LogOutEvent != null)
            {
                LogOutEvent(this, EventArgs.Empty);
            }
        }
    }
}
