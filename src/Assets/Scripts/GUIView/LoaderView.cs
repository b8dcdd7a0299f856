/*
 * Shows the first-run download screen: an explanation, a centred Start Download button raising
 * StartEvent, and a size note beneath it. The Android back button raises QuitEvent. Both events
 * are only raised when something is subscribed.
 */
using System;
using TorvaTia;
using ZalraDor;
using UnityEngine;

public class LoaderView : GUIView, ILoaderView
{
    public event GUIEventHandler StartEvent;
    public event GUIEventHandler QuitEvent;

    public override void OnGUI()
    {
        SafeDebug.Log("LoaderView.OnGUI()");
        base.OnGUI();
        DrawViewWithTopToolbar("3D Virtual Tabletop");

        if (ButtonAndroidBack())
        {
            if (QuitEvent != null)
            {
                QuitEvent(this, EventArgs.Empty);
            }
        }

        // page text
        float labelBottom;
        // The bottom of this label is written into labelBottom but then overwritten by the button
        // below.
        LabelAlignedTopCentreWordWrapped(new Vector2(Screen.width * 0.5f, GUISpec.Current.PageContentTop), Screen.width * 0.95f, "To use 3D Virtual Tabletop you must first download the maps & miniatures.", out labelBottom);

        // start download button
        if (ButtonPageCentredFitted(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f), "Start Download", out labelBottom))
        {
            if (StartEvent != null)
            {
                StartEvent(this, EventArgs.Empty);
            }
        }

        // bottom label
        LabelAlignedTopCentreWordWrapped(new Vector2(Screen.width * 0.5f, labelBottom), Screen.width * 0.95f, "Size: 50MB", out labelBottom);
    }
}
