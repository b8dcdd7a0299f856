/// <summary>
/// View with a transition-in and a transition-out start for each direction, mirroring
/// IViewController. It also has flags for when each transition has finished and a set-only
/// interaction switch.
/// </summary>
public interface IView : IVisualOnlyView
{
	bool HasFinishedTransitioningIn { get; }
	bool HasFinishedTransitioningOut { get; }
	bool UserInteractionEnabled { set; }

	void StartTransitionInBeneath();
	void StartTransitionInFromBottom();
	void StartTransitionInFromLeft();
	void StartTransitionInFromRight();
	void StartTransitionInInstant();

	void StartTransitionOutBeneath();
	void StartTransitionOutToBottom();
	void StartTransitionOutToLeft();
	void StartTransitionOutToRight();
	void StartTransitionOutInstant();
}
