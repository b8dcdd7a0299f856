/*
 * Builds view controllers together with their views. It holds every dependency passed in at
 * construction and hands each controller only the subset it needs. Some methods create the view
 * first, construct the controller around it, call view.Init with the controller, and return both
 * wrapped in a VisualOnlyViewAndControllerPair. Other methods return the controller directly after
 * passing it a freshly created view. Every controller except the popover ones receives this
 * factory, so it can build the next screen through it.
 */
using System;
using UnityEngine;
using ZalraDor;
using TorvaTia;

namespace DraleVik {
	public class ViewControllerFactory : IViewControllerFactory {

		/// <summary>
		/// These fields are protected so a subclass's create methods can pass them on;
		/// googlePlayDownloader is private and is read here only by CreateLoaderViewController.
		/// </summary>
		protected IAccountManager accountManager;
		protected IApplicationWrapper application;
		private IGooglePlayDownloader googlePlayDownloader; 
		protected IGuidWrapper guidWrapper;
		protected IGUIMaker guiMaker;
		protected IGUIUtils guiUtils;
		protected IInputWrapper inputWrapper;
		protected ZalraDor.ILogger logger;
		protected IManipulation manipulation;
		protected IMultiplayerManager multiplayer;
		protected IPhotos photosHelper;
		protected IViewFactory viewFactory;
		protected AssetCollections<MapAsset> mapCollections;
		protected IMessageDisplayPrefs messageDisplayPrefs;
		protected AssetCollections<PortraitAsset> miniatureCollections;
		protected ISceneManager sceneManager;
		protected IScreenWrapper screenWrapper;
		protected ISettings settings;
		protected ISpawner spawner;
		protected ISpriteCache spriteCache;
		protected IStorage storage;
		protected ISyncControl syncControl;
		protected ITabletopControllerInfo tabletopInfo;
		protected ITimeWrapper timeWrapper;

		/// <summary>
		/// The constructor only stores each argument as given, with no checks, in an order that
		/// differs from the parameter list.
		/// </summary>
		public ViewControllerFactory(IViewFactory viewFactory, IApplicationWrapper application, IPhotos photosHelper, AssetCollections<PortraitAsset> miniatureCollections, IMessageDisplayPrefs messageDisplayPrefs, AssetCollections<MapAsset> mapCollections, ISceneManager sceneManager, IGuidWrapper guidWrapper, IGUIMaker guiMaker, IGUIUtils guiUtils, IGooglePlayDownloader googlePlayDownloader, IInputWrapper inputWrapper, IAccountManager accountManager, ZalraDor.ILogger logger, ISyncControl syncControl, IMultiplayerManager multiplayer, IScreenWrapper screenWrapper, ISpawner spawner, ISpriteCache spriteCache, IStorage storage, IManipulation manipulation, ISettings settings, ITabletopControllerInfo tabletopInfo, ITimeWrapper timeWrapper) {
			this.accountManager = accountManager;
			this.application = application;
			this.googlePlayDownloader = googlePlayDownloader;
			this.guidWrapper = guidWrapper;
			this.guiMaker = guiMaker;
			this.guiUtils = guiUtils;
			this.inputWrapper = inputWrapper;
			this.logger = logger;
			this.manipulation = manipulation;
			this.messageDisplayPrefs = messageDisplayPrefs;
			this.multiplayer = multiplayer;
			this.photosHelper = photosHelper;
			this.viewFactory = viewFactory;
			this.mapCollections = mapCollections;
			this.miniatureCollections = miniatureCollections;
			this.sceneManager = sceneManager;
			this.screenWrapper = screenWrapper;
			this.settings = settings;
			this.spawner = spawner;
			this.spriteCache = spriteCache;
			this.storage = storage;
			this.syncControl = syncControl;
			this.tabletopInfo = tabletopInfo;
			this.timeWrapper = timeWrapper;
		}

		public IViewController CreateAlertOnTopViewController(IViewController underneathViewController, string message, string button0Text, Action onButton0, string button1Text, Action onButton1) {
			// The order matters here. The view must exist before the controller that takes it, and
			// Init runs last because it needs that controller, so the view and controller end up
			// referencing each other.
			IViewAlertOnTop alertOnTopView = viewFactory.CreateAlertOnTopView();
			AlertOnTopViewController alertOnTopViewController = new AlertOnTopViewController(alertOnTopView, this, underneathViewController, onButton0, onButton1);
			alertOnTopView.Init(alertOnTopViewController, guiMaker, guiUtils, message, button0Text, button1Text);

			// The pair is returned instead of the controller, so the caller gets both the view and
			// the controller under one IViewController.
			return new TorvaTia.VisualOnlyViewAndControllerPair(alertOnTopView, alertOnTopViewController);
		}

		public IViewController CreateAlertProximalViewController(IViewController underneathViewController, string message, string button0Text, Action onButton0, string button1Text, Action onButton1, Vector2 source) {
			// This works like the on-top alert but uses a proximal view and an extra source point
			// passed to Init. It reuses AlertOnTopViewController, so the two button callbacks
			// behave the same.
			IViewAlertProximal alertProximalView = viewFactory.CreateAlertProximalView();
			AlertOnTopViewController alertOnTopViewController = new AlertOnTopViewController(alertProximalView, this, underneathViewController, onButton0, onButton1);
			alertProximalView.Init(alertOnTopViewController, guiMaker, guiUtils, message, button0Text, button1Text, source);

			return new TorvaTia.VisualOnlyViewAndControllerPair(alertProximalView, alertOnTopViewController);
		}

		public IViewController CreateAlertViewController(string message, IViewController previousViewController) {
			// Only the controller is returned here; the message goes into creating the view, not
			// to the controller.
			return new AlertViewController(viewFactory.CreateAlertView(message), this, previousViewController);
		}

		public IEditMapInCollectionPopoverViewController CreateEditMapInCollectionPopoverViewController(IPoppedOverViewController parent) {
			// The popover controllers get their parent instead of the factory, so they cannot
			// create other screens through it.
			return new EditMapInCollectionPopoverViewController(viewFactory.CreateEditMapInCollectionPopoverView(), parent);
		}

		public IEditMiniInCollectionPopoverViewController CreateEditMiniInCollectionPopoverViewController(IPoppedOverViewController parent) {
			return new EditMiniInCollectionPopoverViewController(viewFactory.CreateEditMiniInCollectionPopoverView(), parent);
		}

		public IEditMiniOnBoardPopoverViewController CreateEditMiniOnBoardPopoverViewController(IPoppedOverViewController parent) {
			return new EditMiniOnBoardPopoverViewController(viewFactory.CreateEditMiniOnBoardPopoverView(), parent);
		}

		public IViewController CreateErrorViewController(Func<IViewController> createNextViewController, string title, string message) {
			// The controller is built first here because CreateErrorView takes it as an argument.
			// The next screen is passed as a delegate, not as a built controller.
			IBackViewController viewController = new ErrorViewController(this, createNextViewController);
			IVisualOnlyView view = viewFactory.CreateErrorView(viewController, title, message);
			return new TorvaTia.VisualOnlyViewAndControllerPair(view, viewController);
		}

		public IViewController CreateLoaderViewController() {
			// Each call makes a new AndroidHelper for the loader controller.
			return new LoaderViewController(viewFactory.CreateLoaderView(), this, googlePlayDownloader, new TorvaTia.AndroidHelper());
		}

		public IViewController CreateLoadingViewController() {
			return new LoadingViewController(viewFactory.CreateLoadingView(), this);
		}


		public IViewController CreateWaitOnTopViewController(string message, IViewController underneathViewController, WaitOnTopViewController.WaitTask task, Action onSucceeded, Action<string> onFailed) {
			IViewWaitOnTop waitOnTopView = viewFactory.CreateWaitOnTopView();
			// The caller's task and both outcome callbacks are passed straight to the wait
			// controller, which decides when to run the task.
			WaitOnTopViewController waitOnTopViewController = new WaitOnTopViewController(waitOnTopView, this, underneathViewController, task, onSucceeded, onFailed);
			waitOnTopView.Init(waitOnTopViewController, guiMaker, guiUtils, message);

			return new TorvaTia.VisualOnlyViewAndControllerPair(waitOnTopView, waitOnTopViewController);
		}
	}
}
