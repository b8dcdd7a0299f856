/*
 * A status page draws a toolbar and one wrapped message; the back variant also raises BackEvent.
 */
using System;
using UnityEngine;
using TorvaTia;

public class StatusBackView : StatusView, IBackView, IView, IVisualOnlyView
{
	public event GUIEventHandler BackEvent;

	public StatusBackView(string message)
		: base(message)
	{
	}

	public override void OnGUI()
	{
		base.OnGUI();
		// Either back button raises BackEvent, only when a handler is attached.
		if ((ButtonToolbarBack() || ButtonAndroidBack()) && this.BackEvent != null)
		{
			this.BackEvent(this, EventArgs.Empty);
		}
	}
}
public class StatusView : GUIView
{
	protected string status;

	public StatusView(string theStatus)
	{
		status = theStatus;
	}

	public override void OnGUI()
	{
		base.OnGUI();
		DrawViewWithTopToolbar("3D Virtual Tabletop");
		Vector2 origin = default(Vector2);
		// On a 1080x1920 screen the message's top-centre is at (540, 1280), wrapped to 864.
		origin.x = (float)Screen.width * 0.5f;
		origin.y = (float)Screen.height * 0.6666667f;
		float bottom = default(float);
		LabelAlignedTopCentreWordWrapped(origin, (float)Screen.width * 0.8f, status, out bottom);
	}
}
