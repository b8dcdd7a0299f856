using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using URL;
using ZalraDor;

/// <summary>
/// A UIBehaviour "Proximal" alert appears near the specified origin.
/// </summary>
public class ViewAlertProximalBehaviour : ViewAlertOnTopBehaviour, IViewAlertProximal {

	public GameObject Box;

	// Mono
	private void Start() {
	}

	// Mono
	private void Update() {
	}

	#region IViewBehaviour implementation
	
	public void Init(
		IAlertOnTopViewController alertOnTopViewController, 
		IGUIMaker guiMaker, 
		IGUIUtils guiUtils, 
		string message, 
		string button0Text, 
		string button1Text, 
		Vector2 origin) {

		// Runs the shared setup first, so the message and the optional second button are set
		// before the box is moved.
		Init(alertOnTopViewController, guiMaker, guiUtils, message, button0Text, button1Text);

		ZalraDor.SafeDebug.Log("ViewAlertProximalBehaviour.Init() with origin: "+origin.ToString());

		StartCoroutineIfAndWhenEnabled(MoveCo(origin));
	}

	#endregion

	public void OnButton0Pressed() {
		alertOnTopViewController.OnButton0Pressed();
	}

	public void OnButton1Pressed() {
		alertOnTopViewController.OnButton1Pressed();
	}

	/// <summary>
	/// Moves so the top left of the box is at the specified "origin" in collider terms.
	/// </summary>
	private IEnumerator MoveCo(Vector2 origin) {
		// Waiting until the end of the frame lets the box's RectTransform reflect this frame's
		// layout before it is placed at origin.
		yield return new WaitForEndOfFrame();
		ZalraDor.SafeDebug.Log("ViewAlertProximalBehaviour.MoveCo() after first yield.");

		// Only Box is repositioned, so the alert's root keeps its layout.
		RectTransform boxRectTransform = Box.GetComponent<RectTransform>();

		// Now find where in local units that is.
		vl.SetToolbarUIPositionFromInputPoint(origin, boxRectTransform);
	}
}
