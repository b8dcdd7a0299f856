/*
 * Exposes billing operations (an owned-item list, two item prices and a purchase) that run one at
 * a time through a serial task queue named "Blarg". The constructor builds that queue and passes
 * it, with the behaviour, logger and biller, to a BlargState. It then builds a BlargInternal over
 * that state. The owned-item, moon-price and purchase requests go to BlargInternal together with
 * the state, while the sun price is answered here directly. The private On* handlers pass a result
 * or error to the caller callbacks held in fields, then call tasks.Finished() to release the
 * queue; every path through them calls it exactly once.
 */
using System.Collections.Generic;
using DraleVik;
using ZalraDor;
using SerialTaskQueue = DraleVik.SerialTaskQueue;

namespace TorvaTia
{
    public class Blarg : IBlarg
    {
        private IBlargBehaviour blargBehaviour;
        private BlargInternal blargInt;
        private ILogger logger;
        private BlargState state;
        private SerialTaskQueue tasks;
        private bool billerSuccessfullyInitialised;
        private const string SKU_MoonTub = "sm001";
        private const string SKU_SunTub = "sy001";
        private System.Action<string> onGetBryceSucceeded;
        private System.Action<string> onGetBryceFailed;
        private System.Action<List<string>> onGetPawnedTubsSucceeded;
        private System.Action<string> onGetPawnedTubsFailed;
        private System.Action<string> onRaceSucceeded;
        private System.Action onRaceCancelled;
        private System.Action<string> onRaceFailed;

        private string developerPayload = string.Empty;

        private string productID = string.Empty;

        public Blarg(IBlargBehaviour blargBehaviour, ILogger logger, IUniBiller unibiller)
        {
            this.blargBehaviour = blargBehaviour;
            this.logger = logger;

            // The same queue object is handed to BlargState, so work started through the state and
            // through this class's own fields waits on one queue.
            tasks = new SerialTaskQueue("Blarg");

            state = new BlargState(blargBehaviour, logger, tasks, unibiller);
            blargInt = new BlargInternal(state);
        }

        #region PAWNED TUBS

        public void BeginGetPawnedTubs(System.Action<List<string>> onGetPawnedTubsSucceeded, System.Action<string> onGetPawnedTubsFailed)
        {
            blargInt.BeginGetPawnedTubs(onGetPawnedTubsSucceeded, onGetPawnedTubsFailed, state);
        }
        
        /// <summary>
        /// Reduces the purchasable items to their LocalId strings in list order; an empty input
        /// list gives an empty SKU list, which is still reported as success.
        /// </summary>
        private void OnGetPawnedTubsListSucceeded(List<PurchasableItem> subs)
        {
            List<string> SKUs = new List<string>();

            foreach (PurchasableItem item in subs)
            {
                SKUs.Add(item.LocalId);
            }

            onGetPawnedTubsSucceeded(SKUs);
            tasks.Finished();
        }

        /// <summary>
        /// Parses a JSON array of strings. Null input fails with "No data returned.", and
        /// unparseable text or non-array JSON also fails. Inside an array, non-string entries are
        /// logged and dropped, so ["a", 5, "b"] succeeds with ["a", "b"] and one error logged.
        /// </summary>
        private void OnGetPawnedTubsSucceeded(string json)
        {
            if (json == null)
            {
                logger.LogError("Null data when retrieving items purchased on Google Play.");
                onGetPawnedTubsFailed("No data returned.");
                tasks.Finished();
                return;
            }

            JSONHelper _json = new JSONHelper(logger);
            object jsonData;

            if (_json.Deserialize(json, out jsonData))
            {
                if (jsonData is List<object>)
                {
                    List<string> subs = new List<string>();
                    List<object> items = (List<object>)jsonData;
                    
                    foreach (object item in items)
                    {
                        if (item is string)
                        {
                            subs.Add((string)item);
                        }
                        else {
                            logger.LogError("Unexpected data in list items purchased on Google Play.");
                        }
                    }

                    onGetPawnedTubsSucceeded(subs);
                }
                else
                {
                    logger.LogError("Malformed data when retrieving items purchased on Google Play.");
                    onGetPawnedTubsFailed("Data not recognized.");
                }
            } else
            {
                logger.LogError("Malformed data format when retrieving items purchased on Google Play.");
                onGetPawnedTubsFailed("Data format not recognized.");
            }

            tasks.Finished();
        }

        private void OnGetPawnedTubsFailed(string errorDescription)
        {
            onGetPawnedTubsFailed(errorDescription);
            tasks.Finished();
        }
        
        #endregion

        #region TUB COSTS

        public void BeginGetTubSunBryce(System.Action<string> onGetBryceSucceeded, System.Action<string> onGetBryceFailed)
        {
            // When the queue reports busy, this same call with the same callbacks is queued to run
            // later and re-enters this method then; otherwise it runs now.
            if (tasks.BusySoTaskQueuedToRunLater(() => BeginGetTubSunBryce(onGetBryceSucceeded, onGetBryceFailed)))
            {
                SafeDebug.Log("Queued Blarg.BeginGetTubSunBryce()");
            }
            else
            {
                SafeDebug.Log("Running Blarg.BeginGetTubSunBryce()");

                // Stores the callbacks for the OnGetBryce handlers, then at once reports failure
                // and releases the queue, so this path never returns a price.
                this.onGetBryceSucceeded = onGetBryceSucceeded;
                this.onGetBryceFailed = onGetBryceFailed;

                onGetBryceFailed("Unable to get price, not implemented.");
                tasks.Finished();
            }
        }

        public void BeginGetTubMoonBryce(System.Action<string> onGetBryceSucceeded, System.Action<string> onGetBryceFailed)
        {
            blargInt.BeginGetTubMoonBryce(onGetBryceSucceeded, onGetBryceFailed, state);
        }

        private void OnGetBryceSucceeded(string price)
        {
            SafeDebug.Log("Blarg.OnGetBryceSucceeded()");

            onGetBryceSucceeded(price);
            tasks.Finished();
        }

        private void OnGetBryceFailed(string errorDescription)
        {
            onGetBryceFailed(errorDescription);
            tasks.Finished();
        }

        #endregion

        #region PURCHASE FLOWS

        public void BeginRaceTub(string sku, string appUserID, System.Action<string> onRaceSucceeded, System.Action onRaceCancelled, System.Action<string> onRaceFailed)
        {
            blargInt.BeginRaceTub(sku, appUserID, onRaceSucceeded, onRaceCancelled, onRaceFailed, state);
        }

        /// <summary>
        /// Accepts a purchase only if parsing succeeds and the developer payload, package name and
        /// product ID all match, checked in that order. Once one check fails the later ones are
        /// skipped, so only the first mismatch is logged. Both compared fields start as empty
        /// strings.
        /// </summary>
        private void OnRaceSucceeded(string json)
        {
            GPPurchasesItem purchase = new GPPurchasesItem();
            purchase.Init(logger);
            if (purchase.Deserialize(json))
            {
                bool checkOut = true;

                // Developer Payload MUST match.
                if (purchase.DeveloperPayload != developerPayload)
                {
                    checkOut = false;
                    logger.LogError("Developer payload " + purchase.DeveloperPayload + " wrong in purchase data.");
                }

                if (checkOut && purchase.PackageName != "com.veltanor.threedvirtualtabletop")
                {
                    checkOut = false;
                    logger.LogError("Package name " + purchase.PackageName + " wrong in purchase data.");
                }

                if (checkOut && purchase.ProductID != this.productID)
                {
                    checkOut = false;
                    logger.LogError("Product ID " + purchase.ProductID + " wrong in purchase data.");
                }

                if (checkOut)
                {
                    onRaceSucceeded(json);
                } else
                {
                    onRaceFailed("Purchase data does not match.");
                }
                
                tasks.Finished();
            } else
            {
                onRaceFailed("Purchase data not recognised.");
                tasks.Finished();
            }
        }

        private void OnRaceCancelled()
        {
            onRaceCancelled();
            tasks.Finished();
        }

        private void OnRaceFailed(string errorDescription)
        {
            onRaceFailed(errorDescription);
            tasks.Finished();
        }

        /// <summary>
        /// The body is empty: calling it invokes neither callback and touches no state.
        /// </summary>
        private void BeginPreverify(string sku, string appUserID, System.Action onPreverifySucceeded, System.Action<string> onPreverifyFailed)
        {
        }

        #endregion
    }
}
