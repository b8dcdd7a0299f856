/*
 * Adds the tabletop screens to the base factory. It takes six extra dependencies and passes all
 * the others to the base constructor. Its view factory is handed to the base as viewFactory, so
 * tabletop-only views come from viewFactoryTabletop and shared views from the inherited field,
 * both through the same object. Most methods follow the base patterns of either returning a pair
 * or returning a controller built around its view. CreatePlayingMainViewController instead returns
 * the controller itself after cross-wiring it with the view and manipulation.
 */
using UnityEngine;

namespace DraleVik {
	public class ViewControllerFactoryTabletop : ViewControllerFactory, IViewControllerFactory, IViewControllerFactoryTabletop {

		/// <summary>
		/// Only this subclass uses these dependencies; platform is kept here because the base
		/// constructor takes none.
		/// </summary>
		private IGameAuthority gameAuthority;
		private ZalraDor.IJSONHelper jsonHelper;
		private ZalraDor.IMainThreadTasksQueue mainThreadTasksQueue;
		private ZalraDor.IPlatform platform;
		private ZalraDor.IThumbnailedItemUserCollection<ScenariosItemUser> scenarios;
		private IViewFactoryTabletop viewFactoryTabletop;

		/// <summary>
		/// viewFactoryTabletop fills the base's viewFactory parameter, so both fields refer to one
		/// object. The separate field keeps the tabletop type for methods such as AccountView.
		/// </summary>
		public ViewControllerFactoryTabletop(IViewFactoryTabletop viewFactoryTabletop, ZalraDor.IApplicationWrapper application, IGameAuthority gameAuthority, ZalraDor.IJSONHelper jsonHelper, ZalraDor.IMainThreadTasksQueue mainThreadTasksQueue, IPhotos photosHelper, AssetCollections<PortraitAsset> miniatureCollections, ZalraDor.IMessageDisplayPrefs messageDisplayPrefs, AssetCollections<MapAsset> mapCollections, ISceneManager sceneManager, IGuidWrapper guidWrapper, IGUIMaker guiMaker, ZalraDor.IGUIUtils guiUtils, IGooglePlayDownloader googlePlayDownloader, ZalraDor.IInputWrapper inputWrapper, IAccountManager accountManager, ZalraDor.ILogger logger, TorvaTia.ISyncControl syncControl, IMultiplayerManager multiplayer, ZalraDor.IPlatform platform, ZalraDor.IThumbnailedItemUserCollection<ScenariosItemUser> scenarios, ZalraDor.IScreenWrapper screenWrapper, ISpawner spawner, ZalraDor.ISpriteCache spriteCache, ZalraDor.IStorage storage, TorvaTia.IManipulation manipulation, ISettings settings, ITabletopControllerInfo tabletopInfo, ZalraDor.ITimeWrapper timeWrapper) : base(viewFactoryTabletop, application, photosHelper, miniatureCollections, messageDisplayPrefs, mapCollections, sceneManager, guidWrapper, guiMaker, guiUtils, googlePlayDownloader, inputWrapper, accountManager, logger, syncControl, multiplayer, screenWrapper, spawner, spriteCache, storage, manipulation, settings, tabletopInfo, timeWrapper) {

			this.gameAuthority = gameAuthority;
			this.jsonHelper = jsonHelper;
			this.mainThreadTasksQueue = mainThreadTasksQueue;
			this.platform = platform;
			this.scenarios = scenarios;
			this.viewFactoryTabletop = viewFactoryTabletop;
		}

		public IViewController CreateAccountViewController(bool refreshData) {
			// The controller is built before the view here, and Init connects them; refreshData is
			// passed only to the controller.
			TorvaTia.AccountViewVisualOnlyViewController viewController = new TorvaTia.AccountViewVisualOnlyViewController(this, accountManager, gameAuthority, logger, multiplayer, platform, syncControl, refreshData);
			IViewAccount view = viewFactoryTabletop.AccountView();
			view.Init(viewController, guiMaker, guiUtils);
			return new TorvaTia.VisualOnlyViewAndControllerPair(view, viewController);
		}

		public IViewController CreateGettingAccountViewController() {
			// A status view with fixed text serves as the view for this controller.
			return new GettingAccountViewController(viewFactory.CreateStatusView("Getting your account..."), this, accountManager, multiplayer);
		}

		public IViewController CreateHelpViewController() {
			// CreateHelpView needs the controller, so the controller is constructed first.
			IHelpViewController viewController = new HelpViewController(this, application);
			IView view = viewFactory.CreateHelpView(viewController); 
			return new TorvaTia.VisualOnlyViewAndControllerPair(view, viewController);
		}

		public IViewController CreateLoggedInViewController() {
			return new LoggedInViewController(viewFactory.CreateLoggedInView(), this, accountManager);
		}


		public IViewController CreateLogInViewController() {
			return new LogInViewController(viewFactory.CreateLogInView(), this, accountManager);
		}

		public IViewController CreateLoadingNewMapViewController(string filename, float mapWidthFraction) {
			// The intermediate view gets a fixed title and message, while the filename, width
			// fraction and storage go to the controller.
			return new LoadingNewMapViewController(viewFactory.CreateIntermediateView("New Map", "Loading map..."), this, filename, mapWidthFraction, storage);
		}

		public IViewController CreateLoadingNewMiniatureViewController(string filename) {
			return new LoadingNewMiniatureViewController(viewFactory.CreateIntermediateView("New Miniature", "Loading miniature portrait..."), this, filename, storage);
		}

		public IViewController CreateLoggingInViewController() {
			// The message is used only as the status view's text.
			string statusMessage = "Logging in...";
			return new LoggingInViewController(viewFactory.CreateStatusView(statusMessage), this, accountManager);
		}

		public IViewController CreateLoggingInAutomaticallyViewController() {
			string statusMessage = "Logging in automatically...";
			return new LoggingInAutoViewController(viewFactory.CreateStatusView(statusMessage), this, accountManager);
		}

		public IViewController CreateLogInErrorViewController(string fullErrorDescription) {
			// The full error description is shown as the text of a status view that has a back
			// action.
			return new LogInErrorViewController(viewFactory.CreateStatusBackView(fullErrorDescription), this);
		}

		public IViewController CreateNewMapViewController(Texture2D map, string mapFilename, float widthFraction) {
			TorvaTia.INewMapView view = viewFactory.CreateNewMapView(map, mapFilename, widthFraction);
			// The new-map controller is returned directly, with the map collections it adds to.
			return new NewMapViewController(view, this, mapCollections);
		}

		public TorvaTia.INewMiniatureViewController CreateNewMiniatureViewController(Texture2D portrait, string portraitFilename) {
			TorvaTia.INewMiniatureView view = viewFactory.CreateNewMiniatureView(portrait, portraitFilename);
			return new NewMiniatureViewController(view, this, miniatureCollections);
		}

		public TorvaTia.IMapsViewController CreateMapsViewController() {
			return new MapsViewController(viewFactory.CreateMapsView(mapCollections), this, photosHelper, sceneManager, mapCollections, accountManager);
		}

		public TorvaTia.IMiniaturesViewController CreateMiniaturesViewController() {
			return new MiniaturesViewController(viewFactory.CreateMiniaturesView(miniatureCollections), this, miniatureCollections, photosHelper, sceneManager, settings, accountManager);
		}

		public IPlayingMainViewController CreatePlayingMainViewController() {
			// Creation order: first the view, then the controller that takes it, then view.Init
			// with the controller. manipulation.Init comes last, because manipulation was handed
			// to the controller and now needs the controller back.
			IViewTabletop view = viewFactoryTabletop.PlayingMainView();

			IPlayingMainViewController playingViewController = new TorvaTia.PlayingMainViewController(
				view,
				this,
				application,
				logger, 
				multiplayer,
				sceneManager,
				screenWrapper,
				settings,
				syncControl,
				tabletopInfo,
				accountManager,
				manipulation,
				TorvaTia.GUISpec.Current,
				new TorvaTia.AndroidHelper());

			view.Init(playingViewController, guiMaker, guiUtils, manipulation, messageDisplayPrefs, tabletopInfo);
			manipulation.Init(playingViewController);

			// This controller is returned without a VisualOnlyViewAndControllerPair, unlike the
			// other tabletop screens here.
			return playingViewController;
		}

		public IViewController CreatePromoCodeViewController() {
			IPromoCodeViewController viewController = new TorvaTia.PromoCodeViewController(this, accountManager);
			IViewPromoCode view = viewFactoryTabletop.PromoCodeView();
			view.Init(viewController, guiMaker, guiUtils);
			// The view and controller are wrapped the same way as the account screen.
			IViewController viewPair = new TorvaTia.VisualOnlyViewAndControllerPair(view, viewController);
			return viewPair;
		}

		public IViewController CreateScenariosViewController(Texture2D thumbnail)  {
			IViewScenarios view = viewFactoryTabletop.ScenariosView();
			// The thumbnail goes only to the controller. The scenarios collection goes to the
			// controller and again to view.Init, so both work on the same instance.
			IScenariosViewController viewController = new ScenariosViewController(this, view, application, gameAuthority, guidWrapper, jsonHelper, mainThreadTasksQueue, scenarios, sceneManager, storage, thumbnail, timeWrapper);

			view.Init(viewController, guiMaker, guiUtils, inputWrapper, scenarios, spriteCache);

			return new TorvaTia.VisualOnlyViewAndControllerPair(view, viewController);

		}

		public IViewController CreateSettingsViewController() {
			IViewSettings view = viewFactoryTabletop.SettingsView();
			TorvaTia.ISettingsViewController viewController = new SettingsViewController(this, gameAuthority, settings);
			// settings is given to both the controller and view.Init.
			view.Init(viewController, guiMaker, guiUtils, settings);

			return new TorvaTia.VisualOnlyViewAndControllerPair(view, viewController);
		}

		public IViewController CreateTubsViewController(bool refresh, string instructionsMessage) {
			IViewTubs view = viewFactoryTabletop.TubsView();
			// refresh reaches the controller's constructor, which forwards it to
			// BeginRefreshingTubInfo. instructionsMessage goes only to the view.
			ITubsViewController viewController = new TorvaTia.TubsViewController(this, accountManager, logger, platform, refresh);
			view.Init(viewController, instructionsMessage, guiMaker, guiUtils);

			return new TorvaTia.VisualOnlyViewAndControllerPair(view, viewController);
		}


	}
}
