/*
 * Toolbar-only page whose back or Android back button raises BackEvent.
 */
using System;
using UnityEngine;
using TorvaTia;

public class LoveView : GUIView, IBackView, ILoveView
{
    public event GUIEventHandler BackEvent;

    public override void OnGUI()
    {
        base.OnGUI();

        DrawViewWithTopToolbar("Love");

        if (ButtonToolbarBack() || ButtonAndroidBack())
        {
            if (BackEvent != null)
            {
                BackEvent(this, EventArgs.Empty);
            }
        }
    }
}
