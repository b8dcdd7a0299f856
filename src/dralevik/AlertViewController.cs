/*
 * Alert drawn through OnGUI over a previous controller. Back hands control straight back to that
 * controller and re-enables its interaction, with no transition.
 */
using System;
using ZalraDor;

namespace DraleVik
{
	public class AlertViewController : GUIViewController, IViewController
	{
		IViewController previousViewController;

		IAlertView alertView;

		public AlertViewController(IAlertView view, IViewControllerFactory viewControllerFactory, IViewController previousViewController)
			: base(view, viewControllerFactory, (ILogger)null, string.Empty)
		{
			this.previousViewController = previousViewController;

			this.alertView = view;

			alertView.BackEvent += OnBack;
		}

		/// <summary>
		/// Once back has set nextViewController, drawing passes to it and its result is returned.
		/// Until then, this draws the alert and returns itself.
		/// </summary>
		public override IViewController OnGUI()
		{
			if (nextViewController != null)
			{
				return nextViewController.OnGUI();
			}
			else
			{
				alertView.OnGUI();
				return this;
			}
		}

		void OnBack(object sender, EventArgs e)
		{
			nextViewController = previousViewController;
			nextViewController.SetUserInteractionEnabled(true);
		}

		protected override void UnsubscribeFromAllEvents()
		{
			base.UnsubscribeFromAllEvents();
			alertView.BackEvent -= OnBack;
		}
	}
}
