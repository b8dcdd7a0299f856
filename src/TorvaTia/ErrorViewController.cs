/*
 * Error screen whose back action calls the supplied factory, so the next controller is built only
 * at that moment. That controller comes in beneath while this screen leaves downward.
 */
using System;

namespace TorvaTia
{
	public class ErrorViewController : VisualOnlyViewController, IBackViewController
	{
		Func<IViewController> createNextViewController;

		public ErrorViewController(IViewControllerFactory viewControllerFactory, Func<IViewController> createNextViewController)
			: base(viewControllerFactory)
		{
			this.createNextViewController = createNextViewController;
		}

		public void OnBack()
		{
			nextViewController = createNextViewController();
			nextViewController.StartTransitionInBeneath();
			StartTransitionOutToBottom();
		}
	}
}
