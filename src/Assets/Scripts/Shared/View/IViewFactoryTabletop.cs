/*
 * Extends the shared view factory with tabletop screens, each created without arguments.
 */
using TorvaTia;

public interface IViewFactoryTabletop : IViewFactory
{
	IViewAccount AccountView();

	IViewTabletop PlayingMainView();

	IViewPromoCode PromoCodeView();

	IViewScenarios ScenariosView();

	IViewSettings SettingsView();

	IViewTubs TubsView();
}
