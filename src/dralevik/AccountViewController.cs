/*
 * Account screen controller that reacts to events raised by its view: back, log out, create game,
 * join game and leave game. The constructor subscribes to these events and starts a sync unless
 * one is already busy. It also connects to multiplayer unless the connection state is already
 * Joined or Joining. UnsubscribeFromAllEvents removes the same five handlers after the base
 * cleanup.
 */
using System;
using ZalraDor;

namespace DraleVik
{
	public class AccountViewController : GUIViewControllerTabletop
	{
		IAccountManager accountManager;
		TorvaTia.IAccountView accountView;
		IMultiplayerManager multiplayer;
		ISceneManager sceneManager;
		TorvaTia.ISyncControl syncControl;

		public AccountViewController(TorvaTia.IAccountView theView, IViewControllerFactoryTabletop theViewControllerFactoryTabletop, IAccountManager accountManager, IMultiplayerManager multiplayer, TorvaTia.ISyncControl syncControl, ISceneManager sceneManager)
			: base(theView, theViewControllerFactoryTabletop)
		{
			this.accountManager = accountManager;
			this.multiplayer = multiplayer;
			this.sceneManager = sceneManager;
			this.syncControl = syncControl;
			this.accountView = theView;

			accountView.BackEvent += OnBack;
			accountView.LogOutEvent += OnLogOut;
			accountView.CreateGameEvent += OnCreateGame;
			accountView.JoinGameEvent += OnJoinGame;
			accountView.LeaveGameEvent += OnLeaveGame;

			if (!syncControl.IsBusy)
			{
				syncControl.StartSync();
			}
			if (multiplayer.ConnectionStateDetailed != PeerState.Joined && multiplayer.ConnectionStateDetailed != PeerState.Joining)
			{
				multiplayer.Connect();
			}
			if(!accountManager.LastTubRefreshSucceeded)
			{
			}
		}

		void OnBack(object sender, EventArgs e)
		{
			// The main playing screen comes in beneath while this one leaves downward.
			nextViewController = viewControllerFactoryTabletop.CreatePlayingMainViewController();
			nextViewController.StartTransitionInBeneath();
			StartTransitionOutToBottom();
		}

		void OnLogOut(object sender, EventArgs e)
		{
			// Logs out, then shows the log-in screen beneath as this one leaves to the right.
			accountManager.LogOut();
			nextViewController = viewControllerFactoryTabletop.CreateLogInViewController();
			nextViewController.StartTransitionInBeneath();
			StartTransitionOutToRight();
		}

		void OnCreateGame(string name)
		{
			multiplayer.CreateGame(name);
		}

		void OnJoinFailedNoSubscriptionNoAvailableGuestSpots()
		{
		}
		void OnJoinGame(string name)
		{
			// The map is set to blank before the join request is sent.
			sceneManager.SetMapToBlank();
			multiplayer.JoinGame(name, OnJoinFailedNoSubscriptionNoAvailableGuestSpots);
		}

		void OnLeaveGame()
		{
			multiplayer.LeaveGame();
		}

		/// <summary>
		/// Must mirror the constructor's subscriptions, so the view stops calling into this
		/// controller.
		/// </summary>
		protected override void UnsubscribeFromAllEvents()
		{
			base.UnsubscribeFromAllEvents();
			accountView.BackEvent -= OnBack;
			accountView.LogOutEvent -= OnLogOut;
			accountView.CreateGameEvent -= OnCreateGame;
			accountView.JoinGameEvent -= OnJoinGame;
			accountView.LeaveGameEvent -= OnLeaveGame;
		}
	}
}
