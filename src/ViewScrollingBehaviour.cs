/*
 * Scrolling view whose Init, after the base setup, also initialises its navbar sizer and scrollbar
 * hider with the same GUI utilities.
 */
using UnityEngine;
using ZalraDor;

public class ViewScrollingBehaviour : ViewBehaviour
{
	public NavbarSizer TheNavbarSizer;
	public ScrollbarAutoHider ScrollbarHider;

	void Start()
	{
	}

	void Update()
	{
	}

	public override void Init(IVisualOnlyViewController visualOnlyViewController, IGUIMaker guiMaker, IGUIUtils guiUtils)
	{
		base.Init(visualOnlyViewController, guiMaker, guiUtils);
		TheNavbarSizer.Init(guiUtils);
		ScrollbarHider.Init(guiUtils);
	}
}
