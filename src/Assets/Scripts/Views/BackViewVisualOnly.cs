/*
 * Base for controller-driven views: each OnGUI draws the background and toolbar background, then
 * passes toolbar or Android back presses to the controller's OnBack.
 */
using UnityEngine;

public class BackViewVisualOnly : VisualOnlyView
{
	private IBackViewController backViewController;

	public BackViewVisualOnly(IBackViewController backViewController)
		: base(backViewController)
	{
		this.backViewController = backViewController;
	}

	public override void OnGUI()
	{
		base.OnGUI();

		DrawBackground();
		DrawToolbarBackground();

		if (ButtonToolbarBack() || ButtonAndroidBack())
		{
			backViewController.OnBack();
		}
	}

}
