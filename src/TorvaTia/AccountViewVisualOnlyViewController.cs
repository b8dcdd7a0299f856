/*
 * Backs the account screen with state the view reads through properties: the price and purchase
 * status for Moon tubs, Google user details, sync status and multiplayer game status. The
 * constructor makes sure multiplayer is connected and starts two asynchronous requests, a price
 * fetch and a tub refresh, whose callbacks fill fields and set DataHasChanged. Creating and
 * joining games records local validation errors, and these take precedence over the multiplayer
 * error. Update polls the account, multiplayer and sync services and flags a change when a watched
 * value differs. Navigation methods build the next controller and start paired in and out
 * transitions.
 */
using System;
using ZalraDor;

namespace TorvaTia
{
	public class AccountViewVisualOnlyViewController : VisualOnlyViewController, IAccountViewController
	{
		const string ErrorCancelled = "Cancelled.";
		const string ErrorPurchaseFailed = "Purchase failed.";
		const string PriceUnknown = "?";
		const string StatusGettingPrice = "Getting price...";
		const string StatusPurchasing = "Purchasing...";

		IAccountManager accountManager;
		IGameAuthority gameAuthority;
		ILogger logger;
		IMultiplayerManager multiplayer;
		IPlatform platform;
		ISyncControl syncControl;
		IViewControllerFactoryTabletop viewControllerFactoryTabletop;

		/// <summary>
		/// Holds validation problems found here, before any request reaches the multiplayer
		/// manager. GameDidError and GameErrorDescription read these first.
		/// </summary>
		bool gameLocalError;
		string gameLocalErrorDescription = "";

		public AccountViewVisualOnlyViewController(IViewControllerFactoryTabletop viewControllerFactoryTabletop, IAccountManager accountManager, IGameAuthority gameAuthority, ILogger logger, IMultiplayerManager multiplayer, IPlatform platform, ISyncControl syncControl, bool refreshData)
			: base(viewControllerFactoryTabletop)
		{
			this.accountManager = accountManager;
			this.gameAuthority = gameAuthority;
			this.logger = logger;
			this.multiplayer = multiplayer;
			this.platform = platform;
			this.syncControl = syncControl;
			this.viewControllerFactoryTabletop = viewControllerFactoryTabletop;

			multiplayer.EnsureIsConnected();
			logger.LogScreen("Account");

			// Until the price callback arrives, the price reads "?" and the status reads "Getting
			// price...", and both the price and free-trial displays are hidden.
			MoonBryce = PriceUnknown;
			MoonTubError = "";
			MoonStatus = StatusGettingPrice;
			ShowMoonFreeTrial = false;
			ShowMoonBryce = false;

			// The price request and the tub refresh run independently, so either may finish first.
			// Each callback sets DataHasChanged on its own.
			accountManager.BeginGetTubMoonBryce(OnGetTubMoonBryceSucceeded, OnGetTubMoonBryceFailed);
			// refreshData is passed straight through. When the refresh completes, the delegate
			// flags a change and starts a sync.
			accountManager.BeginRefreshingTubInfo(refreshData, delegate()
			{
				DataHasChanged = true;

				syncControl.StartSync(); // Refresh the sync info if needed.
			});
		}

		public string MoonBryce { get; private set; }
		public string MoonTubError { get; private set; }
		public string MoonStatus { get; private set; }
		public bool ShowMoonFreeTrial { get; private set; }
		public bool ShowMoonBryce { get; private set; }

		public string UserName
		{
			get
			{
				// If GoogleUser returns null, reading Name throws. The catch logs this and returns
				// an empty string instead.
				GoogleUser user = accountManager.GoogleUser();
				try
				{
					return user.Name;
				}
				catch (NullReferenceException)
				{
					logger.LogError("Null Google User when getting user name for Account view.");
					return string.Empty;
				}
			}
		}

		public string UserLink
		{
			get
			{
				// Same null handling as UserName, returning an empty link.
				GoogleUser user = accountManager.GoogleUser();
				try
				{
					return user.Link;
				}
				catch (NullReferenceException)
				{
					logger.LogError("Null Google User when getting user link for Account view.");
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Shown only while sync is idle and its error description is non-empty, so the error is
		/// hidden while a sync is running.
		/// </summary>
		public bool ShowSyncError { get { return !syncControl.IsBusy && syncControl.ErrorDescription.Length > 0; } }
		public bool SyncDidError { get { throw new NotImplementedException(); } }
		public string SyncErrorDescription { get { return syncControl.ErrorDescription; } }
		public bool SyncInProgress { get { return syncControl.IsBusy; } }
		public string SyncStatusMessage { get { return syncControl.StatusMessage; } }
		public DateTime LastSuccessfulSync { get { return syncControl.LastSuccessfulSync; } }
		public int GameGuestSpotsAvailable { get { return multiplayer.GuestSpotsAvailableInCurrentGame; } }

		public bool GameDidError
		{
			get { return gameLocalError || multiplayer.IsError; }
		}

		/// <summary>
		/// A local error wins. For example, after CreateGame("") this returns "Enter a name for the
		/// game." whatever the multiplayer manager reports.
		/// </summary>
		public string GameErrorDescription
		{
			get { return gameLocalError ?
				gameLocalErrorDescription :
				multiplayer.ErrorDescription; }
		}

		/// <summary>
		/// Gives one status line: the game name while in a game, the supplementary message when
		/// ready to enter one, and otherwise the connection state message.
		/// </summary>
		public string GameStatusDescription
		{
			get
			{
				if (multiplayer.IsInGame)
				{
					return multiplayer.GameName;
				}
				else if (multiplayer.IsReadyToEnterAGame)
				{
					return multiplayer.SupplementaryStatusMessage;
				}
				else
				{
					return multiplayer.ConnectionStateMessage;
				}
			}
		}

		public bool IsInGame
		{
			get { return multiplayer.IsInGame; }
		}

		public bool IsReadyToEnterAGame
		{
			get { return multiplayer.IsReadyToEnterAGame; }
		}

		public int ActiveTubs
		{
			get { return accountManager.ActiveTubsCount; }
		}

		public string TubStatus
		{
			get { return accountManager.TubStatus; }
		}

		/// <summary>
		/// Checks run in order: empty name, then ActiveTubsCount, then game authority. Example: a
		/// named game with ActiveTubsCount 2 and authority StandaloneGM clears the local error and
		/// asks multiplayer to create it. With ActiveTubsCount 0, it opens the tubs controller with
		/// a message instead.
		/// </summary>
		public void CreateGame(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				gameLocalError = true;
				gameLocalErrorDescription = "Enter a name for the game.";
			}
			else if (accountManager.ActiveTubsCount > 0)
			{
				if (gameAuthority.Current == GameAuthority.eKind.StandaloneGM)
				{
					gameLocalError = false;
					gameLocalErrorDescription = string.Empty;
					multiplayer.CreateGame(name);
				}
				else
				{
					gameLocalError = true;
					gameLocalErrorDescription = "You need to change the map before you can create a multiplayer game.\n\nYou can't create a game with a scenario where someone else was the GM.";
				}
			}
			else
			{
				// The tubs controller slides in from the right while this one transitions out
				// beneath it.
				nextViewController = viewControllerFactoryTabletop.CreateTubsViewController(true, "You need a subscription to start a multiplayer game.");
				nextViewController.StartTransitionInFromRight();
				StartTransitionOutBeneath();
			}

			// Set on every branch, so a new local error or a cleared one is picked up.
			DataHasChanged = true;
		}

		public void JoinGame(string name)
		{
			if(string.IsNullOrEmpty(name))
			{
				gameLocalError = true;
				gameLocalErrorDescription = "Enter the name of the game to join.";
			}
			else
			{
				gameLocalError = false;
				gameLocalErrorDescription = string.Empty;
				// The local error is cleared before the request. If the join fails for lack of
				// both a tub and free guest spots, the callback moves to the tubs screen.
				multiplayer.JoinGame(name, OnJoinFailedNoSubscriptionNoAvailableGuestSpots);
			}

			DataHasChanged = true;
		}

		public void LeaveGame()
		{
			multiplayer.LeaveGame();
		}

		public void OnBack()
		{
			nextViewController = viewControllerFactoryTabletop.CreatePlayingMainViewController();
			nextViewController.StartTransitionInBeneath();
			StartTransitionOutToBottom();
		}

		/// <summary>
		/// The price has arrived: show it, clear the error and status, and let the platform decide
		/// whether the free-trial option appears.
		/// </summary>
		void OnGetTubMoonBryceSucceeded(string bryce)
		{
			MoonBryce = bryce;
			MoonTubError = string.Empty;
			MoonStatus = string.Empty;
			ShowMoonFreeTrial = platform.SubscriptionHasFreeTrial;
			ShowMoonBryce = true;
			DataHasChanged = true;
		}

		/// <summary>
		/// Failure still shows the price area, with "?" and the error text appended to a fixed
		/// prefix.
		/// </summary>
		void OnGetTubMoonBryceFailed(string errorDescription)
		{
			MoonBryce = PriceUnknown;
			MoonTubError = "Failed to get the price. " + errorDescription;
			MoonStatus = string.Empty;
			ShowMoonFreeTrial = platform.SubscriptionHasFreeTrial;
			ShowMoonBryce = true;
			DataHasChanged = true;
		}

		void OnJoinFailedNoSubscriptionNoAvailableGuestSpots()
		{
			nextViewController = viewControllerFactoryTabletop.CreateTubsViewController(true, "You need a subscription to join the game because it does not have any available guest spots.");
			nextViewController.StartTransitionInFromRight();
			StartTransitionOutBeneath();
		}

		/// <summary>
		/// Leaves any current game before logging out. The log-in screen then comes in beneath
		/// while this one leaves to the right.
		/// </summary>
		public void OnLogOut()
		{
			if (multiplayer.IsInGame)
			{
				multiplayer.LeaveGame();
			}
			accountManager.LogOut();
			nextViewController = viewControllerFactoryTabletop.CreateLogInViewController();
			nextViewController.StartTransitionInBeneath();
			StartTransitionOutToRight();
		}

		/// <summary>
		/// The success, cancel and failure callbacks each clear the status and show the price area
		/// again. They differ only in the error left behind: empty, "Cancelled." or "Purchase
		/// failed. " plus the reason.
		/// </summary>
		public void OnRaceTubMoonSuceeded()
		{
			MoonStatus = string.Empty;
			MoonTubError = string.Empty;
			ShowMoonFreeTrial = platform.SubscriptionHasFreeTrial;
			ShowMoonBryce = true;
			DataHasChanged = true;
		}

		public void OnRaceTubMoonCancelled()
		{
			MoonStatus = string.Empty;
			MoonTubError = ErrorCancelled;
			ShowMoonFreeTrial = platform.SubscriptionHasFreeTrial;
			ShowMoonBryce = true;
			DataHasChanged = true;
		}

		public void OnRaceTubMoonFailed(string errorDescription)
		{
			MoonStatus = string.Empty;
			MoonTubError = "Purchase failed. " + errorDescription;
			ShowMoonFreeTrial = platform.SubscriptionHasFreeTrial;
			ShowMoonBryce = true;
			DataHasChanged = true;
		}

		/// <summary>
		/// Hides the price and shows "Purchasing..." until the account manager calls back with
		/// success, cancel or failure.
		/// </summary>
		public void RaceTubMoon()
		{
			ShowMoonBryce = false;
			MoonStatus = StatusPurchasing;
			MoonTubError = string.Empty;
			accountManager.BeginRaceTubMoon(OnRaceTubMoonSuceeded, OnRaceTubMoonCancelled, OnRaceTubMoonFailed);
			DataHasChanged = true;
		}

		/// <summary>
		/// Values seen by earlier Update calls, compared with live values to detect changes. They
		/// start unset, so early calls flag any value that differs from its default.
		/// </summary>
		string tubStatusPrevious;
		PeerState connectionStatePrevious;
		string gameErrorDescriptionPrevious;
		int guestSpotsPrevious;
		string syncErrorDescriptionPrevious;
		string syncStatusPrevious;

		/// <summary>
		/// Each call records at most one changed value and then returns. If several values differ
		/// at once, they are picked up on successive calls in the order listed.
		/// </summary>
		public override void Update()
		{
			base.Update();

			if (tubStatusPrevious != accountManager.TubStatus)
			{
				tubStatusPrevious = accountManager.TubStatus;
				DataHasChanged = true;
				return;
			}

			if (connectionStatePrevious != multiplayer.ConnectionStateDetailed)
			{
				connectionStatePrevious = multiplayer.ConnectionStateDetailed;
				DataHasChanged = true;
				return;
			}

			if (gameErrorDescriptionPrevious != GameErrorDescription)
			{
				gameErrorDescriptionPrevious = GameErrorDescription;
				DataHasChanged = true;
				return;
			}

			// Guest spots are compared only while in a game. Outside a game, the stored count
			// stays as it was.
			if (multiplayer.IsInGame && guestSpotsPrevious != multiplayer.GuestSpotsAvailableInCurrentGame)
			{
				guestSpotsPrevious = multiplayer.GuestSpotsAvailableInCurrentGame;
				DataHasChanged = true;
				return;
			}

			if (syncErrorDescriptionPrevious != syncControl.ErrorDescription)
			{
				syncErrorDescriptionPrevious = syncControl.ErrorDescription;
				DataHasChanged = true;
				return;
			}

			if (syncStatusPrevious != syncControl.StatusMessage)
			{
				syncStatusPrevious = syncControl.StatusMessage;
				DataHasChanged = true;
				return;
			}
		}

		public void ViewTubs()
		{
			SafeDebug.Log("AccountViewVisualOnlyViewController.OnViewTubs()");
			nextViewController = viewControllerFactoryTabletop.CreateTubsViewController(true, string.Empty);
			nextViewController.StartTransitionInFromRight();
			StartTransitionOutBeneath();
		}
	}
}
