/*
 * Extends the shared controller factory with the tabletop screen controllers, from login and
 * account flows to maps, miniatures, scenarios, settings, tubs and the main play screen. Most
 * creators return plain IViewController, while the maps, miniatures, new miniature and main play
 * creators return their specific interfaces.
 */
using UnityEngine;
using TorvaTia;

public interface IViewControllerFactoryTabletop : IViewControllerFactory
{
	IViewController CreateAccountViewController(bool refreshData);
	IViewController CreateGettingAccountViewController();
	IViewController CreateHelpViewController();
	IViewController CreateLoadingNewMapViewController(string mapFilename, float widthFraction);
	IViewController CreateLoadingNewMiniatureViewController(string portraitFilename);
	IViewController CreateLoggedInViewController();
	IViewController CreateLoggingInAutomaticallyViewController();
	IViewController CreateLoggingInViewController();
	IViewController CreateLogInErrorViewController(string fullErrorDescription);
	IViewController CreateLogInViewController();
	IMapsViewController CreateMapsViewController();
	IMiniaturesViewController CreateMiniaturesViewController();
	/// <summary>
	/// The new map and new miniature controllers take a loaded texture with its filename, whereas
	/// the loading variants take only the filename.
	/// </summary>
	IViewController CreateNewMapViewController(Texture2D map, string mapFilename, float widthFraction);
	INewMiniatureViewController CreateNewMiniatureViewController(Texture2D portrait, string portraitFilename);
	IPlayingMainViewController CreatePlayingMainViewController();
	IViewController CreatePromoCodeViewController();
	IViewController CreateScenariosViewController(Texture2D thumbnail);
	IViewController CreateSettingsViewController();
	IViewController CreateTubsViewController(bool refresh, string instructionsMessage);
}
