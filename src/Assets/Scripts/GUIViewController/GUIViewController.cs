/*
 * Drives the hand-over from one IMGUI screen controller to the next. A subclass moves on by
 * setting nextViewController and usually by starting one of the StartTransitionOut methods. While
 * the view moves out, OnGUI draws both controllers, in an order chosen by the transition. When the
 * view reports that it has finished, OnGUI cleans up and returns the next controller's own OnGUI
 * result. When nextViewController is set without a transition out, as ShowAlertView does, the
 * hand-over happens at the next OnGUI.
 */
using UnityEngine;

using TorvaTia;
using ZalraDor;

/// <summary>
/// Base of the view controllers whose view is an IMGUI GUIView.
/// The controller stays the current one (OnGUI returns itself) until it has set nextViewController and its own
/// transition out, if it started one, has finished; then it tells the next controller and hands over to it.
/// While it transitions out it also draws the next controller, beneath or on top of its own view.
/// </summary>
public class GUIViewController : IViewController
{
    /// <summary>
    /// IN_ values are reset to NONE once the view has come in; OUT_ values decide when the
    /// hand-over happens.
    /// </summary>
    public enum Transition
    {
        NONE,
        IN_BENEATH,
        IN_FROM_BOTTOM,
        IN_FROM_LEFT,
        IN_FROM_RIGHT,
        IN_INSTANT,
        OUT_BENEATH,
        OUT_TO_BOTTOM,
        OUT_TO_LEFT,
        OUT_TO_RIGHT,
        OUT_INSTANT,
    }

    /// <summary>
    /// Set by subclasses or by ShowAlertView to move on; the hand-over clears it.
    /// </summary>
    protected IViewController nextViewController;
    protected Transition transition;
    /// <summary>
    /// May be null, in which case OnGUI, Update and LateUpdate draw nothing; the StartTransition
    /// methods need it set.
    /// </summary>
    protected IView view;
    protected IViewControllerFactory viewControllerFactory;

    #region Constructors
    public GUIViewController(IViewControllerFactory viewControllerFactory)
        : this(null, viewControllerFactory)
    {
    }

    public GUIViewController(IView theView, IViewControllerFactory viewControllerFactory)
        : this(theView, viewControllerFactory, null, string.Empty)
    {
    }

    /// <summary>
    /// The screen is logged only when both a logger and a non-empty name are given.
    /// </summary>
    public GUIViewController(IView theView, IViewControllerFactory viewControllerFactory, ZalraDor.ILogger logger, string screenName)
    {
        this.view = theView;
        this.viewControllerFactory = viewControllerFactory;
        this.transition = Transition.NONE;

        if (logger != null && !string.IsNullOrEmpty(screenName))
        {
            logger.LogScreen(screenName);
        }
    }
    #endregion

    #region Properties
    /// <summary>
    /// Set by subclasses; DataWasUsed clears it after a reader has taken the data.
    /// </summary>
    public bool DataHasChanged { get; protected set; }

    public bool ViewEnabled
    {
        set
        {
            if (view != null)
            {
                view.UserInteractionEnabled = value;
            }
        }
    }

    public bool ViewHasFinishedTransitioningIn
    {
        get
        {
            // A controller without a view counts as already in.
            return view == null || view.HasFinishedTransitioningIn;
        }
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Converts a point from screen space (origin bottom left, as Input gives it) to GUI space (origin top left).
    /// </summary>
    public static Vector2 GUISpacePointFromScreenPoint(Vector2 screenPoint)
    {
        // For example, on a 1080 px tall screen the point (10, 1000) becomes (10, 80).
        return new Vector2(screenPoint.x, Screen.height - screenPoint.y);
    }

    public virtual void CleanUp()
    {
        UnsubscribeFromAllEvents();
    }

    public void DataWasUsed()
    {
        DataHasChanged = false;
    }

    public virtual void LateUpdate()
    {
        if (view != null)
        {
            view.LateUpdate();
        }
    }

    public virtual IViewController OnGUI()
    {
        if (nextViewController != null)
        {
            if (!IsTransitioningOut())
            {
                // Moved on without a transition out of its own (e.g. an alert on top): hand over now.
                return HandOverToNextViewController();
            }

            // A missing view counts as finished at once.
            if (view == null || view.HasFinishedTransitioningOut)
            {
                SafeDebug.Log("GUIViewController transition out finished for " + GetType());
                OnFinishedTransitionOut();
                return HandOverToNextViewController();
            }

            // IMGUI draws later calls on top, so OUT_BENEATH draws the next controller over this
            // view; every other transition draws this view last, over the next one. The next
            // controller's return value is ignored here.
            if (transition == Transition.OUT_BENEATH)
            {
                view.OnGUI();
                nextViewController.OnGUI();
            }
            else
            {
                nextViewController.OnGUI();
                view.OnGUI();
            }
            return this;
        }

        if (view != null)
        {
            view.OnGUI();
            // Resetting to NONE once the view is in means that a later nextViewController without
            // a transition out is handed over at once.
            if (transition != Transition.NONE && view.HasFinishedTransitioningIn)
            {
                transition = Transition.NONE;
            }
        }
        return this;
    }

    public virtual void PreviousViewControllerHasFinishedTransitionOut()
    {
    }

    public void SetUserInteractionEnabled(bool enabled)
    {
        ViewEnabled = enabled;
    }

    /// <summary>
    /// Because no transition out is started, the next OnGUI hands over to the alert straight away;
    /// this controller's view stays disabled until something enables it again.
    /// </summary>
    public void ShowAlertView(string alertMessage)
    {
        SafeDebug.Log("GUIViewController.ShowAlertView(" + alertMessage + ")");
        SetUserInteractionEnabled(false);
        nextViewController = viewControllerFactory.CreateAlertViewController(alertMessage, this);
        nextViewController.StartTransitionInInstant();
    }

    /// <summary>
    /// Each StartTransition method records which transition is under way for OnGUI and forwards the
    /// call to the view.
    /// </summary>
    public virtual void StartTransitionInBeneath()
    {
        transition = Transition.IN_BENEATH;
        view.StartTransitionInBeneath();
    }

    public virtual void StartTransitionInFromBottom()
    {
        transition = Transition.IN_FROM_BOTTOM;
        view.StartTransitionInFromBottom();
    }

    public virtual void StartTransitionInFromLeft()
    {
        transition = Transition.IN_FROM_LEFT;
        view.StartTransitionInFromLeft();
    }

    public virtual void StartTransitionInFromRight()
    {
        transition = Transition.IN_FROM_RIGHT;
        view.StartTransitionInFromRight();
    }

    public virtual void StartTransitionInInstant()
    {
        transition = Transition.IN_INSTANT;
        view.StartTransitionInInstant();
    }

    public virtual void StartTransitionOutBeneath()
    {
        transition = Transition.OUT_BENEATH;
        view.StartTransitionOutBeneath();
    }

    public virtual void StartTransitionOutToBottom()
    {
        transition = Transition.OUT_TO_BOTTOM;
        view.StartTransitionOutToBottom();
    }

    public virtual void StartTransitionOutToLeft()
    {
        transition = Transition.OUT_TO_LEFT;
        view.StartTransitionOutToLeft();
    }

    public virtual void StartTransitionOutToRight()
    {
        transition = Transition.OUT_TO_RIGHT;
        view.StartTransitionOutToRight();
    }

    public virtual void StartTransitionOutInstant()
    {
        transition = Transition.OUT_INSTANT;
        view.StartTransitionOutInstant();
    }

    public virtual void Update()
    {
        if (view != null)
        {
            view.Update();
        }
    }
    #endregion

    #region Protected methods
    /// <summary>
    /// Runs once, just before the hand-over that follows a transition out; by default it
    /// unsubscribes through CleanUp.
    /// </summary>
    protected virtual void OnFinishedTransitionOut()
    {
        CleanUp();
    }

    protected virtual void UnsubscribeFromAllEvents()
    {
    }
    #endregion

    #region Private methods
    /// <summary>
    /// State is cleared before the next controller runs, so its first OnGUI happens in the same
    /// frame; what that call returns, possibly a controller further on, becomes the result.
    /// </summary>
    private IViewController HandOverToNextViewController()
    {
        IViewController next = nextViewController;
        nextViewController = null;
        transition = Transition.NONE;
        // The next controller is told that this one has finished before it is drawn.
        next.PreviousViewControllerHasFinishedTransitionOut();
        return next.OnGUI();
    }

    /// <summary>
    /// Only the OUT_ values count; NONE and IN_ values mean this controller is not leaving.
    /// </summary>
    private bool IsTransitioningOut()
    {
        switch (transition)
        {
            case Transition.OUT_BENEATH:
            case Transition.OUT_TO_BOTTOM:
            case Transition.OUT_TO_LEFT:
            case Transition.OUT_TO_RIGHT:
            case Transition.OUT_INSTANT:
                return true;
            default:
                return false;
        }
    }
    #endregion
}
