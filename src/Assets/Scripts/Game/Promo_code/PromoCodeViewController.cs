/*
 * Holds the promo-code screen's state as flags and strings for a view to read, and sets
 * DataHasChanged after each change. OnRedeem rejects an empty code with an error. Otherwise it
 * shows a redeeming status, hides the entry field and starts redemption through the account
 * manager. That redemption's callbacks then show either the number of subscriptions claimed or an
 * error. Back leads to the tubs view and tells it whether a redeem was tried.
 */
using ZalraDor;

namespace TorvaTia
{
	public class PromoCodeViewController: VisualOnlyViewControllerTabletop, IBackViewController, IPromoCodeViewController
	{
		public bool ShowError { get; private set; }
		public bool ShowPromoCodeField { get; private set; }
		public bool ShowStatus { get; private set; }
		public bool ShowSubscriptionsClaimed { get; private set; }
		public string ErrorDescription { get; private set; }
		public string Status { get; private set; }
		public int SubscriptionsClaimed { get; private set; }

		private IAccountManager accountManager;
		private bool redeemAttempted;
		
		public PromoCodeViewController(IViewControllerFactoryTabletop viewControllerFactory, IAccountManager accountManager)
			: base(viewControllerFactory)
		{
			this.accountManager = accountManager;
			ShowError = false;
			ShowPromoCodeField = true;
			ShowStatus = false;
			ShowSubscriptionsClaimed = false;
			
			ErrorDescription = string.Empty;
			Status = string.Empty;
			SubscriptionsClaimed = 0;
		}
		
		public void OnBack()
		{
			// redeemAttempted is also set by an empty-code attempt, because OnRedeem sets it
			// before any check.
			nextViewController = viewControllerFactoryTabletop.CreateTubsViewController(redeemAttempted, string.Empty);
			nextViewController.StartTransitionInBeneath();
			StartTransitionOutToRight();
		}

		public void OnRedeem(string promoCode)
		{		
			redeemAttempted = true;	// Indicates back should go to collections view to pick up state
		
			// A null code counts as empty, so no request is sent and only the error shows.
			if (string.IsNullOrEmpty(promoCode))
			{
				ErrorDescription = "Enter a code.";
				ShowError = true;
			}
			else
			{
				Status = "Redeeming...";
				ShowError = false;
				ShowPromoCodeField = false;
				ShowStatus = true;
				ShowSubscriptionsClaimed = false;
				
				accountManager.BeginRedeemPromoCode(promoCode, OnRedeemSucceeded, OnRedeemFailed);
			}
			
			DataHasChanged = true;
		}
		
		/// <summary>
		/// Hiding the status swaps "Redeeming..." for the claimed count. The entry field stays
		/// hidden after a success.
		/// </summary>
		private void OnRedeemSucceeded(int newSubscriptions)
		{
			SubscriptionsClaimed = newSubscriptions;
			ShowSubscriptionsClaimed = true;
			ShowStatus = false;
			
			DataHasChanged = true;
		}
		
		/// <summary>
		/// ShowPromoCodeField is not restored here, so after a failure the error shows while the
		/// entry field stays hidden.
		/// </summary>
		private void OnRedeemFailed(string errorDescription)
		{
			ErrorDescription = "Failed to redeem the promo code. " + errorDescription;
			ShowError = true;
			ShowStatus = false;
			DataHasChanged = true;
		}
	}
}
