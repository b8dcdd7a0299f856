/*
 * Every call and property goes through to the controller; the view is only held and returned. The
 * one change is in OnGUI, which swaps the bare controller for the pair so that callers go on
 * holding the pair.
 */
namespace TorvaTia
{
	/// <summary>
	/// Joins a visual-only view and its controller into the one IViewController that the factories return.
	/// The view follows the controller through the controller's events, so every call goes to the controller;
	/// OnGUI returns the pair while the controller stays, and the next view controller once it has moved on.
	/// </summary>
	public class VisualOnlyViewAndControllerPair : IViewController
	{
		/// <summary>
		/// Stored only for the View getter; no member here calls it.
		/// </summary>
		private IVisualOnlyView view;
		private IVisualOnlyViewController viewController;

		public VisualOnlyViewAndControllerPair(IVisualOnlyView view, IVisualOnlyViewController viewController)
		{
			this.view = view;
			this.viewController = viewController;
		}

		public IVisualOnlyView View { get { return view; } }

		public IVisualOnlyViewController ViewController { get { return viewController; } }

		public bool DataHasChanged { get { return viewController.DataHasChanged; } }

		public bool ViewEnabled { set { viewController.ViewEnabled = value; } }

		public bool ViewHasFinishedTransitioningIn { get { return viewController.ViewHasFinishedTransitioningIn; } }

		public void CleanUp()
		{
			viewController.CleanUp();
		}

		public void DataWasUsed()
		{
			viewController.DataWasUsed();
		}

		public void LateUpdate()
		{
			viewController.LateUpdate();
		}

		public IViewController OnGUI()
		{
			IViewController next = viewController.OnGUI();
			// If the controller stays current it returns itself, so the pair is returned in its
			// place to keep the pair as the current one. Any other result is passed on as it is.
			return (next == viewController) ? this : next;
		}

		public void Update()
		{
			viewController.Update();
		}

		public void PreviousViewControllerHasFinishedTransitionOut()
		{
			viewController.PreviousViewControllerHasFinishedTransitionOut();
		}

		public void SetUserInteractionEnabled(bool enabled)
		{
			// Takes the same path as the ViewEnabled setter.
			viewController.ViewEnabled = enabled;
		}

		public void ShowAlertView(string alertMessage)
		{
			viewController.ShowAlertView(alertMessage);
		}

		public void StartTransitionInBeneath()
		{
			viewController.StartTransitionInBeneath();
		}

		public void StartTransitionInFromBottom()
		{
			viewController.StartTransitionInFromBottom();
		}

		public void StartTransitionInFromLeft()
		{
			viewController.StartTransitionInFromLeft();
		}

		public void StartTransitionInFromRight()
		{
			viewController.StartTransitionInFromRight();
		}

		public void StartTransitionInInstant()
		{
			viewController.StartTransitionInInstant();
		}

		public void StartTransitionOutBeneath()
		{
			viewController.StartTransitionOutBeneath();
		}

		public void StartTransitionOutToBottom()
		{
			viewController.StartTransitionOutToBottom();
		}

		public void StartTransitionOutToLeft()
		{
			viewController.StartTransitionOutToLeft();
		}

		public void StartTransitionOutToRight()
		{
			viewController.StartTransitionOutToRight();
		}

		public void StartTransitionOutInstant()
		{
			viewController.StartTransitionOutInstant();
		}
	}
}
