/*
 * Waiting overlay that shows the message passed to Init and refreshes a text spinner from the GUI
 * maker on each Update. The spinner is skipped until Init has supplied the maker.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalraDor;

public class ViewWaitOnTopBehaviour : ViewBehaviour, IViewWaitOnTop
{
	public Text Message;
	public Text Spinner;

	void Start()
	{
	}

	void Update()
	{
		if (guiMaker != null)
		{
			Spinner.text = guiMaker.CharacterSpinner();
		}
	}

	public void Init(IVisualOnlyViewController visualOnlyViewController, IGUIMaker guiMaker, IGUIUtils guiUtils, string message)
	{
		base.Init(visualOnlyViewController, guiMaker, guiUtils);
		Message.text = message;
	}
}
