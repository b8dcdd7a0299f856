/*
 * Wraps Unibill purchasing: Initialise it, then start purchases by ID. Readiness, purchase
 * results, cancellations, refunds and restored transactions all arrive as events.
 */
using System;

public interface IUniBiller
{
	event Action<UnibillState> OnBillerReady;
	event Action<PurchasableItem> OnPurchaseCancelled;
	event Action<Unibill.PurchaseEvent> OnPurchaseCompleteEvent;
	event Action<Unibill.PurchaseFailedEvent> OnPurchaseFailed;
	event Action<PurchasableItem> OnPurchaseRefunded;
	event Action<bool> OnTransactionsRestored;

	void Initialise();
	void ClearTransactions();
	PurchasableItem[] GetAllSubscriptions();
	int GetPurchaseCount(string purchasableId);
	void InitiatePurchase(string purchasableId, string googlePlayPayload);
}
