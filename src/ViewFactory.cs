/*
 * Supplies the views that screens ask for. The alert-on-top, alert-proximal and wait-on-top views
 * are single instances given to the constructor and returned on every call. Every other Create
 * method builds a new view from its arguments. Callers therefore receive a fresh, independent
 * instance each time from those methods, while the three shared views are the same objects for all
 * callers.
 */
using UnityEngine;
using DraleVik.Maps;
using DraleVik.Miniatures;
using TorvaTia;

public class ViewFactory : IViewFactory
{
	private IViewAlertOnTop viewAlertOnTop;

	private IViewAlertProximal viewAlertProximal;

	private IViewTubs viewTubs;

	private IViewWaitOnTop viewWaitOnTop;

	public ViewFactory(IViewAlertOnTop viewAlertOnTop, IViewAlertProximal viewAlertProximal, IViewWaitOnTop viewWaitOnTop)
	{
		this.viewAlertOnTop = viewAlertOnTop;
		this.viewAlertProximal = viewAlertProximal;
		this.viewWaitOnTop = viewWaitOnTop;
	}

	public IViewAlertOnTop CreateAlertOnTopView()
	{
		return viewAlertOnTop;
	}

	public IViewAlertProximal CreateAlertProximalView()
	{
		return viewAlertProximal;
	}

	/// <summary>
	/// Builds a new alert per message, so two alerts never share state through this factory.
	/// </summary>
	public IAlertView CreateAlertView(string message)
	{
		return new AlertView(message);
	}

	public IBackView CreateStatusBackView(string message)
	{
		return new StatusBackView(message);
	}

	public IEditMapInCollectionPopoverView CreateEditMapInCollectionPopoverView()
	{
		return new EditMapInCollectionPopoverView();
	}

	public IEditMiniInCollectionPopoverView CreateEditMiniInCollectionPopoverView()
	{
		return new EditMiniInCollectionPopoverView();
	}

	/// <summary>
	/// The given controller is handed to the new error view together with its title and message.
	/// </summary>
	public IView CreateErrorView(IBackViewController viewController, string title, string message)
	{
		return new ErrorView(viewController, title, message);
	}

	public IEditMiniOnBoardPopoverView CreateEditMiniOnBoardPopoverView()
	{
		return new EditMiniOnBoardPopoverView();
	}

	public IView CreateHelpView(IHelpViewController viewController)
	{
		return new HelpView(viewController);
	}

	public IView CreateIntermediateView(string title, string message)
	{
		return new IntermediateView(title, message);
	}

	public ILoaderView CreateLoaderView()
	{
		return new LoaderView();
	}

	public IView CreateLoadingView()
	{
		return new LoadingView();
	}

	public ILoggedInView CreateLoggedInView()
	{
		return new LoggedInView();
	}

	public ILogInView CreateLogInView()
	{
		return new LogInView();
	}

	public ILoveView CreateLoveView()
	{
		return new LoveView();
	}

	public IMapsView CreateMapsView(IAssetCollections<MapAsset> maps)
	{
		return new MapsView(maps);
	}

	public IMiniaturesView CreateMiniaturesView(IAssetCollections<PortraitAsset> miniatures)
	{
		return new MiniaturesView(miniatures);
	}

	public INewMapView CreateNewMapView(Texture2D map, string mapFilename, float widthFraction)
	{
		// The type is qualified with its namespace so that the new-map view from DraleVik is the
		// one built.
		return new DraleVik.NewMapView(map, mapFilename, widthFraction);
	}

	public INewMiniatureView CreateNewMiniatureView(Texture2D portrait, string portraitFilename)
	{
		return new NewMiniatureView(portrait, portraitFilename);
	}

	public ISetUpAccountView CreateSetUpAccountView()
	{
		return new SetUpAccountView();
	}

	public IView CreateStatusView(string statusMessage)
	{
		return new StatusView(statusMessage);
	}

	public IViewWaitOnTop CreateWaitOnTopView()
	{
		return viewWaitOnTop;
	}
}
