/*
 * Shows an alert over an existing view controller. The constructor turns off user interaction on
 * the controller beneath. Either button makes that controller the next one, closes the alert
 * instantly and then runs that button's callback.
 */
using System;
using TorvaTia;
using ZalraDor;

public class AlertOnTopViewController : VisualOnlyViewController, IAlertOnTopViewController
{
	Action onButton0;
	Action onButton1;
	IViewController underneathViewController;

	public AlertOnTopViewController(IViewAlertOnTop alertOnTopView, IViewControllerFactory vcf, IViewController underneathViewController, Action onButton0, Action onButton1) : base(vcf)
	{
		this.onButton0 = onButton0;
		this.onButton1 = onButton1;
		this.underneathViewController = underneathViewController;
		SafeDebug.Log("AlertOnTopViewController() disabling user interaction of view controller underneath.");
		underneathViewController.SetUserInteractionEnabled(false);
	}

	public void OnButton0Pressed()
	{
		SafeDebug.Log("AlertOnTopViewController.OnButtonPressed()");
		nextViewController = underneathViewController;
		StartTransitionOutInstant();
		// The callback runs after the instant close has begun, so the underneath controller is
		// already set as next.
		onButton0.Invoke();
	}

	public void OnButton1Pressed()
	{
		nextViewController = underneathViewController;
		StartTransitionOutInstant();
		onButton1.Invoke();
	}
}
