/*
 * Controller side of a visual-only view. It raises per-frame GUI and update events, data changes,
 * user interaction toggling, and transition in and out events for each direction, and is told when
 * the view finishes a transition.
 */
using System;

public interface IVisualOnlyViewController : IViewController
{
	event Action OnGUIEvent;

	event Action UpdateEvent;

	event Action LateUpdateEvent;

	event Action DataChangedEvent;

	event Action PreviousViewControllerHasFinishedTransitionOutEvent;

	event Action StartTransitionInBeneathEvent;

	event Action StartTransitionInFromBottomEvent;

	event Action StartTransitionInFromRightEvent;

	event Action StartTransitionInInstantEvent;

	event Action StartTransitionOutBeneathEvent;

	event Action StartTransitionOutToBottomEvent;

	event Action StartTransitionOutToRightEvent;

	event Action StartTransitionOutInstantEvent;

	event Action<bool> UserInteractionEnabledEvent;

	void OnViewTransitionInFinished();

	void OnViewTransitionOutFinished();
}
