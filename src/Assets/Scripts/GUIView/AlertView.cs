/*
 * Draws a centred alert box sized to its word-wrapped message and raises BackEvent when OK or the
 * Android back button is pressed. The message takes three quarters of the screen width. Its height
 * is measured with the word-wrapped label style and enlarged by DimensionFactorOfSafety. The box
 * adds label margins and one button row around the message.
 */
using System;
using UnityEngine;
using TorvaTia;

/// <summary>
/// An alert dialog with a message and an OK button; OK (or the Android back button) raises BackEvent.
/// </summary>
public class AlertView : GUIView, IAlertView
{
    private const string OKText = "OK";

    private string message;

    public event GUIEventHandler BackEvent;

    public AlertView(string message)
    {
        this.message = message;
    }

    public override void OnGUI()
    {
        base.OnGUI();

        float messageWidth = Screen.width * 0.75f;
        float margin = GUISpec.Current.LabelHorizontalMargin;
        GUIStyle messageStyle = GUI.skin.customStyles[LabelCentredWordWrappedStyleIndex];
        float messageHeight = messageStyle.CalcHeight(new GUIContent(message), messageWidth) * DimensionFactorOfSafety;
        float dialogHeight = 2.0f * GUISpec.Current.LabelVerticalMargin + messageHeight + GUISpec.Current.ButtonHeight + 2.0f * GUISpec.Current.ButtonVerticalMargin;
        // For example, a 1000 px wide screen gives a 750 px message and a box 750 px plus two
        // horizontal margins wide, centred horizontally.
        float dialogWidth = messageWidth + 2.0f * margin;
        float dialogTop = (Screen.height - dialogHeight) * 0.5f;
        GUI.Box(new Rect(viewOrigin.x + (Screen.width - dialogWidth) * 0.5f, viewOrigin.y + dialogTop, dialogWidth, dialogHeight), string.Empty, GUI.skin.customStyles[AlertDialogStyleIndex]);

        float topOfNextRowBelow;
        LabelAlignedTopCentreWordWrapped(new Vector2(Screen.width * 0.5f, dialogTop + GUISpec.Current.LabelVerticalMargin), messageWidth, message, out topOfNextRowBelow);

        // viewOrigin.y is subtracted from the row below the label before the button is placed
        // below it with its own margin.
        float buttonCentreY = topOfNextRowBelow - viewOrigin.y + GUISpec.Current.ButtonVerticalMargin + GUISpec.Current.ButtonHeight * 0.5f;
        // OK counts only while user interaction is enabled; the Android back button is checked
        // without that condition.
        bool okPressed = ButtonPageCentredFitted(new Vector2(Screen.width * 0.5f, buttonCentreY), OKText, out topOfNextRowBelow) && userInteractionEnabled;

        if (okPressed || ButtonAndroidBack())
        {
            if (BackEvent != null)
            {
                BackEvent(this, EventArgs.Empty);
            }
        }
    }
}
