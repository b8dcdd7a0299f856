/*
 * Adds back handling to GUIView: a toolbar or Android back press calls the overridable OnBack hook
 * first, then raises BackEvent if anyone subscribed.
 */
using System;
using TorvaTia;

public class BackView : GUIView, TorvaTia.IBackView
{
	public BackView()
	{
	}

	public event GUIEventHandler BackEvent;

	public override void OnGUI()
	{
		base.OnGUI();
		if(ButtonToolbarBack() || ButtonAndroidBack())
		{
			OnBack();

			if(BackEvent != null)
			{
				BackEvent(this, EventArgs.Empty);
			}
		}
	}

	protected virtual void OnBack()
	{
	}

}
