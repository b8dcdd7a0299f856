/*
 * Contract for the main tabletop play screen. It raises events for fog-of-war hide and reveal, the
 * navigation buttons, the logo and miniature removal, and exposes the account button's text object
 * with an animated font and a static font. Init wires in its controller, manipulation, message
 * display preferences and tabletop info.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TorvaTia;

public interface IViewTabletop : IViewBehaviour, IViewTabletopInteraction, IView, IVisualOnlyView
{
	/// <summary>
	/// Hide and Reveal pass a bool, while HideAll and RevealAll pass a Vector2 instead.
	/// </summary>
	event Action<bool> FogOfWarHide;

	event Action<Vector2> FogOfWarHideAll;

	event Action<bool> FogOfWarReveal;

	event Action<Vector2> FogOfWarRevealAll;

	event GUIEventHandler HomeEvent;

	event Action LogoEvent;

	event GUIEventHandler QuitEvent;

	event GUIEventHandler RemoveMiniatureEvent;

	event GUIEventHandler ShowAccountEvent;

	event GUIEventHandler ShowHelpEvent;

	event GUIEventHandler ShowMapsEvent;

	event GUIEventHandler ShowMiniaturesEvent;

	event GUIEventHandler ShowSettingsEvent;

	Font AccountButtonAnimatedFont
	{
		get;
	}

	Font AccountButtonStaticFont
	{
		get;
	}

	Text AccountButtonTextObject
	{
		get;
	}

	void EnsureFogOfWarToolbarIsHidden();

	void Init(IPlayingMainViewController viewController, IGUIMaker guiMaker, ZalraDor.IGUIUtils guiUtils, IManipulation manipulation, ZalraDor.IMessageDisplayPrefs messageDisplayPrefs, ITabletopControllerInfo tabletopInfo);
}
