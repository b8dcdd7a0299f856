/// <summary>
/// Exposes ActiveTubsCount, free-trial and status messages, the Moon fields, OnRaceTubMoon and
/// OnRedeemPromoCode.
/// </summary>
public interface ITubsViewController : IBackViewController, IViewController, IVisualOnlyViewController
{
	int ActiveTubsCount { get; }
	string FreeTrialMessage { get; }
	string Status { get; }

	string MoonBryce { get; }
	string MoonRaceError { get; }
	string MoonStatus { get; }
	bool ShowMoonBryce { get; }

	void OnRaceTubMoon();
	void OnRedeemPromoCode();
}
