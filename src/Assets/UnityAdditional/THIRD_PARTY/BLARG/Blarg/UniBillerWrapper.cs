/*
 * Gives the billing code an instance whose events and methods pass straight through to Unibill's
 * static Unibiller. Adding or removing a handler on an event here adds it to or removes it from
 * the matching static event. So a handler stays subscribed until it is removed, even after its
 * owner is gone.
 */
using System;

/// <summary>
/// IUniBiller over the Unibill plug-in's static Unibiller, so that the billing code is given its store.
/// </summary>
public class UniBillerWrapper : IUniBiller
{
	public event Action<UnibillState> OnBillerReady
	{
		add { Unibiller.onBillerReady += value; }
		remove { Unibiller.onBillerReady -= value; }
	}

	public event Action<PurchasableItem> OnPurchaseCancelled
	{
		add { Unibiller.onPurchaseCancelled += value; }
		remove { Unibiller.onPurchaseCancelled -= value; }
	}

	public event Action<Unibill.PurchaseEvent> OnPurchaseCompleteEvent
	{
		add { Unibiller.onPurchaseCompleteEvent += value; }
		remove { Unibiller.onPurchaseCompleteEvent -= value; }
	}

	public event Action<Unibill.PurchaseFailedEvent> OnPurchaseFailed
	{
		add { Unibiller.onPurchaseFailed += value; }
		remove { Unibiller.onPurchaseFailed -= value; }
	}

	public event Action<PurchasableItem> OnPurchaseRefunded
	{
		add { Unibiller.onPurchaseRefunded += value; }
		remove { Unibiller.onPurchaseRefunded -= value; }
	}

	public event Action<bool> OnTransactionsRestored
	{
		add { Unibiller.onTransactionsRestored += value; }
		remove { Unibiller.onTransactionsRestored -= value; }
	}

	public void Initialise()
	{
		Unibiller.Initialise();
	}

	public void ClearTransactions()
	{
		Unibiller.clearTransactions();
	}

	public PurchasableItem[] GetAllSubscriptions()
	{
		// Returns Unibiller.AllSubscriptions as it is.
		return Unibiller.AllSubscriptions;
	}

	public int GetPurchaseCount(string purchasableId)
	{
		return Unibiller.GetPurchaseCount(purchasableId);
	}

	public void InitiatePurchase(string purchasableId, string googlePlayPayload)
	{
		// The payload is handed to Unibill unchanged as the Google Play developer payload.
		Unibiller.initiatePurchase(purchasableId, googlePlayPayload);
	}
}
