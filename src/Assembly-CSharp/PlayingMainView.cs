/*
 * Relays the tabletop's four fog-of-war events to this view's own subscribers and draws the
 * playing screen's overlay each frame. While drawing, it picks the account button's font and text
 * from the controller's activity state and adds an error indicator when needed. Its transition
 * hooks switch the main camera and tabletop input on and off as the view appears and leaves. The
 * controller must be supplied through Init before the first OnGUI call, because drawing reads it
 * every frame.
 */
using System;
using UnityEngine;
using TorvaTia;

public class PlayingMainView : GUIView, IPlayingMainView, IPoppedOverView, IView, IVisualOnlyView
{
	private GUIMaker guiMaker;

	private IPlayingMainViewController viewController;

	private IViewTabletop viewTabletop;

	public event Action<bool> FogOfWarHide;

	public event Action<Vector2> FogOfWarHideAll;

	public event Action<bool> FogOfWarReveal;

	public event Action<Vector2> FogOfWarRevealAll;

	public event GUIEventHandler HomeEvent;

	public event GUIEventHandler QuitEvent;

	public event GUIEventHandler RemoveMiniatureEvent;

	public event GUIEventHandler ShowAccountEvent;

	public event GUIEventHandler ShowHelpEvent;

	public event GUIEventHandler ShowMapsEvent;

	public event GUIEventHandler ShowMiniaturesEvent;

	public event GUIEventHandler ShowSettingsEvent;

	/// <summary>
	/// This always reports false, so callers never treat a press as landing on a miniature through
	/// this view.
	/// </summary>
	public bool PressIsOnMini
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Hooks this view's relay handlers to the tabletop's fog-of-war events, so subscribers of this
	/// view receive them; viewTabletop must not be null.
	/// </summary>
	public PlayingMainView(IViewTabletop viewTabletop, GUIMaker guiMaker)
	{
		this.guiMaker = guiMaker;
		this.viewTabletop = viewTabletop;
		viewTabletop.FogOfWarHide += OnFogOfWarHide;
		viewTabletop.FogOfWarHideAll += OnFogOfWarHideAll;
		viewTabletop.FogOfWarReveal += OnFogOfWarReveal;
		viewTabletop.FogOfWarRevealAll += OnFogOfWarRevealAll;
	}

	/// <summary>
	/// Only the controller is kept, and OnGUI dereferences it every frame, so Init must run before
	/// the first OnGUI.
	/// </summary>
	public void Init(IPlayingMainViewController viewController, IGUIMaker guiMaker, IManipulation manipulation, ITabletopControllerInfo tabletopInfo)
	{
		this.viewController = viewController;
	}

	public override void OnGUI()
	{
		base.OnGUI();
		BoxLogo();
		// Quit is raised only when the Android back button is reported and a handler is attached.
		if (ButtonAndroidBack() && this.QuitEvent != null)
		{
			this.QuitEvent(this, EventArgs.Empty);
		}
		// Glyph used on the account button when no activity is in progress; which of the two is
		// chosen depends on whether the controller reports being in a game.
		string text = ((!viewController.InGame) ? "\uF007" : "\uF0C0");
		// States are checked in priority order: multiplayer transition, then download, then sync.
		// The first true one uses the animated font with a character from guiMaker; if none is
		// true, the static font and the chosen glyph are used.
		if (viewController.MultiplayerTransitioning)
		{
			viewTabletop.AccountButtonTextObject.font = viewTabletop.AccountButtonAnimatedFont;
			viewTabletop.AccountButtonTextObject.text = guiMaker.CharacterSpinner();
		}
		else if (viewController.Downloading)
		{
			viewTabletop.AccountButtonTextObject.font = viewTabletop.AccountButtonAnimatedFont;
			viewTabletop.AccountButtonTextObject.text = guiMaker.CharacterDownloading();
		}
		else if (viewController.Syncing)
		{
			viewTabletop.AccountButtonTextObject.font = viewTabletop.AccountButtonAnimatedFont;
			viewTabletop.AccountButtonTextObject.text = guiMaker.CharacterSyncing();
		}
		else
		{
			viewTabletop.AccountButtonTextObject.font = viewTabletop.AccountButtonStaticFont;
			viewTabletop.AccountButtonTextObject.text = text;
		}
		// A multiplayer error adds an indicator on the first toolbar button from the left (index
		// 0), independent of the account button state.
		if (viewController.MultiplayerError)
		{
			LabelNotificationIndicatorOnToolbarButtonFromLeft(0, "\uF111");
		}
	}

	/// <summary>
	/// Full-width box at the view origin, one toolbar high, in the transparent toolbar style.
	/// </summary>
	private void DrawTransparentToolbar(string title)
	{
		GUI.Box(new Rect(viewOrigin.x, viewOrigin.y, (float)Screen.width, GUISpec.Current.ToolbarHeight), title, BoxToolbarTransparentStyleName);
	}

	/// <summary>
	/// Each fog-of-war handler passes the tabletop's value through unchanged and does nothing when
	/// no handler is attached.
	/// </summary>
	public void OnFogOfWarHide(bool on)
	{
		if (this.FogOfWarHide != null)
		{
			this.FogOfWarHide(on);
		}
	}

	public void OnFogOfWarHideAll(Vector2 origin)
	{
		if (this.FogOfWarHideAll != null)
		{
			this.FogOfWarHideAll(origin);
		}
	}

	public void OnFogOfWarReveal(bool on)
	{
		if (this.FogOfWarReveal != null)
		{
			this.FogOfWarReveal(on);
		}
	}

	public void OnFogOfWarRevealAll(Vector2 origin)
	{
		if (this.FogOfWarRevealAll != null)
		{
			this.FogOfWarRevealAll(origin);
		}
	}

	/// <summary>
	/// These raise their event with this view as sender and empty arguments, only when a handler is
	/// attached; OnRemoveMiniature ignores the sender and arguments it receives.
	/// </summary>
	private void OnGoHome()
	{
		if (this.HomeEvent != null)
		{
			this.HomeEvent(this, EventArgs.Empty);
		}
	}

	private void OnRemoveMiniature(object sender, EventArgs e)
	{
		if (this.RemoveMiniatureEvent != null)
		{
			this.RemoveMiniatureEvent(this, EventArgs.Empty);
		}
	}

	private void OnShowAccount()
	{
		if (this.ShowAccountEvent != null)
		{
			this.ShowAccountEvent(this, EventArgs.Empty);
		}
	}

	private void OnShowHelp()
	{
		if (this.ShowHelpEvent != null)
		{
			this.ShowHelpEvent(this, EventArgs.Empty);
		}
	}

	private void OnShowMaps()
	{
		if (this.ShowMapsEvent != null)
		{
			this.ShowMapsEvent(this, EventArgs.Empty);
		}
	}

	private void OnShowMiniatures()
	{
		if (this.ShowMiniaturesEvent != null)
		{
			this.ShowMiniaturesEvent(this, EventArgs.Empty);
		}
	}

	private void OnShowSettings()
	{
		if (this.ShowSettingsEvent != null)
		{
			this.ShowSettingsEvent(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// The camera tagged MainCamera is switched on as soon as the view starts appearing, so the
	/// scene is visible during the transition.
	/// </summary>
	protected override void OnStartedTransitionIn()
	{
		base.OnStartedTransitionIn();
		GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>().enabled = true;
	}

	protected override void OnFinishedTransitionIn()
	{
		base.OnFinishedTransitionIn();
		// Tabletop input is enabled only after the view has fully appeared.
		viewTabletop.UserInteractionEnabled = true;
	}

	protected override void OnStartedTransitionOut()
	{
		base.OnStartedTransitionOut();
		// Input is cut as soon as leaving begins, before the camera is switched off at the end.
		viewTabletop.UserInteractionEnabled = false;
	}

	protected override void OnFinishedTransitionOut()
	{
		base.OnFinishedTransitionOut();
		UnityEngine.Camera.main.enabled = false;
	}
}
