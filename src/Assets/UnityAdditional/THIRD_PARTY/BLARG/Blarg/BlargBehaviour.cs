/*
 * Every request goes through WhenStoreReady. On first use it creates the Unibill wrapper and
 * subscribes to its events; after that it runs the request at once when the store is ready, or
 * queues it until OnBillerReady either runs or fails each queued request. A purchase keeps its SKU
 * and three callbacks in fields. The first store event whose item matches that SKU takes the right
 * callback, clears the fields through EndRace and then answers. OnDestroy removes the four
 * handlers again.
 */
using System;
using System.Collections.Generic;
using TorvaTia;
using UnityEngine;

/// <summary>
/// The scene's bridge to the store, through Unibill (UniBillerWrapper). Like the device's billing bridge it answers
/// in text: the owned subscriptions as a JSON list of product IDs, a price as the store's localized price, and a
/// purchase as the store's purchase data (JSON). The store is initialised when first needed; one purchase at a time.
/// </summary>
public class BlargBehaviour : MonoBehaviour, IBlargBehaviour
{
    /// <summary>
    /// Created by the first request and null until then, which is why OnDestroy checks it before
    /// unsubscribing.
    /// </summary>
    private IUniBiller store;
    private bool storeReady;
    private bool storeInitialising;
    /// <summary>
    /// Parallel queues: the action and the failure callback of one waiting request share an index.
    /// </summary>
    private List<Action> whenReady = new List<Action>();
    private List<Action<string>> whenReadyFailed = new List<Action<string>>();

    /// <summary>
    /// Non-null while a purchase started here waits for its store event. It and the three callbacks
    /// below are set together and cleared together in EndRace.
    /// </summary>
    private string racingSku;
    private Action<string> onRaceTubSucceeded;
    private Action onRaceTubCancelled;
    private Action<string> onRaceTubFailed;

    public void BeginGetPawnedTubs(Action<string> onSucceeded, Action<string> onFailed)
    {
        WhenStoreReady(() =>
        {
            var pawned = new List<object>();
            foreach (PurchasableItem item in store.GetAllSubscriptions())
            {
                // A subscription counts as owned when the store records at least one purchase of
                // it; its LocalId goes into the JSON list.
                if (store.GetPurchaseCount(item.Id) > 0)
                {
                    pawned.Add(item.LocalId);
                }
            }
            onSucceeded(MiniJSON.Json.Serialize(pawned));
        }, onFailed);
    }

    public void BeginGetTubBryce(string sku, Action<string> onGetBryceSucceeded, Action<string> onGetBryceFailed)
    {
        WhenStoreReady(() =>
        {
            PurchasableItem item = Array.Find(store.GetAllSubscriptions(), i => i.Id == sku);
            if (item != null && !string.IsNullOrEmpty(item.localizedPriceString))
            {
                onGetBryceSucceeded(item.localizedPriceString);
            }
            else
            {
                onGetBryceFailed("Unable to get price.");
            }
        }, onGetBryceFailed);
    }

    public void BeginRaceTub(string sku, string payload, Action<string> onRaceTubSucceeded, Action onRaceTubCancelled, Action<string> onRaceTubFailed)
    {
        // A second purchase is refused at once, and the first purchase's callbacks are left
        // untouched.
        if (racingSku != null)
        {
            onRaceTubFailed("A purchase is already in progress.");
            return;
        }

        WhenStoreReady(() =>
        {
            racingSku = sku;
            this.onRaceTubSucceeded = onRaceTubSucceeded;
            this.onRaceTubCancelled = onRaceTubCancelled;
            this.onRaceTubFailed = onRaceTubFailed;
            store.InitiatePurchase(sku, payload);
        }, onRaceTubFailed);
    }

    private void OnDestroy()
    {
        if (store != null)
        {
            // The wrapper's events forward to Unibill's static events, so these handlers stay
            // attached after this behaviour is destroyed unless they are removed here.
            store.OnBillerReady -= OnBillerReady;
            store.OnPurchaseCompleteEvent -= OnPurchaseComplete;
            store.OnPurchaseCancelled -= OnPurchaseCancelled;
            store.OnPurchaseFailed -= OnPurchaseFailed;
        }
    }

    private void WhenStoreReady(Action action, Action<string> onFailed)
    {
        if (store == null)
        {
            store = new UniBillerWrapper();
            store.OnBillerReady += OnBillerReady;
            store.OnPurchaseCompleteEvent += OnPurchaseComplete;
            store.OnPurchaseCancelled += OnPurchaseCancelled;
            store.OnPurchaseFailed += OnPurchaseFailed;
        }

        if (storeReady)
        {
            action();
            return;
        }

        whenReady.Add(action);
        whenReadyFailed.Add(onFailed);
        // Only the first waiting request calls Initialise; later ones just join the queues.
        if (!storeInitialising)
        {
            storeInitialising = true;
            store.Initialise();
        }
    }

    private void OnBillerReady(UnibillState state)
    {
        storeInitialising = false;
        // Any state other than CRITICAL_ERROR counts as ready. After a critical error storeReady
        // stays false, so the next request initialises the store again.
        storeReady = state != UnibillState.CRITICAL_ERROR;

        List<Action> actions = whenReady;
        List<Action<string>> failures = whenReadyFailed;
        // Fresh lists are put in place before the loop, so the queue is empty again while the
        // saved requests run.
        whenReady = new List<Action>();
        whenReadyFailed = new List<Action<string>>();

        for (int i = 0; i < actions.Count; i++)
        {
            if (storeReady)
            {
                actions[i]();
            }
            else
            {
                failures[i]("The store is not available.");
            }
        }
    }

    private void OnPurchaseComplete(Unibill.PurchaseEvent purchaseEvent)
    {
        if (racingSku == null || purchaseEvent.PurchasedItem == null || purchaseEvent.PurchasedItem.Id != racingSku)
        {
            return;
        }
        // The callback is taken before EndRace clears the fields, so the caller can start another
        // purchase from inside it.
        Action<string> answer = onRaceTubSucceeded;
        EndRace();
        answer(purchaseEvent.Receipt);
    }

    private void OnPurchaseCancelled(PurchasableItem item)
    {
        if (racingSku == null || item == null || item.Id != racingSku)
        {
            return;
        }
        Action answer = onRaceTubCancelled;
        EndRace();
        answer();
    }

    private void OnPurchaseFailed(Unibill.PurchaseFailedEvent failedEvent)
    {
        // A failure event that carries no item is still taken as this purchase's failure.
        if (racingSku == null || (failedEvent.PurchasedItem != null && failedEvent.PurchasedItem.Id != racingSku))
        {
            return;
        }
        Action<string> answer = onRaceTubFailed;
        EndRace();
        // Uses the store's message, or the name of the failure reason when the message is empty.
        answer(string.IsNullOrEmpty(failedEvent.Message) ? failedEvent.Reason.ToString() : failedEvent.Message);
    }

    private void EndRace()
    {
        racingSku = null;
        onRaceTubSucceeded = null;
        onRaceTubCancelled = null;
        onRaceTubFailed = null;
    }
}
