/*
 * Shows subscription state on the tabletop and runs the purchase request for it. The constructor
 * starts two account requests: one fetches the price and one refreshes subscription info. Their
 * callbacks fill the Moon properties and set DataHasChanged. Update compares
 * accountManager.TubStatus with the last value it saw. OnRaceTubMoon starts the request, and its
 * three outcome callbacks reset MoonStatus and show the price again. The back and promo-code
 * actions hand control to a newly built controller and start opposite transitions on the two
 * controllers.
 */
using System;
using DraleVik;

namespace TorvaTia {
	public class TubsViewController : VisualOnlyViewControllerTabletop, IBackViewController, ITubsViewController {

		private const string ErrorCancelled = "Cancelled.";
		private const string FreeTrialText = "with free trial";
		private const string GettingPrice = "Getting price...";
		private const string StatusPurchasing = "Purchasing...";

		public int ActiveTubsCount {
			get { return accountManager.ActiveTubsCount; }
		}

		/// <summary>
		/// The value is recomputed on every read from the platform flag, so it follows any change
		/// in that flag.
		/// </summary>
		public string FreeTrialMessage {
			get {
				if (platform.SubscriptionHasFreeTrial) {
					return FreeTrialText;
				}
				else {
					return string.Empty;
				}
			}
		}

		public string Status { 
			get { 
				string rt = accountManager.TubStatus;
				return rt;
			} 
		}

		/// <summary>
		/// This starts as "Unknown" and is replaced only by OnGetMoonBryceSucceeded.
		/// </summary>
		public string MoonBryce { get; private set; }

		public string MoonRaceError { get; private set; }

		public string MoonStatus { get; private set; }

		/// <summary>
		/// This stays false until the price arrives or a race request ends, and OnRaceTubMoon sets
		/// it false again.
		/// </summary>
		public bool ShowMoonBryce { get; private set; }

		private IAccountManager accountManager;
		/// <summary>
		/// This starts null, so the first Update always sets DataHasChanged when TubStatus returns
		/// a string.
		/// </summary>
		private string lastStatus;
		private ZalraDor.IPlatform platform;

		public TubsViewController(
			IViewControllerFactoryTabletop viewControllerFactory,
			IAccountManager accountManager,
			ZalraDor.ILogger logger,
			ZalraDor.IPlatform platform,
			bool refresh) : base(viewControllerFactory) {

			this.accountManager = accountManager;
			this.platform = platform;

			// Defaults are assigned before the Begin calls, so a callback that runs during those
			// calls is not overwritten afterwards.
			MoonBryce = "Unknown";
			MoonStatus = GettingPrice;
			MoonRaceError = string.Empty;

			accountManager.BeginGetTubMoonBryce(OnGetMoonBryceSucceeded, OnGetMoonBryceFailed);
			// The completion only sets DataHasChanged, because ActiveTubsCount and Status read
			// through to accountManager on each access.
			accountManager.BeginRefreshingTubInfo(refresh, () => {
				DataHasChanged = true;
			});

			logger.LogScreen("Subscriptions");
		}

		public override void Update() {
			base.Update();
			string newStatus = accountManager.TubStatus;
			// For example, if the previous status was "Active" and TubStatus now returns
			// "Expired", lastStatus becomes "Expired" and one change is flagged.
			if (!newStatus.Equals(lastStatus)) {
				lastStatus = newStatus;
				DataHasChanged = true;
			}
		}


		public void OnBack() {
			// Passing false goes back to the account view without asking it to refresh its data.
			nextViewController = viewControllerFactoryTabletop.CreateAccountViewController(false);
			nextViewController.StartTransitionInBeneath();
			StartTransitionOutToRight();
		}

		public void OnRaceTubMoon() {
			// Any earlier error is cleared and the price is hidden while "Purchasing..." is shown.
			MoonRaceError = string.Empty;
			MoonStatus = StatusPurchasing;
			ShowMoonBryce = false;
			DataHasChanged = true;
			accountManager.BeginRaceTubMoon(OnRaceTubMoonSucceeded, OnRaceTubMoonCancelled, OnRaceTubMoonFailed);
		}

		public void OnRedeemPromoCode() {
			nextViewController = viewControllerFactoryTabletop.CreatePromoCodeViewController();
			nextViewController.StartTransitionInFromRight();
			StartTransitionOutBeneath();
		}

		/// <summary>
		/// All three race outcomes restore MoonStatus the same way. Success leaves MoonRaceError
		/// empty, as OnRaceTubMoon cleared it.
		/// </summary>
		private void OnRaceTubMoonSucceeded() {
			if (platform.SubscriptionHasFreeTrial) {
				MoonStatus = FreeTrialText;
			}
			else {
				MoonStatus = string.Empty;
			}
			ShowMoonBryce = true;
			DataHasChanged = true;
		}

		private void OnRaceTubMoonCancelled() {
			if (platform.SubscriptionHasFreeTrial) {
				MoonStatus = FreeTrialText;
			}
			else {
				MoonStatus = string.Empty;
			}
			ShowMoonBryce = true;
			MoonRaceError = ErrorCancelled;
			DataHasChanged = true;
		}

		private void OnRaceTubMoonFailed(string errorDescription) {
			if (platform.SubscriptionHasFreeTrial) {
				MoonStatus = FreeTrialText;
			}
			else {
				MoonStatus = string.Empty;
			}
			ShowMoonBryce = true;
			MoonRaceError = errorDescription;
			DataHasChanged = true;
		}

		private void OnGetMoonBryceSucceeded(string bryce) {
			MoonBryce = bryce;
			ShowMoonBryce = true;
			DataHasChanged = true;
		}

		private void OnGetMoonBryceFailed(string errorDescription) {
			// A failed price request puts its error into MoonStatus and leaves MoonBryce and
			// ShowMoonBryce unchanged.
			MoonStatus = errorDescription;
			DataHasChanged = true;
		}
	}
}
