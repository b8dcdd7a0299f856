/*
 * Runs the main tabletop play screen. It connects the view's buttons and fog-of-war tools to the
 * scene manager, passes miniature lock changes on to its own subscribers, and hands control to
 * other screens. A full screen change follows one pattern: the factory builds the next controller,
 * that controller slides in from the bottom, and StartTransitionOutBeneath puts back the system
 * sleep timeout that the constructor switched off. Confirmation alerts instead appear instantly
 * over this screen, which stays in place. When the transition out finishes, the textures are
 * cleared, the scene is saved and the camera is disabled, so every new instance has to re-enable
 * the camera and reload textures.
 */
using System;
using UnityEngine;
using DraleVik;
using ZalraDor;

namespace TorvaTia
{
    /// <summary>
    /// The view controller for the main screen of the game.
    /// </summary>
    public class PlayingMainViewController : VisualOnlyViewControllerTabletop, IPlayingMainViewController
    {
        #region Private members
        private IAccountManager accountManager;
        private IAndroidHelper androidHelper;
        private IApplicationWrapper applicationWrapper;
        private IGUISpec guiSpec;
        private IMultiplayerInfo multiplayerInfo;
        private IViewTabletop playingMainView;
        private ISceneManager sceneManager;
        private IScreenWrapper screenWrapper;
        private ISettings settings;
        private ISyncInfo syncInfo;
        private ITabletopControllerInfo tabletopInfo;
        /// <summary>
        /// Local creation time of this instance. It is used only in the OnShowAccount log line, to
        /// tell apart several controllers created over a session.
        /// </summary>
        private DateTime created;
        #endregion

        #region Protected constructor for mocking
        /// <summary>
        /// Protected constructor for mocking.
        /// </summary>
        protected PlayingMainViewController()
            : base(null)
        { }
        #endregion

        #region Public constructors and destructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="view"></param>
        public PlayingMainViewController(
            IViewTabletop view,
            IViewControllerFactoryTabletop viewControllerFactory,
            IApplicationWrapper applicationWrapper,
            ILogger logger,
            IMultiplayerInfo multiplayerInfo,
            ISceneManager sceneManager,
            IScreenWrapper screenWrapper,
            ISettings settings,
            ISyncInfo syncInfo,
            ITabletopControllerInfo tabletopInfo,
            IAccountManager accountManager,
            IManipulation manipulation,
            IGUISpec guiSpec,
            IAndroidHelper androidHelper)
            : base(viewControllerFactory)
        {
            this.created = DateTime.Now;
            this.accountManager = accountManager;
            this.androidHelper = androidHelper;
            this.applicationWrapper = applicationWrapper;
            this.guiSpec = guiSpec;
            this.sceneManager = sceneManager;
            this.settings = settings;
            this.syncInfo = syncInfo;
            this.tabletopInfo = tabletopInfo;
            this.multiplayerInfo = multiplayerInfo;

            // Each subscription made here has a matching removal in UnsubscribeFromAllEvents; a
            // handler added here without one would stay attached after this controller is gone.
            multiplayerInfo.JoinedOthersGame += this.OnJoinedOthersGame;
            
            playingMainView = view;
            playingMainView.HomeEvent += OnHome;
            playingMainView.LogoEvent += OnLogo;
            playingMainView.QuitEvent += OnQuit;
            playingMainView.ShowAccountEvent += OnShowAccount;
            playingMainView.ShowMapsEvent += OnShowMaps;
            playingMainView.ShowHelpEvent += OnShowHelp;
            playingMainView.ShowMiniaturesEvent += OnShowMiniatures;
            playingMainView.ShowSettingsEvent += OnShowSettings;

            // OnFinishedTransitionOut disables the camera when the previous play screen leaves, so
            // it has to be switched back on whenever this screen is created again.
            if (!sceneManager.CameraIsEnabled)
            {
                sceneManager.CameraIsEnabled = true;
            }

            this.screenWrapper = screenWrapper;
            // Stops the device from sleeping while the play screen is active;
            // StartTransitionOutBeneath puts back the system setting before any other screen takes
            // over.
            this.screenWrapper.SleepTimeout = SleepTimeout.NeverSleep;
            
            playingMainView.FogOfWarHide += this.OnFogOfWarHide;
            playingMainView.FogOfWarHideAll += this.OnFogOfWarHideAll;
            playingMainView.FogOfWarReveal += this.OnFogOfWarReveal;
            playingMainView.FogOfWarRevealAll += this.OnFogOfWarRevealAll;
            sceneManager.MiniatureLockChanged += OnMiniatureLockChanged;
            
            // Pairs with ClearTextures in OnFinishedTransitionOut, so textures are loaded only
            // while a play screen exists.
            sceneManager.LoadTextures();
            sceneManager.RepositionLabels();
        }
        #endregion

        #region Events
        /// <summary>
        /// Re-raises the scene manager's lock change with the same miniature id and new locked
        /// state, so listeners can subscribe to this controller instead of the scene manager.
        /// </summary>
        public event Action<Guid, bool> MiniatureLockChanged;
        #endregion

        #region Properties
        /// <summary>
        /// These properties read live state from the shared services on every call and cache
        /// nothing, so a value can change between two reads in the same frame.
        /// </summary>
        public bool AmGM
        {
            get { return multiplayerInfo.AmGM; }
        }

        public bool Downloading
        {
            get { return tabletopInfo.DownloadingSceneTextures; }
        }

        public bool InGame
        {
            get { return multiplayerInfo.IsInGame; }
        }

        public bool LoggedIn
        {
            get { return accountManager.IsLoggedInToAzure; }
        }

        public bool MapChosenLocally
        {
            get { return sceneManager.FogOfWarMapWasChosenLocally; }
        }

        public bool MultiplayerError
        {
            get { return multiplayerInfo.IsError; }
        }

        public bool MultiplayerTransitioning
        {
            get { return multiplayerInfo.IsTransitioning; }
        }

        public bool Syncing
        {
            get { return syncInfo.IsBusy; }
        }
        #endregion

        #region Public methods
        public override void LateUpdate()
        {
            base.LateUpdate();
        }

        public override IViewController OnGUI()
        {
            IViewController result = base.OnGUI();

            return result;
        }

        /// <summary>
        /// The scene manager is advanced before the base controller's update, so base processing
        /// sees the scene state for this frame.
        /// </summary>
        public override void Update()
        {
            sceneManager.Update();

            base.Update();
        }

        public void FogOfWarIdle()
        {
            sceneManager.FogOfWarMode = FogOfWarManager.eMode.None;
        }

        public void LockMiniature(IMiniature mini, bool locked)
        {
            sceneManager.LockMiniature(mini, locked);
        }

        /// <summary>
        /// Turning the tool off always sets the mode to None, not to any earlier mode; for example,
        /// Reveal followed by Hide on and then off leaves no tool active.
        /// </summary>
        public void OnFogOfWarHide(bool on)
        {
            if (on)
                sceneManager.FogOfWarMode = FogOfWarManager.eMode.Hide;
            else
                sceneManager.FogOfWarMode = FogOfWarManager.eMode.None;
        }

        /// <summary>
        /// The tool mode is cleared before asking, so neither painting tool stays active whether
        /// the user confirms or cancels.
        /// </summary>
        private void OnFogOfWarHideAll(Vector2 origin)
        {
            sceneManager.FogOfWarMode = FogOfWarManager.eMode.None;
            // The alert is placed near origin and has this controller as its parent. Only the
            // confirm action hides the whole map, and Cancel does nothing.
            nextViewController = viewControllerFactory.CreateAlertProximalViewController(this, "Hide the entire map?", "Hide All", () =>
            {
                sceneManager.FogOfWarHideAll();
            },
            "Cancel", () =>
            {
            },
            origin);
            // Only the alert transitions in; this controller does not transition out, so the play
            // screen stays visible beneath it.
            nextViewController.StartTransitionInInstant();
        }

        public void OnFogOfWarReveal(bool on)
        {
            if (on)
                sceneManager.FogOfWarMode = FogOfWarManager.eMode.Reveal;
            else
                sceneManager.FogOfWarMode = FogOfWarManager.eMode.None;
        }

        private void OnFogOfWarRevealAll(Vector2 origin)
        {
            sceneManager.FogOfWarMode = FogOfWarManager.eMode.None;
            nextViewController = viewControllerFactory.CreateAlertProximalViewController(this, "Reveal the entire map?", "Reveal All", () =>
            {
                sceneManager.FogOfWarRevealAll();
            },
            "Cancel", () =>
            {
            },
            origin);
            nextViewController.StartTransitionInInstant();
        }
        #endregion

        #region Private methods
        private void OnHome(object sender, EventArgs e)
        {
            sceneManager.SendCameraHome();
        }

        /// <summary>
        /// Joining someone else's game forces the fog-of-war toolbar closed, whatever state it was
        /// in.
        /// </summary>
        private void OnJoinedOthersGame()
        {
            playingMainView.EnsureFogOfWarToolbarIsHidden();
        }

        /// <summary>
        /// Opens a fixed community web page through the application wrapper rather than calling the
        /// engine directly.
        /// </summary>
        private void OnLogo()
        {
            this.applicationWrapper.OpenURL("https://community.example/tabletop");
        }

        private void OnMiniatureLockChanged(Guid id, bool locked)
        {
            // The null check avoids a NullReferenceException when nothing has subscribed; in that
            // case the change is simply dropped.
            if (MiniatureLockChanged != null)
                MiniatureLockChanged(id, locked);
        }

        private void OnQuit(object sender, EventArgs e)
        {
            // Quitting sends the Android task to the background instead of ending the process.
            androidHelper.MoveTaskToBack();
        }

        private void OnRemoveAllMinaturesCancelled()
        {
            // Nothing to do.
        }

        private void OnRemoveAllMinaturesConfirmed()
        {
            sceneManager.RemoveAllMiniatures();
        }

        public void OnShowAccount(object sender, EventArgs e)
        {
            SafeDebug.Log("PlayingMainViewController.OnShowAccount() from object created at: " + created.ToLongTimeString());

            // The checks run in priority order. A full login gives the account screen. The
            // IsLoggedInToAzure flag without a full login gives the getting-account screen. An
            // automatic login in progress gives its waiting screen. Anything else gives the login
            // screen. For example, IsLoggedIn false and IsLoggedInToAzure true leads to
            // CreateGettingAccountViewController.
            if (accountManager.IsLoggedIn)
            {
                nextViewController = viewControllerFactoryTabletop.CreateAccountViewController(false);
            }
            else if (accountManager.IsLoggedInToAzure)
            {
                nextViewController = viewControllerFactoryTabletop.CreateGettingAccountViewController();
            }
            else if (accountManager.LoggingInAutomatically)
            {
                nextViewController = viewControllerFactoryTabletop.CreateLoggingInAutomaticallyViewController();
            }
            else
            {
                nextViewController = viewControllerFactoryTabletop.CreateLogInViewController();
            }

            // The new screen slides up from the bottom while this one goes beneath it; the
            // override of StartTransitionOutBeneath also restores the sleep timeout.
            nextViewController.StartTransitionInFromBottom();
            StartTransitionOutBeneath();
        }

        public void OnShowHelp(object sender, EventArgs e)
        {
            nextViewController = viewControllerFactoryTabletop.CreateHelpViewController();
            nextViewController.StartTransitionInFromBottom();
            StartTransitionOutBeneath();
        }

        private void OnShowMaps(object sender, EventArgs e)
        {
            nextViewController = viewControllerFactoryTabletop.CreateMapsViewController();
            nextViewController.StartTransitionInFromBottom();
            StartTransitionOutBeneath();
        }

        private void OnShowMiniatures(object sender, EventArgs e)
        {
            nextViewController = viewControllerFactoryTabletop.CreateMiniaturesViewController();
            nextViewController.StartTransitionInFromBottom();
            StartTransitionOutBeneath();
        }

        private void OnShowSettings(object sender, EventArgs e)
        {
            SafeDebug.Log(SafeDebug.eRichTextColour.orange, "PlayingMainViewController.OnShowSettings()");

            nextViewController = viewControllerFactoryTabletop.CreateSettingsViewController();
            nextViewController.StartTransitionInFromBottom();
            StartTransitionOutBeneath();
        }

        protected override void OnFinishedTransitionOut()
        {
            SafeDebug.Log("PlayingMainViewController.OnFinishedTransitionOut()");

            // Cleanup runs before the base call: textures are released, the scene is saved and the
            // camera is disabled. This happens even if the base call then throws.
            this.sceneManager.ClearTextures();
            this.sceneManager.Save(false);
            this.sceneManager.CameraIsEnabled = false;

            // A SecurityException from the base transition-out handling is logged and swallowed,
            // so it cannot escape the transition; any other exception still propagates.
            try
            {
                base.OnFinishedTransitionOut();
            }
            catch (System.Security.SecurityException)
            {
                SafeDebug.Log("SecurityException");
            }
        }

        public void RemoveAllMiniatures(Vector2 source)
        {
            // Same proximal alert as the fog-of-war confirmations, but it uses named handlers.
            // Only Remove All calls RemoveAllMiniatures on the scene manager.
            nextViewController = viewControllerFactoryTabletop.CreateAlertProximalViewController(
                this,
                "Remove all miniatures?",
                "Remove All",
                OnRemoveAllMinaturesConfirmed,
                "Cancel",
                OnRemoveAllMinaturesCancelled,
                source);
            nextViewController.StartTransitionInInstant();
        }

        public void RemoveMiniature(IMiniature mini)
        {
            sceneManager.RemoveMini(mini);
        }

        public void RenameMiniature(string name, IMiniature mini)
        {
            sceneManager.RenameMini(name, mini);
        }

        public void ShowScenarios()
        {
            SafeDebug.Log("PlayingMainViewController.ShowScenarios()");

            // The thumbnail is captured before the transition out begins, while the scene is still
            // rendered. ScenariosViewController then stores it as the image for every new scenario
            // saved on that screen.
            Texture2D thumbnail = sceneManager.CaptureThumbnail();

            nextViewController = viewControllerFactoryTabletop.CreateScenariosViewController(thumbnail);
            nextViewController.StartTransitionInFromBottom();
            StartTransitionOutBeneath();
        }

        public override void StartTransitionOutBeneath()
        {
            // Restores the system sleep setting that the constructor overrode, before the base
            // transition starts.
            screenWrapper.SleepTimeout = SleepTimeout.SystemSetting;
            base.StartTransitionOutBeneath();
        }

        protected override void UnsubscribeFromAllEvents()
        {
            // The base unsubscribes first, then every handler the constructor attached is removed,
            // including those on multiplayerInfo and sceneManager.
            base.UnsubscribeFromAllEvents();

            multiplayerInfo.JoinedOthersGame -= this.OnJoinedOthersGame;
            playingMainView.HomeEvent -= OnHome;
            playingMainView.LogoEvent -= OnLogo;
            playingMainView.QuitEvent -= OnQuit;
            playingMainView.ShowAccountEvent -= OnShowAccount;
            playingMainView.ShowMapsEvent -= OnShowMaps;
            playingMainView.ShowHelpEvent -= OnShowHelp;
            playingMainView.ShowMiniaturesEvent -= OnShowMiniatures;
            playingMainView.ShowSettingsEvent -= OnShowSettings;

            playingMainView.FogOfWarHide -= this.OnFogOfWarHide;
            playingMainView.FogOfWarHideAll -= this.OnFogOfWarHideAll;
            playingMainView.FogOfWarReveal -= this.OnFogOfWarReveal;
            playingMainView.FogOfWarRevealAll -= this.OnFogOfWarRevealAll;
            sceneManager.MiniatureLockChanged -= OnMiniatureLockChanged;
        }
        #endregion
    }
}
