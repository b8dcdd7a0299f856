/*
 * Lets a controller drive a GUI view. The constructor hooks the view's frame callbacks and
 * transition starts to the controller's events, so the view draws, updates and transitions only
 * when the controller raises them. When a transition finishes, the view reports it back to the
 * controller.
 */
using TorvaTia;
using ZalraDor;

public class VisualOnlyView : GUIView
{
	private IVisualOnlyViewController viewController;

	public VisualOnlyView(IVisualOnlyViewController viewController)
	{
		this.viewController = viewController;
		viewController.OnGUIEvent += OnGUI;
		viewController.UpdateEvent += Update;
		viewController.LateUpdateEvent += LateUpdate;
		viewController.StartTransitionInFromBottomEvent += OnStartTransitionInFromBottom;
		viewController.StartTransitionInFromRightEvent += OnStartTransitionInFromRight;
		viewController.StartTransitionOutToBottomEvent += OnStartTransitionOutToBottom;
		viewController.StartTransitionOutToRightEvent += OnStartTransitionOutToRight;
	}

	/// <summary>
	/// The change is consumed by calling DataWasUsed before returning true, so one data change
	/// causes one relayout.
	/// </summary>
	protected override bool GUIRelayoutIsNeeded()
	{
		if (viewController.DataHasChanged)
		{
			viewController.DataWasUsed();
			return true;
		}
		return base.GUIRelayoutIsNeeded();
	}

	/// <summary>
	/// The base handling runs before the controller is told, so the controller sees the view
	/// already in its finished state.
	/// </summary>
	protected override void OnFinishedTransitionIn()
	{
		SafeDebug.Log("VisualOnlyView.OnFinishedTransitionIn()");
		base.OnFinishedTransitionIn();
		viewController.OnViewTransitionInFinished();
	}

	protected override void OnFinishedTransitionOut()
	{
		SafeDebug.Log("VisualOnlyView.OnFinishedTransitionOut()");
		base.OnFinishedTransitionOut();
		viewController.OnViewTransitionOutFinished();
	}

	/// <summary>
	/// These are virtual so subclasses can change what happens when the controller requests a
	/// transition.
	/// </summary>
	protected virtual void OnStartTransitionInFromBottom()
	{
		StartTransitionInFromBottom();
	}

	protected virtual void OnStartTransitionInFromRight()
	{
		StartTransitionInFromRight();
	}

	protected virtual void OnStartTransitionOutBeneath()
	{
		StartTransitionOutBeneath();
	}

	protected virtual void OnStartTransitionOutToBottom()
	{
		StartTransitionOutToBottom();
	}

	protected virtual void OnStartTransitionOutToRight()
	{
		StartTransitionOutToRight();
	}
}
