/*
 * Draws the account screen with Unity's immediate-mode GUI. It shows the signed-in user's name,
 * the sync status and any sync error, and the Photon connection state of the multiplayer session.
 * It also shows the controls to create, join or leave a game. Each OnGUI call first measures every
 * row, recording its vertical offset from contentSpaceBelow, and then draws each row at that
 * offset below GUISpec.Current.PageContentTop. Titles are right-aligned to end at mid-screen and
 * values begin there. User actions leave the view only as events.
 */
using System;
using UnityEngine;
using ZensaLin.FishHospitals.IO;
using TorvaTia;

/// <summary>
/// Reads account, multiplayer and sync state from the three injected interfaces on every OnGUI
/// call; the only user input it keeps itself is the typed game name.
/// </summary>
public class AccountView : GUIView, TorvaTia.IAccountView
{
	private const string TitleLoggedInAs = "Logged in as:";
	private const string TitleSyncStatus = "Sync Status:";

	private const string ButtonCreateGameLabel = "Create Game as GM";
	private const string ButtonJoinGameLabel = "Join Game as Player";

	/// <summary>
	/// Raised with EventArgs.Empty when the toolbar back button or the Android back key is pressed,
	/// or when the toolbar Log Out button is clicked.
	/// </summary>
	public event GUIEventHandler BackEvent;
	public event GUIEventHandler LogOutEvent;

	/// <summary>
	/// Create and join pass the current game name and are raised only after GameNameIsValid accepts
	/// it; leave passes nothing.
	/// </summary>
	public event Action<string> CreateGameEvent;
	public event Action<string> JoinGameEvent;
	public event Action LeaveGameEvent;

	private IAccountManager accountManager;
	private IMultiplayerManager multiplayer;
	private TorvaTia.ISyncControl syncControl;

	private string syncErrorDescription;

	/// <summary>
	/// Holds the game name text field's contents between frames, since the immediate-mode text
	/// field returns the edited string on each call instead of storing it.
	/// </summary>
	private string gameName;
	private bool isGameError;
	private string gameErrorDescription;

	public AccountView(
		IAccountManager accountManager,
		IMultiplayerManager multiplayer,
		TorvaTia.ISyncControl syncControl
		)
	{
		this.accountManager = accountManager;
		this.multiplayer = multiplayer;
		this.syncControl = syncControl;

		// An empty name is rejected by GameNameIsValid; inside the Unity editor a non-empty
		// default is filled in so create and join work without typing.
		gameName = string.Empty;
		if (UnityEngine.Application.isEditor)
		{
			gameName = "Bla";
		}
		isGameError = false;
		gameErrorDescription = string.Empty;
	}

	public override void OnGUI()
	{
		base.OnGUI();

		DrawViewWithTopToolbar("Account");

		// GUI buttons return true only during the event that carries the click, so each press
		// raises the event once.
		if(ButtonToolbarBack() || ButtonAndroidBack())
		{
			if(BackEvent != null)
			{
				BackEvent(this, EventArgs.Empty);
			}
		}

		if(ButtonToolbarText("Log Out"))
		{
			if(LogOutEvent != null)
			{
				LogOutEvent(this, EventArgs.Empty);
			}
		}

		// Create layout

		float marginHeight = Screen.height - GUISpec.Current.PageContentTop;

		float originY = 0.0f;

		// Both origins sit at mid-screen, e.g. 400 on an 800-pixel-wide screen: titles end at this
		// x and values start at it.
		float originXRHS = Screen.width * 0.5f;
		float originXLHS = Screen.width * 0.5f;

		// Running total of row heights while measuring; each section copies it as its own offset
		// before adding its height. Example: logged-in row 30, sync status 30 and sync error row
		// 30 give offsets 0, 30 and 60, and the game row starts at 90.
		float contentSpaceBelow = 0.0f;

		// Account

		Vector2 labelLoggedInAsSize = LabelAlignedTopRightFittedSize(originXRHS, TitleLoggedInAs, LabelRightAlignedStyleName);
		contentSpaceBelow += labelLoggedInAsSize.y;

		// Sync Status

		float offsetSync = contentSpaceBelow;

		string labelSyncStatusTitle;
		string labelSyncStatus;

		// While a sync runs, the live status message is shown; otherwise the time of the last
		// successful sync is shown.
		if (syncControl.IsBusy)
		{
			labelSyncStatusTitle = TitleSyncStatus;
			labelSyncStatus = syncControl.StatusMessage;
		}
		else
		{
			labelSyncStatusTitle = "Last Successful Sync:";
			// DateTime.MinValue marks that no sync has succeeded yet; any other value uses the "g"
			// format, the current culture's short date plus short time.
			if(syncControl.LastSuccessfulSync == DateTime.MinValue)
			{
				labelSyncStatus = "Never";
			}else
			{
				labelSyncStatus = syncControl.LastSuccessfulSync.ToString("g");
			}
		}

		Vector2 labelSyncStatusSize = LabelAlignedTopLeftFittedSize(originXLHS, labelSyncStatus, LabelLeftAlignedStyleName);
		contentSpaceBelow += labelSyncStatusSize.y;

		float offsetSyncError = contentSpaceBelow;
		string labelSyncErrorTitle = "Sync Error:";
		// The title is measured even when no error exists, so this row always reserves at least
		// the title's height; with an error it takes the taller of title and text.
		Vector2 labelSyncErrorTitleSize = LabelAlignedTopRightFittedSize(originXRHS, labelSyncErrorTitle, LabelRightAlignedStyleName);

		Vector2 labelSyncErrorSize = Vector2.zero;
		string labelSyncError = string.Empty;
		if(!syncControl.IsBusy && syncControl.ErrorDescription.Length > 0)
		{
			labelSyncError = syncControl.ErrorDescription;
			labelSyncErrorSize = LabelAlignedTopLeftFittedSize(originXLHS, labelSyncError, LabelLeftAlignedStyleName);
		}
		contentSpaceBelow += Mathf.Max(labelSyncErrorTitleSize.y, labelSyncErrorSize.y);

		// Player Connection

		float offsetGame = contentSpaceBelow;

		string labelStatus = string.Empty;
		Vector2 lineEditStatus = Vector2.zero;

		// Maps each Photon peer state to a status line. JoinedLobby instead sizes a text field at
		// 40% of screen width for typing a game name, Joined shows the current game's name, and
		// unlisted states fall back to the manager's own message.
		switch (multiplayer.ConnectionStateDetailed)
		{
		case ExitGames.Client.Photon.PeerState.Uninitialized:
			labelStatus = "Uninitialized.";
			break;
		case ExitGames.Client.Photon.PeerState.PeerCreated:
			labelStatus = "Available to connect.";
			break;
		case ExitGames.Client.Photon.PeerState.Connecting:
			labelStatus = "Connecting...";
			break;
		case ExitGames.Client.Photon.PeerState.Connected:
			labelStatus = "Connected...";
			break;
		case ExitGames.Client.Photon.PeerState.Authenticated:
			labelStatus = "Authenticated...";
			break;
		case ExitGames.Client.Photon.PeerState.JoinedLobby:
		  lineEditStatus = TextFieldSize(Screen.width * 0.4f);
			break;
		case ExitGames.Client.Photon.PeerState.DisconnectingFromMasterserver:
			labelStatus = "Disconnecting from master server...";
			break;
		case ExitGames.Client.Photon.PeerState.ConnectingToGameserver:
			labelStatus = "Connecting to game server...";
			break;
		case ExitGames.Client.Photon.PeerState.ConnectedToGameserver:
			labelStatus = "Connected to game server...";
			break;
		case ExitGames.Client.Photon.PeerState.Joining:
			labelStatus = "Joining game...";
			break;
		case ExitGames.Client.Photon.PeerState.Joined:
			labelStatus = multiplayer.GameName;
			break;
		case ExitGames.Client.Photon.PeerState.Leaving:
			labelStatus = "Leaving game...";
			break;
		case ExitGames.Client.Photon.PeerState.DisconnectingFromGameserver:
			labelStatus = "Disconnecting from game server...";
			break;
		case ExitGames.Client.Photon.PeerState.ConnectingToMasterserver:
			labelStatus = "Connecting to master server...";
			break;
		case ExitGames.Client.Photon.PeerState.ConnectedComingFromGameserver:
			labelStatus = "Connected, coming from game server...";
			break;
		case ExitGames.Client.Photon.PeerState.QueuedComingFromGameserver:
			labelStatus = "Queued, coming from game server...";
			break;
		case ExitGames.Client.Photon.PeerState.Disconnecting:
			labelStatus = "Disconnecting...";
			break;
		case ExitGames.Client.Photon.PeerState.Disconnected:
			labelStatus = "Ready to connect.";
			break;
		case ExitGames.Client.Photon.PeerState.ConnectedToMaster:
			labelStatus = "Ready to connect.";
			break;
		default:
			labelStatus = multiplayer.ConnectionStateMessage;
			break;
		}

		Vector2 labelStatusSize = LabelAlignedTopLeftFittedSize(originXLHS, labelStatus, LabelLeftAlignedStyleName);
		// A non-zero field height means the lobby case, so the row takes the field height plus the
		// extra text-field margin above and below instead of the empty label's height.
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
		// Multiplayer errors get their own row, measured with the error style, which adds height
		// only while IsError is set.
		if(multiplayer.IsError)
		{
			errorDescriptionSize = LabelAlignedTopLeftFittedSize(originXLHS, multiplayer.ErrorDescription, LabelErrorUnderneathLeftAlignedStyleName);
			contentSpaceBelow += errorDescriptionSize.y;
		}

		// Player Mode Controls

		float offsetPlayer = contentSpaceBelow;

		// Only the create button is measured: its height plus a button margin above and below sets
		// the button row, which is reserved in every connection state.
		Vector2 recipeCreateGameButtonSize = ButtonPageFittedWithMarginSize(ButtonCreateGameLabel);
		contentSpaceBelow += recipeCreateGameButtonSize.y + 2.0f * GUISpec.Current.ButtonVerticalMargin;

		// GM Controls

		float offsetGM = contentSpaceBelow;

		// Positioning

		float offsetLhs = GUISpec.Current.PageContentTop;

		// Account

		LabelAlignedTopRightFittedWithSize(new Vector2(originXRHS, offsetLhs), TitleLoggedInAs, LabelRightAlignedStyleName, labelLoggedInAsSize);

		// Drawing pass: each row is placed at its measured offset plus PageContentTop, reusing the
		// sizes found while measuring.
		Vector2 userNameOrigin = new Vector2(originXLHS, offsetLhs);
		string userLabelStyle = LabelLeftAlignedStyleName;
		// With a profile link, the name uses the link style, is nudged right by the label margin,
		// and opens the link when clicked; without a link a click does nothing.
		if (accountManager.GoogleUser().Link.Length > 0)
		{
			userLabelStyle = "labellink";
			userNameOrigin.x += GUISpec.Current.LabelHorizontalMargin;
		}

		if (ButtonAlignedTopLeftFitted(userNameOrigin, accountManager.GoogleUser().Name, userLabelStyle))
		{
			if (accountManager.GoogleUser().Link.Length > 0)
			{
				Application.OpenURL(accountManager.GoogleUser().Link);
			}
		}

		// Sync Status

		offsetLhs = offsetSync + GUISpec.Current.PageContentTop;
		float labelSyncStatusTitleWitdh;

		LabelAlignedTopRightFitted(new Vector2(originXRHS, offsetLhs), labelSyncStatusTitle, LabelRightAlignedStyleName, out labelSyncStatusTitleWitdh);
		LabelAlignedTopLeftFittedWithSize(new Vector2(originXLHS, offsetLhs), labelSyncStatus, LabelLeftAlignedStyleName, labelSyncStatusSize);

		// Sync Error

		offsetLhs = offsetSyncError + GUISpec.Current.PageContentTop;

		// The sync error row is drawn only if measuring found error text; otherwise its reserved
		// space stays blank.
		if(labelSyncError.Length > 0)
		{
			LabelAlignedTopRightFittedWithSize(new Vector2(originXRHS, offsetLhs), labelSyncErrorTitle, LabelRightAlignedStyleName, labelSyncErrorTitleSize);
			LabelAlignedTopLeftFittedWithSize(new Vector2(originXLHS, offsetLhs), labelSyncError, LabelLeftAlignedStyleName, labelSyncErrorSize);
		}

		// Status

		offsetLhs = offsetGame + GUISpec.Current.PageContentTop;
		float labelStatusTitleWidth;

		LabelAlignedTopRightFitted(new Vector2(originXRHS, offsetLhs), "Game:", LabelRightAlignedStyleName, out labelStatusTitleWidth);

		// The same lobby test as in measuring picks the editable field or the status label; the
		// field's returned text replaces gameName on every call.
		if (lineEditStatus.y > 0.0f)
		{
			gameName = TextFieldAlignedTopLeftWithSize(new Vector2(originXLHS, offsetLhs), gameName, 50, lineEditStatus);
		}
		else
		{
			LabelAlignedTopLeftFittedWithSize(new Vector2(originXLHS, offsetLhs), labelStatus, LabelLeftAlignedStyleName, labelStatusSize);
		}

		// Player Error

		offsetLhs = offsetError + GUISpec.Current.PageContentTop;

		if(multiplayer.IsError)
		{
			LabelErrorRHSWithSize(new Vector2(originXLHS, offsetLhs), multiplayer.ErrorDescription, errorDescriptionSize);
		}

		// Player Mode Controls

		offsetLhs = offsetPlayer + GUISpec.Current.PageContentTop;

		float originX = originXLHS;

		// Buttons follow the live state: the lobby gets create and join side by side, a joined
		// game gets a single leave button, and other states leave the reserved row empty.
		switch (multiplayer.ConnectionStateDetailed)
		{
		case ExitGames.Client.Photon.PeerState.JoinedLobby:
			// Find a game.
			// If found, then join it, other wise create a game... we'll sort it out in the connection, 
			// because we'll want to check we can join that game first.
			if (ButtonPageAlignedTopLeftFittedWithMarginWithSize(new Vector2(originXLHS, offsetLhs), ButtonCreateGameLabel, recipeCreateGameButtonSize, out originX))
			{
				// With an empty name no event is raised; GameNameIsValid records the error state
				// instead.
				if (GameNameIsValid() && CreateGameEvent != null)
				{
					CreateGameEvent(gameName);
				}
			}
			// The join button starts at the x that the create button returned through originX,
			// just past the create button.
			if (ButtonPageAlignedTopLeftFittedWithMargin(new Vector2(originX, offsetLhs), ButtonJoinGameLabel, out labelStatusTitleWidth, out originX))
			{
				if (GameNameIsValid() && JoinGameEvent != null)
				{
					JoinGameEvent(gameName);
				}
			}
			break;
		case ExitGames.Client.Photon.PeerState.Joined:
			// Leave the game.
			if (ButtonPageAlignedTopLeftFittedWithMargin(new Vector2(originXLHS,offsetLhs), "Leave Game", out labelStatusTitleWidth, out originX))
			{
				if (LeaveGameEvent != null)
				{
					LeaveGameEvent();
				}
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Accepts any non-empty name and clears isGameError; otherwise sets isGameError with the
	/// "Enter a name" description and returns false.
	/// </summary>
	private bool GameNameIsValid()
	{
		if (gameName.Length > 0)
		{
			isGameError = false;
			return true;
		}
		isGameError = true;
		gameErrorDescription = "Enter a name";
		return false;
	}

}
