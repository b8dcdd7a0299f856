/*
 * Extends the base view factory with tabletop views, all passed in through the constructor. Each
 * accessor returns the same instance on every call rather than building one, while the alert and
 * wait views are handled by the base.
 */
using TorvaTia;

public class ViewFactoryTabletop : ViewFactory, IViewFactory, IViewFactoryTabletop
{
	private IViewAccount viewAccount;

	private IViewPromoCode viewPromoCode;

	private IViewScenarios viewScenarios;

	private IViewSettings viewSettings;

	private IViewTabletop viewTabletop;

	private IViewTubs viewTubs;

	public ViewFactoryTabletop(IViewAccount viewAccount, IViewAlertOnTop viewAlertOnTop, IViewAlertProximal viewAlertProximal, IViewPromoCode viewPromoCode, IViewScenarios viewScenarios, IViewSettings viewSettings, IViewTabletop viewTabletop, IViewTubs viewTubs, IViewWaitOnTop viewWaitOnTop)
		: base(viewAlertOnTop, viewAlertProximal, viewWaitOnTop)
	{
		this.viewAccount = viewAccount;
		this.viewPromoCode = viewPromoCode;
		this.viewScenarios = viewScenarios;
		this.viewSettings = viewSettings;
		this.viewTabletop = viewTabletop;
		this.viewTubs = viewTubs;
	}

	public IViewAccount AccountView()
	{
		return viewAccount;
	}

	/// <summary>
	/// Returns the injected tabletop view, which is the same object on every call.
	/// </summary>
	public IViewTabletop PlayingMainView()
	{
		return viewTabletop;
	}

	public IViewPromoCode PromoCodeView()
	{
		return viewPromoCode;
	}

	public IViewScenarios ScenariosView()
	{
		return viewScenarios;
	}

	public IViewSettings SettingsView()
	{
		return viewSettings;
	}

	public IViewTubs TubsView()
	{
		return viewTubs;
	}
}
