/*
 * Runs the tabletop screen: it shows and hides the left, right, fog-of-war and mini-edit toolbars,
 * keeps the account button's glyph in step with the controller's login and sync state, and turns
 * button presses into events or controller calls. Start hides the toolbars and builds the guiUtils
 * field, and Init then stores the controller, the manipulation state and a new
 * NotificationController. Each frame the manipulation state is advanced with noManipulationAreas,
 * a list of input-space rectangles that is rebuilt one frame after any toolbar or notification
 * change, or at once after a resize. Most press handlers do nothing while UserInteractionEnabled
 * is false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using ZalraDor;

public class ViewTabletopBehaviour : ViewBehaviour, IViewTabletopInteraction, IViewTabletop, INotifier {

	public event System.Action<bool> FogOfWarHide; // isFogOfWarHideChecked
	public event System.Action<Vector2> FogOfWarHideAll; // Mouse position; used for spilling
	public event System.Action<bool> FogOfWarReveal; // isFogOfWarRevealChecked
	public event System.Action<Vector2> FogOfWarRevealAll; // Mouse position; used for spilling
	public event GUIEventHandler HomeEvent;
	public event System.Action LogoEvent;
	public event GUIEventHandler QuitEvent;
	public event GUIEventHandler RemoveMiniatureEvent;
	public event GUIEventHandler ShowAccountEvent;
	public event GUIEventHandler ShowHelpEvent;
	public event GUIEventHandler ShowMapsEvent;
	public event GUIEventHandler ShowMiniaturesEvent;
	public event GUIEventHandler ShowSettingsEvent;

	public UnityEngine.UI.Text AccountButtonText;
	public UnityEngine.Font AnimatedFont;
	public UnityEngine.Font StaticFont;

	// TOOLBAR: Fog of war
	public GameObject FogOfWarToolbar;
	public GameObject FogOfWarHideAllButton;
	public Toggle FogOfWarHideToggle;
	public GameObject FogOfWarRevealAllButton;
	public Toggle FogOfWarRevealToggle;
	/// <summary>
	/// Captured in Start, before the toolbar is hidden, and handed to SetToolbarFromLeftActive each
	/// time the fog toolbar is shown or hidden.
	/// </summary>
	private Vector2 idealPositionFogOfWarToolbar;
	
	// TOOLBAR: Mini edit
	public GameObject MiniEditToolbar;
	public GameObject MiniEditToolbarRemoveAllButton;
	public Text MiniEditLockButtonText;
	/// <summary>
	/// Set by ShowMiniEditToolbar and cleared by HideMiniEditToolbar; the lock handler does nothing
	/// while this is null, and the rename handler makes no controller call.
	/// </summary>
	private IMiniature miniBeingEdited;
	public InputField MiniEditToolbarNameInput;

	// NOTIFICATIONS
	public GameObject NotificationTemplate;
	public GameObject NotificationsPanel;

	// PRIVATE
	public Font AccountButtonAnimatedFont { get { return AnimatedFont; } }
	public Font AccountButtonStaticFont { get { return StaticFont; } }
	public Text AccountButtonTextObject { get { return AccountButtonText; } }
	/// <summary>
	/// Update and Reset each return the state to use next, and that return value replaces this
	/// field; while it is null, no per-frame update runs.
	/// </summary>
	private TorvaTia.IManipulation manipulationState;
	private IPlayingMainViewController playingMainViewController;
	/// <summary>
	/// Built in Start from Scaler, separately from the guiUtils argument of Init, which goes only
	/// to the base class and the NotificationController. It converts UI rectangles and points to
	/// input coordinates for the no-manipulation list and the spill points.
	/// </summary>
	private IGUIUtils guiUtils;
	private NotificationController notifier;

	// USER INTERFACE CONTROL
	public RectTransform LeftToolbar;
	public RectTransform RightToolbar;
	/// <summary>
	/// Emptied and refilled by SetNoManipulationAreas, then passed to the manipulation state's
	/// Update every frame.
	/// </summary>
	private List<Rect> noManipulationAreas = new List<Rect>();
	public INotificationDisplayer NotificationDisplayer { get { return notifier; } }

	#region MonoBehaviour methods

	// Mono
	private void Start() {
		ZalraDor.SafeDebug.Log("ViewTabletopBehaviour.Start()");
		base.Start();
		// Hide all toolbars and turn off input.
		UserInteractionEnabled = false;

		// FOG OF WAR TOOLBAR.
		idealPositionFogOfWarToolbar = FogOfWarToolbar.GetComponentInChildren<RectTransform>().anchoredPosition;
		FogOfWarToolbar.SetActive(false);	
		FogOfWarHideToggle.isOn = false;
		FogOfWarRevealToggle.isOn = false;

		// GUIUtils
		CanvasScalerWrapper csw = new CanvasScalerWrapper(Scaler);
		guiUtils = new GUIUtils(csw);

		// Mini edit toolbar.
		MiniEditToolbar.SetActive(false);

		// Notifications.

		NotificationTemplate.SetActive(false);
	}

	// Mono
	private void Update() {
		base.Update();
		// After a resize the UI rectangles map to new input coordinates, so the notifier areas and
		// the list are rebuilt in the same frame instead of through the delayed coroutine.
		if (resized) {
			notifier.RefreshNoManipulationAreas();
			SetNoManipulationAreas();
			resized = false;
		}
		// Input manipulation pauses entirely while interaction is disabled; LateUpdate applies the
		// same condition.
		if (manipulationState != null && UserInteractionEnabled) {
			manipulationState = manipulationState.Update(noManipulationAreas);
		}
	}

	// Mono
	private void LateUpdate() {
		if (manipulationState != null && UserInteractionEnabled) {
			manipulationState.LateUpdate();
		}
	}

	// Mono
	void OnGUI() {
		if (playingMainViewController != null) {
			



			// The fallback glyph depends on whether a game is in progress, and it is shown
			// whenever no busy or error state applies.
			string c = playingMainViewController.InGame ? guiMaker.CharacterUsers : guiMaker.CharacterUser;
			// The first true state wins, in this order: transitioning, downloading, syncing,
			// error, plain. For example, with both Downloading and Syncing true, the downloading
			// glyph is shown. The three busy states use the animated font, and the others use the
			// static font.
			if (playingMainViewController.LoggedIn) {
				if (playingMainViewController.MultiplayerTransitioning) {
					AccountButtonTextObject.font = AccountButtonAnimatedFont;
					AccountButtonTextObject.text = guiMaker.CharacterSpinner();
				} else if (playingMainViewController.Downloading) {
					AccountButtonTextObject.font = AccountButtonAnimatedFont;
					AccountButtonTextObject.text = guiMaker.CharacterDownloading();
				} else if (playingMainViewController.Syncing) {
					AccountButtonTextObject.font = AccountButtonAnimatedFont;
					AccountButtonTextObject.text = guiMaker.CharacterSyncing();
				} else if (playingMainViewController.MultiplayerError) {
					AccountButtonTextObject.font = AccountButtonStaticFont;
					AccountButtonTextObject.text = guiMaker.CharacterExclamationCircle;
				} else {
					AccountButtonTextObject.font = AccountButtonStaticFont;
					AccountButtonTextObject.text = c;
				}
			} else {
				AccountButtonTextObject.font = AccountButtonStaticFont;
				AccountButtonTextObject.text = c;
			}
		}
	}
	#endregion

	#region IViewBehaviour Methods

	// ViewBehaviour
	public void Init(IPlayingMainViewController vc, IGUIMaker guiMaker, IGUIUtils guiUtils, TorvaTia.IManipulation manipulation, IMessageDisplayPrefs messageDisplayPrefs, ITabletopControllerInfo tabletopInfo) {
		ZalraDor.SafeDebug.Log("ViewTabletopBehaviour.Init()");
		
		base.Init(vc, guiMaker, guiUtils);
		playingMainViewController = vc;

		// Manipulation.
		this.manipulationState = manipulation;
		// Lets a pending removal clear the selection before the selected mini disappears; see
		// OnMiniatureWillBeRemoved.
		tabletopInfo.MiniatureWillBeRemoved += OnMiniatureWillBeRemoved;

		gameObject.SetActive(true);
		// Cleared so that a ShowDefaultToolbars call before any HideAllToolbars leaves the fog
		// toolbar hidden.
		fogOfWarToolbarWasVisibleWhenHidingAllToolbars = false;

		// Make a notifier, passing in the panel and message object to place notifications on, and the base controller.
		this.notifier = new NotificationController(guiUtils, messageDisplayPrefs, NotificationsPanel, NotificationTemplate);
		notifier.Changed += OnNotificationsChanged;

		// Subscribe to the mini lock event in case the view returns to show a mini with an edit toolbar, and the server has since updated the lock state.
		playingMainViewController.MiniatureLockChanged += OnMiniatureLockChanged;

		// The first rebuild of the no-manipulation list happens one frame after Init.
		StartCoroutine(RefreshNoManipulationAreasCo());
	}
	#endregion

	#region other Methods
	private void AddNoManipulationArea(GameObject toolbar) {
		// A toolbar only counts when it is visible in the hierarchy; one whose own flag is on but
		// whose parent is inactive adds no area.
		if (toolbar.activeInHierarchy) {
			RectTransform rt = toolbar.GetComponent<RectTransform>();
			Rect inputRect = guiUtils.InputRectFromUIRect(rt);
			noManipulationAreas.Add(inputRect);
		}
	}

	private bool fogOfWarToolbarWasVisibleWhenHidingAllToolbars = false;
	public void HideAllToolbars() {
		// Remembered so that ShowDefaultToolbars can restore the fog toolbar to this state.
		fogOfWarToolbarWasVisibleWhenHidingAllToolbars = FogOfWarToolbar.activeInHierarchy;
		ZalraDor.SafeDebug.Log("fogOfWarToolbarWasVisibleWhenHidingAllToolbars: " + fogOfWarToolbarWasVisibleWhenHidingAllToolbars);

		LeftToolbar.gameObject.SetActive(false);
		RightToolbar.gameObject.SetActive(false);
		// Hidden with SetActive directly rather than SetFogOfWarToolbarActive, so FogOfWarIdle is
		// not called and the toggles keep their values.
		FogOfWarToolbar.SetActive(false);
		HideMiniEditToolbar();
		StartCoroutine(RefreshNoManipulationAreasCo());
	}


	public void HideMiniEditToolbar() {
		MiniEditToolbar.SetActive(false);
		this.miniBeingEdited = null;
	}

	/// <summary>
	/// Resets user interface elements that override ViewTabletop's behaviour.
	/// Eg if mini manipulation state is waiting, tapping settings button will previously 
	/// take user back to maps view. Now it just resets state and lets view show.
	/// </summary>
	private void ResetUI() {
		
		EnsureFogOfWarToolbarIsHidden();
		// Reset returns the replacement state, which must be stored, because Update relies on this
		// field.
		manipulationState = manipulationState.Reset();
	}

  private void OnMiniatureLockChanged(Guid guid, bool locked) {
    ZalraDor.SafeDebug.Log("ViewTabletopBehaviour.OnMiniatureLockChanged()");
    // If the mini is the current one chosen.
    IMiniature mini = manipulationState.SelectedMini();
    // Only the currently selected mini's glyph is updated. The glyph is chosen from mini.Locked,
    // and the locked argument is not used.
    if (mini != null && mini.Guid == guid) {
      if (mini.Locked) {
        MiniEditLockButtonText.text = "\uF023";
      } else {
        MiniEditLockButtonText.text = "\uF09C";
      }
    }
  }

  private void OnMiniatureWillBeRemoved(Guid guid) {
    ZalraDor.SafeDebug.Log("ViewTabletopBehaviour.OnMiniatureWillBeRemoved()");
    IMiniature mini = manipulationState.SelectedMini();
    // The manipulation state is reset only when the mini being removed is the selected one;
    // removing any other mini leaves the current selection alone.
    if (mini != null && mini.Guid == guid) {
      ZalraDor.SafeDebug.Log("ViewTabletopBehaviour.OnMiniatureWillBeRemoved() for selected mini.");
			manipulationState = manipulationState.Reset();
    } else {
      ZalraDor.SafeDebug.Log("ViewTabletopBehaviour.OnMiniatureWillBeRemoved() no match to selected mini");
    }
	}
	#endregion

	#region Controller callbacks

	public void OnAccountPressed() {
		if (UserInteractionEnabled) {
			// ResetUI runs before the event is raised, so the fog toolbar is closed and any
			// pending manipulation is cleared before the handler moves to another view. Help,
			// maps, miniatures and settings follow the same pattern, but home does not.
			ResetUI();
			if (ShowAccountEvent != null) {
				ShowAccountEvent(this, EventArgs.Empty);
			}
		}
	}

	public void OnHelpPressed() {
		if (UserInteractionEnabled) {
			ResetUI();
			if (ShowHelpEvent != null) {
				ShowHelpEvent(this, EventArgs.Empty);
			}
		}
	}

	public void OnHomePressed() { 
		if (UserInteractionEnabled && HomeEvent != null) {
			HomeEvent(this, EventArgs.Empty);
		}
	}

	// Must supply notUsed parameter to be able to call method from Toggle event menu.
	public void OnFogOfWarHideChanged(bool notUsed) {
		if (UserInteractionEnabled) {
			// The bool argument is ignored and the toggle's own state is read. Turning hide on
			// forces reveal off, so at most one of the two edit modes is on at a time.
			bool isOn = FogOfWarHideToggle.isOn;
			if (isOn) {
				FogOfWarRevealToggle.isOn = false;
			}
			if (FogOfWarHide != null) {
				FogOfWarHide(isOn);
			}
			if (isOn) {
				notifier.ShowMessage("Press areas on the map to hide them with Fog of War.", true);
			}
		}
	}

	public void OnFogOfWarHideAll() {
		ZalraDor.SafeDebug.Log("ViewTabletopBehaviour.OnFogOfWarHideAll()");
		if (UserInteractionEnabled) {
			FogOfWarHideToggle.isOn = false;
			FogOfWarRevealToggle.isOn = false;
			if (FogOfWarHideAll != null) {
				ZalraDor.SafeDebug.Log("HideAll event raised.");
				RectTransform rt = FogOfWarHideAllButton.GetComponent<RectTransform>();
				// The spill point passed to the event is the centre of the Hide All button in
				// input coordinates.
				Vector2 p = guiUtils.InputPointFromCentreOfUIRect(rt);
				FogOfWarHideAll(p);
			}
		}
	}

	public void OnFogOfWarRevealChanged(bool notUsed) {
		if (UserInteractionEnabled) {
			bool isOn = FogOfWarRevealToggle.isOn;
			if (isOn) {
				FogOfWarHideToggle.isOn = false;
			}
			if (FogOfWarReveal != null) {
				FogOfWarReveal(isOn);
			}
			if (isOn) {
				notifier.ShowMessage("Press on areas of the map to reveal them from Fog of War.", true);
			}
		}
	}

	public void OnFogOfWarRevealAll() {
		if (UserInteractionEnabled) {
			FogOfWarHideToggle.isOn = false;
			FogOfWarRevealToggle.isOn = false;
			if (FogOfWarRevealAll != null) {
				RectTransform rt = FogOfWarRevealAllButton.GetComponent<RectTransform>();
				Vector2 p = guiUtils.InputPointFromCentreOfUIRect(rt);
				FogOfWarRevealAll(p);
			}
		}
	}

	public void EnsureFogOfWarToolbarIsHidden() {
		if (FogOfWarToolbar.activeSelf) {
			SetFogOfWarToolbarActive(false);
		}
	}

	public void OnFogOfWarToggleToolbar() {
		if (UserInteractionEnabled) {
			// Hiding is always allowed. Showing is allowed in a game only for the GM, and outside
			// a game only when the map was chosen locally; otherwise a message is shown and the
			// toolbar stays hidden.
			bool show = !FogOfWarToolbar.activeSelf;
			if (show) {
				if (playingMainViewController.InGame) {
					if (!playingMainViewController.AmGM) {
						notifier.ShowMessage("Fog of War can only be changed by the GM.", false);
						return;
					}
				} else if (!playingMainViewController.MapChosenLocally) {
					notifier.ShowMessage("You can only change Fog of War on your own maps.", false);					
					return;
				}
			}
			SetFogOfWarToolbarActive(show);
		}
	}

	public void OnLogoPressed() {
		// Unlike the other handlers, this one fires even while user interaction is disabled.
		if (LogoEvent != null) {
			LogoEvent();
		}
	}

	public void OnMapsPressed() {
		if (UserInteractionEnabled) {
			ResetUI();
			if (ShowMapsEvent != null) {
				ShowMapsEvent(this, EventArgs.Empty);
			}
		}
	}

	public void OnMiniaturesPressed() {
		if (UserInteractionEnabled) {
			ResetUI();
			if (ShowMiniaturesEvent != null) {
				ShowMiniaturesEvent(this, EventArgs.Empty);
			}
		}
	}

	public void OnMiniEditLockPressed() {
		if (miniBeingEdited != null) {
			notifier.ShowMessage("Locked miniatures will stay on the tabletop when the GM loads a scenario or changes the map.", true);
			// The glyph is set from the requested state straight away; OnMiniatureLockChanged sets
			// it again from the mini once the controller reports the change.
			bool willLock = !miniBeingEdited.Locked;
			playingMainViewController.LockMiniature(miniBeingEdited, willLock);
			if (willLock) {
				MiniEditLockButtonText.text = "\uF023";
			} else {
				MiniEditLockButtonText.text = "\uF09C";
			}
		}
	}

	public void OnMiniEditNameChanged(string notUsed) {
		// The text is read from the input field, not from the ignored argument.
		string label = MiniEditToolbarNameInput.text;
		if (miniBeingEdited != null) {
			playingMainViewController.RenameMiniature(label, miniBeingEdited);
		}
	}


	// May signal a tabletop remove or a view remove.
	public void OnMiniEditRemovePressed() {
		if (UserInteractionEnabled) {
			// The selected mini is removed only if there is one, but the state is reset either
			// way.
			IMiniature mini = manipulationState.SelectedMini();

			if (mini != null) {
				playingMainViewController.RemoveMiniature(mini);
			}
			manipulationState.Reset();
		}
	}
	public void OnMiniEditRemoveAllPressed() {
		if (UserInteractionEnabled) {
			RectTransform rt = MiniEditToolbarRemoveAllButton.GetComponent<RectTransform>();
			// The centre of the Remove All button, in input coordinates, is passed to the
			// controller as the point to remove from.
			Vector2 p = guiUtils.InputPointFromCentreOfUIRect(rt);
			playingMainViewController.RemoveAllMiniatures(p);
		}
	}

	public void OnScenariosPressed() {
		if (UserInteractionEnabled) {
			ZalraDor.SafeDebug.Log("ViewTabletopBehaviour.OnScenariosPressed()");

			playingMainViewController.ShowScenarios();
		}
	}

	public void OnSettingsPressed() {
		if (UserInteractionEnabled) {
			ZalraDor.SafeDebug.Log(ZalraDor.SafeDebug.eRichTextColour.orange, "ViewTabletopBehaviour.OnSettingsPressed()");
			ResetUI();
			if (ShowSettingsEvent != null && UserInteractionEnabled) {
				ShowSettingsEvent(this, EventArgs.Empty);
			}
		}
	}

	// Notifications.
	private void OnNotificationsChanged() {
		StartCoroutineIfAndWhenEnabled(RefreshNoManipulationAreasCo());
	}
	#endregion

	#region Helper methods

	private IEnumerator RefreshNoManipulationAreasCo() {
		// Yielding null resumes on the next frame, so the rectangles are read after this frame's
		// activation changes have been laid out.
		yield return null;
		notifier.RefreshNoManipulationAreas();
		SetNoManipulationAreas();
	}

	private void SetFogOfWarToolbarActive(bool active) {
		SetToolbarFromLeftActive(idealPositionFogOfWarToolbar, FogOfWarToolbar, active);
		// Show fog of war toolbar but leave both buttons off.
		if (active) {
			FogOfWarHideToggle.isOn = false;
			FogOfWarRevealToggle.isOn = false;
		}
		// Turn fog of war editing mode off.
		else {
			playingMainViewController.FogOfWarIdle();
		}
		StartCoroutine(RefreshNoManipulationAreasCo());
	}

	private void SetNoManipulationAreas() {
		// The list is rebuilt in this order: the left and right toolbars, which are added whatever
		// their active state, then the fog toolbar if it is active itself, then the notifier's
		// areas, then the mini-edit toolbar if it is visible in the hierarchy.
		noManipulationAreas.Clear();
		Rect leftToolbarInputRect = guiUtils.InputRectFromUIRect(LeftToolbar);
		Rect rightToolbarInputRect = guiUtils.InputRectFromUIRect(RightToolbar);
		noManipulationAreas.Add(leftToolbarInputRect);
		noManipulationAreas.Add(rightToolbarInputRect);

		if (FogOfWarToolbar.activeSelf) {
			Rect fogOfWarInputRect = guiUtils.InputRectFromUIRect(FogOfWarToolbar.GetComponent<RectTransform>());
			ZalraDor.SafeDebug.Log("SetNoManipulationAreas() fogOfWarInputRect: " + fogOfWarInputRect.ToString());
			noManipulationAreas.Add(fogOfWarInputRect);
		}
		// Respect notification areas.
		noManipulationAreas.AddRange(notifier.NoManipulationAreas());

		AddNoManipulationArea(MiniEditToolbar);
	}

	public void ShowDefaultToolbars() {
		LeftToolbar.gameObject.SetActive(true);
		RightToolbar.gameObject.SetActive(true);
		ZalraDor.SafeDebug.Log("ShowDefaultToolbars() fog of war toolbar was visible: " + fogOfWarToolbarWasVisibleWhenHidingAllToolbars);
		// The fog toolbar is restored as remembered by HideAllToolbars. The flag is then cleared,
		// so a second call without another hide leaves the fog toolbar hidden, and the mini-edit
		// toolbar is never reshown here.
		FogOfWarToolbar.SetActive(fogOfWarToolbarWasVisibleWhenHidingAllToolbars); // Mini edit toolbar should not be shown.
		fogOfWarToolbarWasVisibleWhenHidingAllToolbars = false;
			
		StartCoroutine(RefreshNoManipulationAreasCo());
	}

	public void ShowMiniEditToolbar(Vector2 inputPoint, IMiniature mini) {
		this.miniBeingEdited = mini;
		MiniEditToolbar.SetActive(true);
		RectTransform rt = MiniEditToolbar.GetComponent<RectTransform>();
		// The toolbar is placed from the input point where the mini was picked.
		guiUtils.SetToolbarUIPositionFromInputPoint(inputPoint, rt);
		// Get name from input field, unescaping any accented or space characters it may have escaped.
		MiniEditToolbarNameInput.text = System.Uri.UnescapeDataString(mini.EscapedLabelText);
		if (mini.Locked) {
			MiniEditLockButtonText.text = "\uF023";
		} else {
			MiniEditLockButtonText.text = "\uF09C";
		}
		StartCoroutine(RefreshNoManipulationAreasCo());
	}

	public override void UnsubscribeFromAllEvents () {
		// Removes the two handlers that Init added to the notifier and to the controller.
		base.UnsubscribeFromAllEvents ();
		notifier.Changed -= OnNotificationsChanged;
		playingMainViewController.MiniatureLockChanged -= OnMiniatureLockChanged;
	}

	protected override void OnStartedTransitionIn() {
		base.OnStartedTransitionIn();
		// Enable the Camera that renders the Tabletop scene so a player can see it.
		GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>().enabled = true;
	}
	
	protected override void OnFinishedTransitionOut() {
		base.OnFinishedTransitionOut ();
	}
	#endregion
}
