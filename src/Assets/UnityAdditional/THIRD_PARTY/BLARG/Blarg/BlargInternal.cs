/*
 * Each public Begin method first offers itself to state.Tasks. When the queue is busy, a lambda
 * calling the same method with the same arguments is queued and the method returns. Otherwise the
 * method stores its callbacks in the state's OnOperation fields and runs its work through
 * WhenBillerReady. The store's four events reach the handlers through lambdas registered once in
 * the constructor, and the purchase handlers act only while the racing flag is set. Every ending
 * goes through one of the OnOperation helpers, which answer through the state's callback and then
 * call state.Tasks.Finished().
 */
using System;
using System.Collections.Generic;
using ZalraDor;

namespace TorvaTia
{
    /// <summary>
    /// The logic behind Blarg. One store operation at a time runs on state.Tasks, against the store of
    /// state.Unibiller, which is initialised when first needed. A purchase is made with a developer payload of its
    /// own; the purchase data that the store answers must carry that payload, the game's package name and the
    /// product asked for, or the purchase fails.
    /// </summary>
    public class BlargInternal
    {
        private const string PackageName = "com.veltanor.threedvirtualtabletop";
        /// <summary>
        /// The SKU looked up when getting the moon subscription's price.
        /// </summary>
        private const string SKU_MoonTub = "sm001";

        /// <summary>
        /// Store readiness and initialisation flags shared by all operations. onBillerReady holds
        /// the one action waiting for readiness.
        /// </summary>
        private bool billerReady;
        private bool billerInitialising;
        private Action onBillerReady;
        /// <summary>
        /// Set when a purchase is started and cleared by the first completion, cancellation or
        /// failure event after it. developerPayload and productID keep what that purchase asked
        /// for, so the returned purchase data can be checked against them.
        /// </summary>
        private bool racing;
        private string developerPayload = string.Empty;
        private string productID = string.Empty;

        public BlargInternal(BlargState state)
        {
            // Each lambda captures state, so the handlers receive it even though the store's
            // events carry only their own arguments.
            state.Unibiller.OnBillerReady += (s) => { this.OnBillerReady(s, state); };
            state.Unibiller.OnPurchaseCompleteEvent += (e) => { this.OnPurchaseComplete(e, state); };
            state.Unibiller.OnPurchaseCancelled += (item) => { this.OnPurchaseCancelled(item, state); };
            state.Unibiller.OnPurchaseFailed += (e) => { this.OnPurchaseFailed(e, state); };
        }

        #region PAWNED TUBS

        public void BeginGetPawnedTubs(Action<List<string>> onGetPawnedTubsSucceeded, Action<string> onGetPawnedTubsFailed, BlargState state)
        {
            // The queued lambda calls this method again with the same arguments, so it passes
            // through this check again when it runs.
            if (state.Tasks.BusySoTaskQueuedToRunLater(() => { this.BeginGetPawnedTubs(onGetPawnedTubsSucceeded, onGetPawnedTubsFailed, state); }))
            {
                SafeDebug.Log("Queued BlargInternal.BeginGetPawnedTubs()");
                return;
            }
            SafeDebug.Log("Running BlargInternal.BeginGetPawnedTubs()");

            state.OnOperationSucceededListStrings = onGetPawnedTubsSucceeded;
            state.OnOperationFailedString = onGetPawnedTubsFailed;

            this.WhenBillerReady(state, () =>
            {
                var pawned = new List<PurchasableItem>();
                foreach (PurchasableItem item in state.PurchaseableItems)
                {
                    // Items come from state.PurchaseableItems, which OnBillerReady refills. An
                    // item with a purchase count above zero counts as owned.
                    if (state.Unibiller.GetPurchaseCount(item.Id) > 0)
                    {
                        pawned.Add(item);
                    }
                }
                this.OnGetPawnedTubsListSucceeded(pawned, state);
            });
        }

        private void OnGetPawnedTubsListSucceeded(List<PurchasableItem> subs, BlargState state)
        {
            // The owned list is rebuilt from scratch and holds LocalId values.
            state.PawnedTubs.Clear();
            foreach (PurchasableItem item in subs)
            {
                state.PawnedTubs.Add(item.LocalId);
            }

            // The caller gets a copy, so changing it leaves state.PawnedTubs unchanged.
            this.OnOperationSucceededListStrings(new List<string>(state.PawnedTubs), state);
        }

        #endregion

        #region TUB COSTS

        public void BeginGetTubMoonBryce(Action<string> onGetBryceSucceeded, Action<string> onGetBryceFailed, BlargState state)
        {
            if (state.Tasks.BusySoTaskQueuedToRunLater(() => { this.BeginGetTubMoonBryce(onGetBryceSucceeded, onGetBryceFailed, state); }))
            {
                SafeDebug.Log("Queued BlargInternal.BeginGetTubMoonBryce()");
                return;
            }
            SafeDebug.Log("Running BlargInternal.BeginGetTubMoonBryce()");

            state.OnOperationSucceededString = onGetBryceSucceeded;
            state.OnOperationFailedString = onGetBryceFailed;

            this.WhenBillerReady(state, () =>
            {
                // Succeeds only if the store lists a subscription with exactly this ID and a
                // non-empty localized price; otherwise the operation fails.
                PurchasableItem moon = state.PurchaseableItems.Find(item => item.Id == SKU_MoonTub);
                if (moon != null && !string.IsNullOrEmpty(moon.localizedPriceString))
                {
                    this.OnOperationSucceededString(moon.localizedPriceString, state);
                }
                else
                {
                    this.OnOperationFailedString("Unable to get price.", state);
                }
            });
        }

        #endregion

        #region PURCHASE FLOWS

        public void BeginRaceTub(string sku, string appUserID, Action<string> onRaceSucceeded, Action onRaceCancelled, Action<string> onRaceFailed, BlargState state)
        {
            if (state.Tasks.BusySoTaskQueuedToRunLater(() => { this.BeginRaceTub(sku, appUserID, onRaceSucceeded, onRaceCancelled, onRaceFailed, state); }))
            {
                SafeDebug.Log("Queued BlargInternal.BeginRaceTub()");
                return;
            }
            SafeDebug.Log("Running BlargInternal.BeginRaceTub() for " + sku + ".");

            state.OnOperationSucceededString = onRaceSucceeded;
            state.OnOperationCancelled = onRaceCancelled;
            state.OnOperationFailedString = onRaceFailed;

            this.WhenBillerReady(state, () =>
            {
                this.productID = sku;
                // For app user "u1" the payload is "u1:" followed by the 32 hex digits of a new
                // GUID, so each purchase expects a payload of its own.
                this.developerPayload = appUserID + ":" + Guid.NewGuid().ToString("N");
                this.racing = true;
                state.Unibiller.InitiatePurchase(sku, this.developerPayload);
            });
        }

        private void OnPurchaseComplete(Unibill.PurchaseEvent purchaseEvent, BlargState state)
        {
            // An event that arrives with no purchase in progress is logged and dropped, and
            // state.Tasks is left as it is.
            if (!this.racing)
            {
                SafeDebug.Log("BlargInternal: a purchase completed that this game did not ask for now.");
                return;
            }
            // The flag is cleared before checking, so a second event for the same purchase is
            // dropped.
            this.racing = false;

            string json = purchaseEvent.Receipt;
            GPPurchasesItem purchase = new GPPurchasesItem();
            purchase.Init(state.Logger);
            if (purchase.Deserialize(json))
            {
                // checkOut turns false at the first mismatch and the later checks are skipped, so
                // only that mismatch is logged.
                bool checkOut = true;

                // Developer Payload MUST match.
                if (purchase.DeveloperPayload != this.developerPayload)
                {
                    checkOut = false;
                    state.Logger.LogError("Developer payload " + purchase.DeveloperPayload + " wrong in purchase data.");
                }

                if (checkOut && purchase.PackageName != PackageName)
                {
                    checkOut = false;
                    state.Logger.LogError("Package name " + purchase.PackageName + " wrong in purchase data.");
                }

                if (checkOut && purchase.ProductID != this.productID)
                {
                    checkOut = false;
                    state.Logger.LogError("Product ID " + purchase.ProductID + " wrong in purchase data.");
                }

                if (checkOut)
                {
                    // The product is added only once, so buying it again adds no duplicate to the
                    // owned list.
                    if (!state.PawnedTubs.Contains(purchase.ProductID))
                    {
                        state.PawnedTubs.Add(purchase.ProductID);
                    }
                    // The caller receives the purchase data JSON unchanged.
                    this.OnOperationSucceededString(json, state);
                }
                else
                {
                    this.OnOperationFailedString("Purchase data does not match.", state);
                }
            }
            else
            {
                this.OnOperationFailedString("Purchase data not recognised.", state);
            }
        }

        private void OnPurchaseCancelled(PurchasableItem item, BlargState state)
        {
            if (!this.racing)
            {
                return;
            }
            this.racing = false;

            this.OnOperationCancelled(state);
        }

        private void OnPurchaseFailed(Unibill.PurchaseFailedEvent failedEvent, BlargState state)
        {
            if (!this.racing)
            {
                return;
            }
            this.racing = false;

            string message = string.IsNullOrEmpty(failedEvent.Message) ? failedEvent.Reason.ToString() : failedEvent.Message;
            this.OnOperationFailedString(message, state);
        }

        #endregion

        #region THE STORE

        /// <summary>
        /// Runs the action once the store is ready (initialising it the first time), or fails the running operation.
        /// </summary>
        private void WhenBillerReady(BlargState state, Action action)
        {
            // After a successful initialisation the action runs at once, and the item list is not
            // read again.
            if (this.billerReady)
            {
                action();
                return;
            }

            // Only one waiting action is kept; a later call made before readiness replaces it.
            this.onBillerReady = action;
            if (!this.billerInitialising)
            {
                // Initialise is called once; it is not called again until OnBillerReady answers.
                this.billerInitialising = true;
                state.Unibiller.Initialise();
            }
        }

        private void OnBillerReady(UnibillState unibillState, BlargState state)
        {
            SafeDebug.Log("BlargInternal.OnBillerReady(" + unibillState + ")");
            this.billerInitialising = false;
            Action action = this.onBillerReady;
            this.onBillerReady = null;

            // After a critical error billerReady stays false, so the next operation calls
            // Initialise again. The waiting operation, if any, fails and finishes its task.
            if (unibillState == UnibillState.CRITICAL_ERROR)
            {
                this.billerReady = false;
                if (action != null)
                {
                    this.OnOperationFailedString("The store is not available.", state);
                }
                return;
            }

            this.billerReady = true;
            // The item list is refilled on each successful ready event, before the waiting action
            // reads it.
            state.PurchaseableItems.Clear();
            state.PurchaseableItems.AddRange(state.Unibiller.GetAllSubscriptions());

            if (action != null)
            {
                action();
            }
        }

        #endregion

        #region BlargState - Generic State Operations Completion Actions

        private void OnOperationSucceededString(string result, BlargState state)
        {
            // The running operation's callback is called first, then state.Tasks.Finished(). Each
            // helper pairs an answer with the end of the task, so every operation ends through
            // exactly one of them.
            state.OnOperationSucceededString(result);
            state.Tasks.Finished();
        }

        private void OnOperationSucceededListStrings(List<string> result, BlargState state)
        {
            state.OnOperationSucceededListStrings(result);
            state.Tasks.Finished();
        }

        private void OnOperationCancelled(BlargState state)
        {
            state.OnOperationCancelled();
            state.Tasks.Finished();
        }

        private void OnOperationFailedString(string errorDescription, BlargState state)
        {
            SafeDebug.Log(errorDescription);
            state.OnOperationFailedString(errorDescription);
            state.Tasks.Finished();
        }

        #endregion
    }
}
