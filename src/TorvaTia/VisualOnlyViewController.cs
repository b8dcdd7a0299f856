using System;
using ZalraDor;

namespace TorvaTia
{
	/// <summary>
	/// Base of the view controllers whose view only listens: a uGUI view behaviour (ViewBehaviour) or a VisualOnlyView.
	/// Each call of the view controller is raised as an event that the view handles, and the view reports back
	/// through OnViewTransitionInFinished / OnViewTransitionOutFinished.
	/// The controller stays the current one (OnGUI returns itself) until it has set nextViewController and its own
	/// transition out, if it started one, has finished; then it tells the next controller and hands over to it.
	/// </summary>
	public class VisualOnlyViewController : IViewController, IVisualOnlyViewController
	{
		protected IViewController nextViewController;
		protected IViewControllerFactory viewControllerFactory;

		private bool dataHasChanged;
		private bool transitioningOut;
		private bool transitioningOutBeneath;
		private bool viewHasFinishedTransitioningOut;

		public VisualOnlyViewController(IViewControllerFactory viewControllerFactory)
		{
			this.viewControllerFactory = viewControllerFactory;
		}

		#region Events
		public event Action OnGUIEvent;
		public event Action UpdateEvent;
		public event Action LateUpdateEvent;
		public event Action DataChangedEvent;
		public event Action PreviousViewControllerHasFinishedTransitionOutEvent;
		public event Action StartTransitionInBeneathEvent;
		public event Action StartTransitionInFromBottomEvent;
		public event Action StartTransitionInFromRightEvent;
		public event Action StartTransitionInInstantEvent;
		public event Action StartTransitionOutBeneathEvent;
		public event Action StartTransitionOutToBottomEvent;
		public event Action StartTransitionOutToRightEvent;
		public event Action StartTransitionOutInstantEvent;
		public event Action<bool> UserInteractionEnabledEvent;
		#endregion

		#region Properties
		/// <summary>
		/// Set by subclasses when the data the view shows has changed; the view is told at once and calls DataWasUsed.
		/// </summary>
		public bool DataHasChanged
		{
			get
			{
				return dataHasChanged;
			}
			protected set
			{
				dataHasChanged = value;
				if (value && DataChangedEvent != null)
				{
					DataChangedEvent();
				}
			}
		}

		public bool ViewEnabled
		{
			set
			{
				if (UserInteractionEnabledEvent != null)
				{
					UserInteractionEnabledEvent(value);
				}
			}
		}

		public bool ViewHasFinishedTransitioningIn { get; private set; }
		#endregion

		#region Public methods
		public virtual void CleanUp()
		{
			UnsubscribeFromAllEvents();
		}

		public void DataWasUsed()
		{
			dataHasChanged = false;
		}

		public virtual void LateUpdate()
		{
			if (LateUpdateEvent != null)
			{
				LateUpdateEvent();
			}
		}

		public virtual IViewController OnGUI()
		{
			if (nextViewController != null && (!transitioningOut || viewHasFinishedTransitioningOut))
			{
				IViewController next = nextViewController;
				nextViewController = null;
				transitioningOut = false;
				viewHasFinishedTransitioningOut = false;
				next.PreviousViewControllerHasFinishedTransitionOut();
				return next.OnGUI();
			}

			if (nextViewController != null && !transitioningOutBeneath)
			{
				nextViewController.OnGUI();
			}
			if (OnGUIEvent != null)
			{
				OnGUIEvent();
			}
			if (nextViewController != null && transitioningOutBeneath)
			{
				nextViewController.OnGUI();
			}
			return this;
		}

		public void OnViewTransitionInFinished()
		{
			ViewHasFinishedTransitioningIn = true;
		}

		public void OnViewTransitionOutFinished()
		{
			SafeDebug.Log("VisualOnlyViewController.OnViewTransitionOutFinished() for " + GetType());
			viewHasFinishedTransitioningOut = true;
			OnFinishedTransitionOut();
		}

		/// <summary>
		/// The previous view controller is gone, so this one's view takes the input from now on.
		/// </summary>
		public virtual void PreviousViewControllerHasFinishedTransitionOut()
		{
			if (PreviousViewControllerHasFinishedTransitionOutEvent != null)
			{
				PreviousViewControllerHasFinishedTransitionOutEvent();
			}
			ViewEnabled = true;
		}

		public void SetUserInteractionEnabled(bool enabled)
		{
			ViewEnabled = enabled;
		}

		public void ShowAlertView(string alertMessage)
		{
			SafeDebug.Log("VisualOnlyViewController.ShowAlertView(" + alertMessage + ")");
			SetUserInteractionEnabled(false);
			nextViewController = viewControllerFactory.CreateAlertViewController(alertMessage, this);
			nextViewController.StartTransitionInInstant();
		}

		public virtual void StartTransitionInBeneath()
		{
			StartTransitionIn(StartTransitionInBeneathEvent);
		}

		public virtual void StartTransitionInFromBottom()
		{
			StartTransitionIn(StartTransitionInFromBottomEvent);
		}

		public virtual void StartTransitionInFromLeft()
		{
			// The views have no slide from the left: they come in at once.
			StartTransitionIn(StartTransitionInInstantEvent);
		}

		public virtual void StartTransitionInFromRight()
		{
			StartTransitionIn(StartTransitionInFromRightEvent);
		}

		public virtual void StartTransitionInInstant()
		{
			StartTransitionIn(StartTransitionInInstantEvent);
		}

		public virtual void StartTransitionOutBeneath()
		{
			StartTransitionOut(StartTransitionOutBeneathEvent, true);
		}

		public virtual void StartTransitionOutToBottom()
		{
			StartTransitionOut(StartTransitionOutToBottomEvent, false);
		}

		public virtual void StartTransitionOutToLeft()
		{
			// The views have no slide to the left: they go at once.
			StartTransitionOut(StartTransitionOutInstantEvent, false);
		}

		public virtual void StartTransitionOutToRight()
		{
			StartTransitionOut(StartTransitionOutToRightEvent, false);
		}

		public virtual void StartTransitionOutInstant()
		{
			StartTransitionOut(StartTransitionOutInstantEvent, false);
		}

		public virtual void Update()
		{
			if (UpdateEvent != null)
			{
				UpdateEvent();
			}
		}
		#endregion

		#region Protected methods
		protected virtual void OnFinishedTransitionOut()
		{
			CleanUp();
		}

		protected virtual void UnsubscribeFromAllEvents()
		{
		}
		#endregion

		#region Private methods
		private void StartTransitionIn(Action transitionEvent)
		{
			ViewHasFinishedTransitioningIn = false;
			if (transitionEvent != null)
			{
				transitionEvent();
			}
			else
			{
				// No view animates this transition.
				OnViewTransitionInFinished();
			}
		}

		private void StartTransitionOut(Action transitionEvent, bool beneath)
		{
			transitioningOut = true;
			transitioningOutBeneath = beneath;
			viewHasFinishedTransitioningOut = false;
			if (transitionEvent != null)
			{
				transitionEvent();
			}
			else
			{
				// No view animates this transition.
				OnViewTransitionOutFinished();
			}
		}
		#endregion
	}
}
