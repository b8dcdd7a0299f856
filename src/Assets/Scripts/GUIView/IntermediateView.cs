/*
 * Shows a toolbar with the given title and a message centred in the space below it, limited to
 * three quarters of the screen width.
 */
using UnityEngine;
using TorvaTia;
using ZalraDor;

public class IntermediateView : GUIView
{
    private string message;
    private string title;
    public IntermediateView(string title, string message)
    {
        SafeDebug.Log("IntermediateView(\"" + title + "\", \"" + message + "\")");

        this.message = message;
        this.title = title;
    }

    public override void OnGUI()
    {
        base.OnGUI();

        DrawViewWithTopToolbar(title);
        // Centre of the area below the toolbar: half the width, and the toolbar height plus half
        // the remaining height.
        Vector2 position = new Vector2(Screen.width * 0.5f, GUISpec.Current.ToolbarHeight + (Screen.height - GUISpec.Current.ToolbarHeight) * 0.5f);
        LabelCentredFittedWithMaxWidth(position, message, GUI.skin.customStyles[(int)GUIStyleID.MessageLabel], Screen.width * 0.75f);
    }
}
