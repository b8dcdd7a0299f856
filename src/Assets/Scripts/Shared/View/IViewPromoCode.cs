/*
 * Promo code screen contract, initialised with its controller and GUI helpers.
 */
using TorvaTia;

public interface IViewPromoCode : IViewBackBehaviour, IViewBehaviour, IView, IVisualOnlyView
{
	void Init(IPromoCodeViewController promoCodeViewController, IGUIMaker guiMaker, ZalraDor.IGUIUtils guiUtils);
}
