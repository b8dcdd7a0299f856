/*
 * Shows a fixed error screen: the given title in the toolbar, and the message centred on screen in
 * the MessageLabel style, no wider than the screen.
 */
using UnityEngine;
using ZensaLin.FishHospitals.IO;

public class ErrorView : BackViewVisualOnly {

	private string title;
	private string message;

	public ErrorView(IBackViewController viewController, string title, string message) : base(viewController) {
		this.title = title;
		this.message = message;
	}

	public override void OnGUI()
	{
		base.OnGUI();

		DrawToolbarTitle(title, false);

		Vector2 centerScreen = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		// The skin's customStyles array is indexed by the GUIStyleID value, so the skin's style
		// order must match that enum.
		GUIStyle ss = GUI.skin.customStyles[(int)GUIStyleID.MessageLabel];
		LabelCentredFittedWithMaxWidth(centerScreen, message, ss, Screen.width);

	}
}
