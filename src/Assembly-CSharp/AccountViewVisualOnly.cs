/*
 * Draws a controller-backed account screen. It shows the signed-in user, the active-tubs count as
 * a button leading to ViewTubs, and the game status with name entry or create, join and leave
 * buttons. It also shows guest spots while in a game, plus the sync status and sync errors. Each
 * OnGUI call measures every row first, recording offsets from contentSpaceBelow, and then draws
 * them. When the total height exceeds the space below PageContentTop, drawing is wrapped in a
 * PhysicsVerticalScrollView. Actions are direct calls on IAccountViewController; back handling and
 * the background come from BackViewVisualOnly.
 */
using System;
using UnityEngine;
using ZensaLin.FishHospitals.Controllers;
using TorvaTia;

/// <summary>
/// Only the game name, the name-entry error flag and the scroll view live here; all other values
/// are read from the controller on each OnGUI call.
/// </summary>
internal class AccountViewVisualOnly : BackViewVisualOnly
{
	private const string TitleActiveTubs = "Active Subscriptions:";
	private const string TitleGuestSpotsAvailable = "Guest Spots Available:";
	private const string TitleLoggedInAs = "Logged in as:";
	private const string TitleSyncStatus = "Sync Status:";

	private const string ButtonCreateGameLabel = "Create Game as GM";
	private const string ButtonJoinGameLabel = "Join Game as Player";

	private IAccountViewController accountViewController;

	private string gameName;
	private bool isGameError;
	/// <summary>
	/// Set when a create or join click finds the name empty and kept across frames until a later
	/// click passes; while set, it overrides the controller's game error.
	/// </summary>
	private bool isGameNameError;
	private string gameErrorDescription;

	private PhysicsVerticalScrollView scrollView;
	private float scrollViewScrollPosition;

	public AccountViewVisualOnly(IAccountViewController accountViewController) : base(accountViewController)
	{
		this.accountViewController = accountViewController;

		gameName = string.Empty;
		if (UnityEngine.Application.isEditor)
		{
			// Inside the Unity editor a non-empty default name is filled in so create and join
			// pass validation without typing.
			gameName = "polo";
		}
		isGameError = false;
		isGameNameError = false;
		gameErrorDescription = string.Empty;

		// Created once so its scroll state persists across frames; Update advances it each frame.
		scrollView = new PhysicsVerticalScrollView();
	}

	public override void OnGUI()
	{
		base.OnGUI();
		DrawToolbarTitle("Account", false);

		// Log Out goes straight to the controller; the back button is handled in the base OnGUI.
		if(ButtonToolbarText("Log Out"))
		{
			accountViewController.OnLogOut();
		}

		// Create layout

		float marginHeight = Screen.height - GUISpec.Current.PageContentTop;

		float originY = 0.0f;

		float originXRHS = Screen.width * 0.5f;
		float originXLHS = Screen.width * 0.5f;

		float contentSpaceBelow = 0.0f;
		// Screen width minus the skin's vertical scrollbar width, used as the content width when
		// scrolling, e.g. 800 minus a 20-pixel scrollbar gives 780.
		float halfScreenWidth = Screen.width - GUI.skin.verticalScrollbar.fixedWidth;

		// Account

		Vector2 labelLoggedInAsSize = LabelAlignedTopRightFittedSize(originXRHS, TitleLoggedInAs, LabelRightAlignedStyleName);
		contentSpaceBelow += labelLoggedInAsSize.y;

		// Tubs

		float offsetTubs = contentSpaceBelow;

		Vector2 labelActiveTubsSize = LabelAlignedTopRightFittedSize(originXRHS, TitleActiveTubs, LabelRightAlignedStyleName);

		string buttonTubLabel;
		// A non-empty TubStatus text is shown in place of the ActiveTubs count.
		if(accountViewController.TubStatus.Length > 0)
		{
			buttonTubLabel = accountViewController.TubStatus;
		}
		else{
			buttonTubLabel = accountViewController.ActiveTubs.ToString();
		}
		Vector2 buttonNextViewSize = ButtonNextViewRHSSize(originXLHS, buttonTubLabel, halfScreenWidth);

		// Title and button are both set to the taller of their two heights so they share one line;
		// the row also adds a label margin beneath.
		float line = Mathf.Max(labelActiveTubsSize.y, buttonNextViewSize.y);
		labelActiveTubsSize.y = line;
		buttonNextViewSize.y = line;

		contentSpaceBelow += line;
		contentSpaceBelow += GUISpec.Current.LabelVerticalMargin;

		// Player Connection

		float offsetGame = contentSpaceBelow;

		string labelStatus = string.Empty;
		Vector2 lineEditStatus = Vector2.zero;

		// When the controller is ready to enter a game, a text field at 40% of screen width is
		// sized for the name; otherwise the controller's status description is shown.
		if(accountViewController.IsReadyToEnterAGame)
		{
			lineEditStatus = TextFieldSize(Screen.width * 0.4f);
		}
		else
		{
			labelStatus = accountViewController.GameStatusDescription;
		}

		Vector2 labelStatusSize = LabelAlignedTopLeftFittedSize(originXLHS, labelStatus, LabelLeftAlignedStyleName);
		// In the name-entry case the row takes the field height plus the text-field margin above
		// and below, not the empty label's height.
		if (lineEditStatus.y > 0.0f)
		{
			contentSpaceBelow += lineEditStatus.y + 2.0f * GUISpec.Current.TextFieldExtraVerticalMargin;
		}
		else
		{
			contentSpaceBelow += labelStatusSize.y;
		}

		// Player Error

		float offsetError = contentSpaceBelow;

		Vector2 errorDescriptionSize = Vector2.zero;
		// The local empty-name error wins over the controller's game error and is re-evaluated
		// every frame, so a controller error shows again once a valid click clears the name error.
		if(isGameNameError)
		{
			isGameError = true;
			gameErrorDescription = "Enter a name.";
		}else{
			isGameError = accountViewController.GameDidError;
			gameErrorDescription = accountViewController.GameErrorDescription;
		}

		if(isGameError)
		{
			errorDescriptionSize = LabelAlignedTopLeftFittedSize(originXLHS, gameErrorDescription, LabelErrorUnderneathLeftAlignedStyleName);
			contentSpaceBelow += errorDescriptionSize.y;
		}

		// Player Mode Controls

		float offsetPlayer = contentSpaceBelow;

		Vector2 recipeCreateGameButtonSize = ButtonPageFittedWithMarginSize(ButtonCreateGameLabel);
		Vector2 recipeJoinGameButtonSize = ButtonPageFittedWithMarginSize(ButtonJoinGameLabel);

		// Total width of both buttons, with one margin at each outer edge and two between them.
		// Example: margin 10 and widths 200 and 200 give 10+200+20+200+10 = 440.
		float fixedHorizontalSpace = GUISpec.Current.ButtonHorizontalMargin + recipeCreateGameButtonSize.x + GUISpec.Current.ButtonHorizontalMargin * 2.0f
			+ recipeJoinGameButtonSize.x + GUISpec.Current.ButtonHorizontalMargin;
		// The button row height comes from the create button alone, plus a button margin above and
		// below.
		contentSpaceBelow += recipeCreateGameButtonSize.y + 2.0f * GUISpec.Current.ButtonVerticalMargin;

		// Guest Spots Available

		float offsetGuestSpots = contentSpaceBelow;
		Vector2 labelGuestSpotsAvailableSize = Vector2.zero;
		string labelGuestSpotsAvailable = string.Empty;
		Vector2 labelGuestSpotsAvailableValueSize = Vector2.zero;

		// The guest spots row takes space only while in a game; the same test guards its drawing
		// further down.
		if (accountViewController.IsInGame)
		{
			labelGuestSpotsAvailableSize = LabelAlignedTopRightFittedSize(originXRHS, TitleGuestSpotsAvailable, LabelRightAlignedStyleName);

			labelGuestSpotsAvailable = accountViewController.GameGuestSpotsAvailable.ToString();
			labelGuestSpotsAvailableValueSize = LabelAlignedTopLeftFittedSize(originXLHS, labelGuestSpotsAvailable, LabelLeftAlignedStyleName);

			contentSpaceBelow += Mathf.Max(labelGuestSpotsAvailableSize.y, labelGuestSpotsAvailableValueSize.y);
		}

		// Sync Status

		float offsetSync = contentSpaceBelow;

		string labelSyncStatusTitle;
		string labelSyncStatus;

		if (accountViewController.SyncInProgress)
		{
			labelSyncStatusTitle = TitleSyncStatus;
			labelSyncStatus = accountViewController.SyncStatusMessage;
		}
		else
		{
			labelSyncStatusTitle = "Last Successful Sync:";

			// DateTime.MinValue means no sync has succeeded yet; other values use the current
			// culture's "g" short date and time.
			if(accountViewController.LastSuccessfulSync == DateTime.MinValue)
			{
				labelSyncStatus = "Never";
			}else{
				labelSyncStatus = accountViewController.LastSuccessfulSync.ToString("g");
			}
		}

		Vector2 labelSyncStatusSize = LabelAlignedTopLeftFittedSize(originXLHS, labelSyncStatus, LabelLeftAlignedStyleName);
		contentSpaceBelow += labelSyncStatusSize.y;

		// SyncError

		float offsetSyncError = contentSpaceBelow;
		string labelSyncErrorTitle = "Sync Error:";
		Vector2 labelSyncErrorTitleSize = LabelAlignedTopRightFittedSize(originXRHS, labelSyncErrorTitle, LabelRightAlignedStyleName);

		Vector2 labelSyncErrorSize = Vector2.zero;
		string labelSyncError = string.Empty;
		// The error text is shown only when no sync is running and the controller has a non-empty
		// description; the title still reserves the row height.
		if(!accountViewController.SyncInProgress && accountViewController.SyncErrorDescription.Length > 0)
		{
			labelSyncError = accountViewController.SyncErrorDescription;
			labelSyncErrorSize = LabelAlignedTopLeftFittedSize(originXLHS, labelSyncError, LabelLeftAlignedStyleName);
		}
		contentSpaceBelow += Mathf.Max(labelSyncErrorTitleSize.y, labelSyncErrorSize.y);


		// Positioning

		// Scroll View

		float availableWidth = Screen.width;
		// Scrolling is needed once the measured height exceeds the screen height below
		// PageContentTop. Inside the scroll view positions are relative to the content, so originY
		// becomes 0; otherwise rows start at PageContentTop.
		bool scrollingRequired = contentSpaceBelow > (Screen.height - GUISpec.Current.PageContentTop);
		if (scrollingRequired)
		{
			originY = 0.0f;
			availableWidth = halfScreenWidth;
			// The visible area runs from the bottom of the toolbar to the bottom of the screen;
			// the content rect is the scrollbar-reduced width by the full measured height.
			Rect scrollRect = new Rect(0.0f, GUISpec.Current.ToolbarHeight, Screen.width, Screen.height - GUISpec.Current.ToolbarHeight);
			Rect contentRect = new Rect(0, 0, halfScreenWidth, contentSpaceBelow);
			// Must be paired with the End call at the bottom of OnGUI, which checks the same
			// scrollingRequired value.
			scrollView.Begin(scrollRect, contentRect);
		}
		else
		{
			originY = GUISpec.Current.PageContentTop;
		}

		// From here on, rows are drawn at their measured offsets plus originY, reusing the
		// measured sizes.
		float offsetLhs = originY;

		// Account

		LabelAlignedTopRightFittedWithSize(new Vector2(originXRHS, offsetLhs), TitleLoggedInAs, LabelRightAlignedStyleName, labelLoggedInAsSize);

		Vector2 userNameOrigin = new Vector2(originXLHS, offsetLhs);
		string userLabelStyle = LabelLeftAlignedStyleName;
		if (accountViewController.UserLink.Length > 0)
		{
			userLabelStyle = "labellink";
			userNameOrigin.x += GUISpec.Current.LabelHorizontalMargin;
		}

		// The user name is wrapped in a Unity rich-text color tag; with a non-empty UserLink it
		// uses the link style, is shifted by the label margin, and opens the link when clicked.
		if (ButtonAlignedTopLeftFitted(userNameOrigin, "<color=#402e22>" + accountViewController.UserName + "</color>", userLabelStyle))
		{
			if (accountViewController.UserLink.Length > 0)
			{
				Application.OpenURL(accountViewController.UserLink);
			}
		}

		// Active Tubs

		offsetLhs = offsetTubs + originY;

		LabelAlignedTopRightFittedWithSize(new Vector2(originXRHS, offsetLhs), TitleActiveTubs, LabelRightAlignedStyleName, labelActiveTubsSize);
		// Tapping the count hands over to the controller's ViewTubs; the button gets the
		// scrollbar-reduced width while scrolling.
		if (ButtonNextViewRHS(new Vector2(originXLHS, offsetLhs), buttonTubLabel, buttonNextViewSize, availableWidth))
		{
			accountViewController.ViewTubs();
		}

		// Status

		offsetLhs = offsetGame + originY;
		float labelStatusTitleWidth;

		LabelAlignedTopRightFitted(new Vector2(originXRHS, offsetLhs), "Game:", LabelRightAlignedStyleName, out labelStatusTitleWidth);

		if (lineEditStatus.y > 0.0f)
		{
			// The field's returned text replaces gameName on every call, so the typed name
			// persists across frames.
			gameName = TextFieldAlignedTopLeftWithSize(new Vector2(originXLHS, offsetLhs), gameName, 50, lineEditStatus);
		}
		else
		{
			LabelAlignedTopLeftFittedWithSize(new Vector2(originXLHS, offsetLhs), labelStatus, LabelLeftAlignedStyleName, labelStatusSize);
		}

		// Player Error

		offsetLhs = offsetError + originY;

		if(isGameError)
		{
			LabelErrorRHSWithSize(new Vector2(originXLHS, offsetLhs), gameErrorDescription, errorDescriptionSize);
		}

		// Player Mode Controls

		offsetLhs = offsetPlayer + originY;

		Vector2 originButton = new Vector2(originXLHS, offsetLhs);
		float originX = originXLHS;

		if (accountViewController.IsReadyToEnterAGame)
		{
			// Find a game.
			// If found, then join it, other wise create a game... we'll sort it out in the connection, 
			// because we'll want to check we can join that game first.

			float originXAdjust = Mathf.Min(originXLHS, Screen.width - fixedHorizontalSpace);

			originButton.x = originXAdjust;

			if (ButtonPageAlignedTopLeftFittedWithMarginWithSize(originButton, ButtonCreateGameLabel, recipeCreateGameButtonSize, out originX))
			{
				// An empty name calls nothing on the controller; the flag set here shows the name
				// error from the next OnGUI call.
				if (GameNameIsValid())
				{
					accountViewController.CreateGame(gameName);
				}
			}

			// The join button begins at the x that the create button returned through originX.
			originButton.x = originX;
			
			if(ButtonPageAlignedTopLeftFittedWithMarginWithSize(originButton, ButtonJoinGameLabel, recipeJoinGameButtonSize, out originX))
			{
				if (GameNameIsValid())
				{
					accountViewController.JoinGame(gameName);
				}
			}
		}
		else
		{
			// Leave appears only when not ready to enter a game and already in one; in any other
			// state the reserved button row stays empty.
			if (accountViewController.IsInGame)
			{
				// Leave game.
				if (ButtonPageAlignedTopLeftFittedWithMargin(originButton, "Leave Game", out labelStatusTitleWidth, out originX))
				{
					accountViewController.LeaveGame();
				}
			}
		}

		if(accountViewController.IsInGame)
		{
			// Guest Spots
			offsetLhs = offsetGuestSpots + originY;
			LabelAlignedTopRightFittedWithSize(new Vector2(originXRHS, offsetLhs), TitleGuestSpotsAvailable, LabelRightAlignedStyleName, labelGuestSpotsAvailableSize);
			LabelAlignedTopLeftFittedWithSize(new Vector2(originXLHS, offsetLhs), labelGuestSpotsAvailable, LabelLeftAlignedStyleName, labelGuestSpotsAvailableValueSize);
		}

		// Sync Status

		offsetLhs = offsetSync + originY;
		float labelSyncStatusTitleWitdh;

		LabelAlignedTopRightFitted(new Vector2(originXRHS, offsetLhs), labelSyncStatusTitle, LabelRightAlignedStyleName, out labelSyncStatusTitleWitdh);
		LabelAlignedTopLeftFittedWithSize(new Vector2(originXLHS, offsetLhs), labelSyncStatus, LabelLeftAlignedStyleName, labelSyncStatusSize);

		// Sync Error

		offsetLhs = offsetSyncError + originY;

		if(labelSyncError.Length > 0)
		{
			LabelAlignedTopRightFittedWithSize(new Vector2(originXRHS, offsetLhs), labelSyncErrorTitle, LabelRightAlignedStyleName, labelSyncErrorTitleSize);
			LabelAlignedTopLeftFittedWithSize(new Vector2(originXLHS, offsetLhs), labelSyncError, LabelLeftAlignedStyleName, labelSyncErrorSize);
		}

		// Closes the scroll view opened under the same condition above, so Begin and End stay
		// balanced.
		if (scrollingRequired)
		{
			scrollView.End();
		}
	}

	/// <summary>
	/// Sets isGameNameError to whether the name is empty and returns the opposite, so a valid click
	/// also clears an earlier name error.
	/// </summary>
	private bool GameNameIsValid()
	{
		isGameNameError = gameName.Length == 0;
		return !isGameNameError;
	}

	/// <summary>
	/// Runs the base update, then advances the scroll view once per frame.
	/// </summary>
	public override void Update()
	{
		base.Update();
		scrollView.Update();
	}

}
