/// <summary>
/// Promo code screen state: which parts to show, error and status text, the count of subscriptions
/// claimed, and redemption.
/// </summary>
public interface IPromoCodeViewController : IBackViewController, IViewController, IVisualOnlyViewController
{
	bool ShowError { get; }
	bool ShowPromoCodeField { get; }
	bool ShowStatus { get; }
	bool ShowSubscriptionsClaimed { get; }

	string ErrorDescription { get; }
	string Status { get; }
	int SubscriptionsClaimed { get; }

	void OnRedeem(string promoCode);
}
