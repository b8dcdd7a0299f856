using System;
using UnityEngine;
using UnityEngine.UI;
using URL;
using ZalraDor;

/// <summary>
/// The visual presence of Tabletop Upgrade Stickers (tubs).
/// </summary>
public class ViewTubsBehaviour : ViewScrollingBehaviour, IViewBackBehaviour, IViewTubs {

	private ITubsViewController tubsViewController;
	public Text InstructionsMessageText;

	public Text ActiveStatusText;
	public Button RaceMoonButton;
	public Text RaceMoonButtonText;
	public Text MoonStatusOrFreeTrialText;
	public Text MoonErrorText;

	// Mono
	void Start() {
	}

	// Mono
	// Update is called once per frame
	void Update() {
	}

	#region IViewBehaviour implementation

	public void Init(ITubsViewController tubsViewController, string instructionsMessage, IGUIMaker guiMaker, IGUIUtils guiUtils) {
		base.Init(tubsViewController, guiMaker, guiUtils);

		// NOTE: In this case, you WOULD subscribe to an event attached to the view controller.
		this.tubsViewController = tubsViewController;

		// Null or empty instructions hide the text object rather than leaving a blank line.
		if (String.IsNullOrEmpty(instructionsMessage)) {
			InstructionsMessageText.gameObject.SetActive(false);
		} else {
			InstructionsMessageText.text = instructionsMessage;
			InstructionsMessageText.gameObject.SetActive(true);
		}
		// Every DataChangedEvent from the controller redraws the view. The direct call after this
		// fills it once before any event arrives.
		tubsViewController.DataChangedEvent += UpdateContent;

		UpdateContent();
	}

	#endregion

	public void OnBackPressed() {
		tubsViewController.OnBack();
	}

	public void OnRaceTubMoonPressed() {
		tubsViewController.OnRaceTubMoon();
	}

	public void OnRedeemPromoCodePressed() {
		tubsViewController.OnRedeemPromoCode();
	}

	/// <summary>
	/// Show the latest active tub count or status.
	/// Show the moon race button, status or free trial message, and any moon race error.
	/// </summary>
	private void UpdateContent() {
		// A non-empty Status replaces the count. For example, a count of 3 shows "3" unless Status
		// is set.
		if (String.IsNullOrEmpty(tubsViewController.Status)) {
			ActiveStatusText.text = tubsViewController.ActiveTubsCount.ToString();
		} else {
			ActiveStatusText.text = tubsViewController.Status;
		}
		// One text object is shared: beside the button it holds the free trial message, and
		// without the button it holds MoonStatus.
		if (tubsViewController.ShowMoonBryce) {
			RaceMoonButton.gameObject.SetActive(true);
			RaceMoonButtonText.text = tubsViewController.MoonBryce;
			if (String.IsNullOrEmpty(tubsViewController.FreeTrialMessage)) {
				// With no free trial message the text is hidden, so MoonStatus never shows while
				// the button does.
				MoonStatusOrFreeTrialText.gameObject.SetActive(false);
			} else {
				MoonStatusOrFreeTrialText.text = tubsViewController.FreeTrialMessage;
				MoonStatusOrFreeTrialText.gameObject.SetActive(true);
			}
		} else {
			RaceMoonButton.gameObject.SetActive(false);
			MoonStatusOrFreeTrialText.text = tubsViewController.MoonStatus;
			MoonStatusOrFreeTrialText.gameObject.SetActive(true);
		}

		// The error is shown or hidden on its own, whether or not the button is visible.
		if (String.IsNullOrEmpty(tubsViewController.MoonRaceError)) {
			MoonErrorText.gameObject.SetActive(false);
		} else {
			MoonErrorText.text = tubsViewController.MoonRaceError;
			MoonErrorText.gameObject.SetActive(true);
		}
		
	}
}
