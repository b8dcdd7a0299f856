/*
 * Blocks input to the controller underneath from construction on. It waits one Update, then runs
 * the given task once. On either outcome it re-enables the controller underneath and makes it the
 * next controller with an instant transition. Only after that does it call the caller's callback.
 */
using ZalraDor;
using System;
using DraleVik;


public class WaitOnTopViewController : TorvaTia.VisualOnlyViewController, IViewController, IVisualOnlyViewController, IWaitOnTopViewController {

	/// <summary>
	/// The task gets this controller's own OnSucceeded and OnFailed, not the caller's callbacks.
	/// </summary>
	public delegate void WaitTask(Action onComplete, Action<string> onFailed);

	private bool aFrameHasPassed;
	private Action onSucceeded;
	private Action<string> onFailed;
	private WaitTask task;
	private bool taskHasBeenExecuted;
	private IViewController underneathViewController;

	public WaitOnTopViewController(IViewWaitOnTop waitOnTopView, IViewControllerFactory vcf, IViewController underneathViewController, WaitTask task, Action onSucceeded, Action<string> onFailed) : base(vcf) {
		SafeDebug.Log("WaitOnTopViewController()");
		this.underneathViewController = underneathViewController;
		this.onSucceeded = onSucceeded;
		this.onFailed = onFailed;
		this.task = task;

		underneathViewController.SetUserInteractionEnabled(false);
	}

	private void OnSucceeded() {
		SafeDebug.Log("WaitOnTopViewController.OnSucceeded()");
		nextViewController = underneathViewController;
		nextViewController.SetUserInteractionEnabled(true);
		StartTransitionOutInstant();

		// The caller's callback runs after control has already been handed back to the controller
		// underneath.
		onSucceeded();
	}

	private void OnFailed(string errorDescription) {
		SafeDebug.Log("WaitOnTopViewController.OnFailed()");
		nextViewController = underneathViewController;
		nextViewController.SetUserInteractionEnabled(true);
		StartTransitionOutInstant();

		onFailed(errorDescription);
	}

	public override void Update() {
		SafeDebug.Log("WaitOnTopViewController.Update()");
		// The first Update only sets the flag, so the task starts on the second call;
		// taskHasBeenExecuted then keeps it from running again.
		if (aFrameHasPassed) {
			if (!taskHasBeenExecuted) {
				taskHasBeenExecuted = true;
				SafeDebug.Log("WaitOnTopViewController.Update() executing task.");
				task(OnSucceeded, OnFailed);
			}
		}
		else {
			aFrameHasPassed = true;
		}
	}

}
