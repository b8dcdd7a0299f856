/*
 * Fills an alert view's message and one or two button labels, and passes each button press on to
 * the alert controller. Init must run before either press handler, because both call through the
 * controller field that Init stores.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ZalraDor;

/// <summary>
/// A UIBehaviour "on top" alert takes up most or all of the window.
/// </summary>
public class ViewAlertOnTopBehaviour : ViewBehaviour, IViewAlertOnTop {

	public Text Message;
	public Text Button0Text;
	public GameObject Button1;
	public Text Button1Text;

	protected IAlertOnTopViewController alertOnTopViewController;

	// Mono
	void Start() {
	}


	// Mono
	void Update() {
	}

	#region IViewBehaviour implementation
	
	public void Init(IAlertOnTopViewController alertOnTopViewController, IGUIMaker guiMaker, IGUIUtils guiUtils, string message, string button0Text, string button1Text) {
		base.Init(alertOnTopViewController, guiMaker, guiUtils);
		this.alertOnTopViewController = alertOnTopViewController;
		Message.text = message;
		Button0Text.text = button0Text;
		// A null or empty second label hides Button1, and any other label reactivates it, so a
		// reused alert never keeps a stale second button.
		if (String.IsNullOrEmpty(button1Text)) {
			Button1.SetActive(false);
		} else {
			Button1.SetActive(true);
			Button1Text.text = button1Text;
		}
	}

	#endregion

	public void OnButton0Pressed() {
		alertOnTopViewController.OnButton0Pressed();
	}

	public void OnButton1Pressed() {
		alertOnTopViewController.OnButton1Pressed();
	}
}
