/*
 * Lifecycle of a screen's controller. It has per-frame Update, LateUpdate and OnGUI, tracks data
 * changes through DataHasChanged and DataWasUsed, shows alerts, and starts transitions in and out
 * in each direction.
 */
using System;

public interface IViewController
{
	bool DataHasChanged { get; }
	bool ViewEnabled { set; }
	bool ViewHasFinishedTransitioningIn { get; }

	void CleanUp();
	void DataWasUsed();
	void LateUpdate();
	IViewController OnGUI();
	void Update();

	void PreviousViewControllerHasFinishedTransitionOut();
	/// <summary>
	/// Marked Obsolete, so calls still compile but raise a warning; the attribute points to
	/// ViewEnabled.
	/// </summary>
	[Obsolete("Use ViewEnabled instead, for cross-project compatibility.")]
	void SetUserInteractionEnabled(bool enabled);	
	void ShowAlertView(string alertMessage);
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
