/*
 * Factory contract that builds each screen and overlay as a view object. Callers pass in what the
 * view shows, such as a message, a title, an asset collection, or a texture with its filename.
 * Many creators return a specific view interface for further setup, while the error, help,
 * intermediate, loading and status creators return plain IView.
 */
using UnityEngine;
using TorvaTia;

public interface IViewFactory
{
	IViewAlertOnTop CreateAlertOnTopView();

	IViewAlertProximal CreateAlertProximalView();

	IAlertView CreateAlertView(string message);

	IBackView CreateStatusBackView(string message);

	IEditMapInCollectionPopoverView CreateEditMapInCollectionPopoverView();

	IEditMiniInCollectionPopoverView CreateEditMiniInCollectionPopoverView();

	IEditMiniOnBoardPopoverView CreateEditMiniOnBoardPopoverView();

	/// <summary>
	/// The error and help views are the only ones given a controller when they are created.
	/// </summary>
	IView CreateErrorView(IBackViewController viewController, string title, string message);

	IView CreateHelpView(IHelpViewController viewController);

	IView CreateIntermediateView(string title, string message);

	ILoaderView CreateLoaderView();

	IView CreateLoadingView();

	ILoggedInView CreateLoggedInView();

	ILogInView CreateLogInView();

	ILoveView CreateLoveView();

	IMapsView CreateMapsView(IAssetCollections<MapAsset> maps);

	IMiniaturesView CreateMiniaturesView(IAssetCollections<PortraitAsset> miniatures);

	INewMapView CreateNewMapView(Texture2D map, string mapFilename, float widthFraction);

	INewMiniatureView CreateNewMiniatureView(Texture2D portrait, string portraitFilename);

	ISetUpAccountView CreateSetUpAccountView();

	IView CreateStatusView(string statusMessage);

	IViewWaitOnTop CreateWaitOnTopView();
}
