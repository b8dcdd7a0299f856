/*
 * Manages the user's subscriptions over two services: the store interface blarg for prices and
 * purchases, and the mobile service table manager for the subscription rows. Refreshes run one at
 * a time through a SerialTaskQueue: a refresh asked for while another is in progress is queued and
 * replayed later, and each path that ends a read calls tasks.Finished to release the queue. A
 * purchase goes to the store first, then inserts a Tub built from the order data, then refreshes.
 * Tubs and Status change only when a read ends or Clear runs.
 */
using System;
using System.Collections.Generic;
using DraleVik;
using ZalraDor;

namespace TorvaTia
{
    /// <summary>
    /// The user's subscriptions ("tubs"): read from the service's usersubscriptions table, every row of the app user
    /// counting as an active subscription; prices from the store; a purchase made through the store (IBlarg, which
    /// checks the purchase data) and then recorded in the table.
    /// </summary>
    public class TubManager : ITubManager
    {
        /// <summary>
        /// Passed to the store and recorded in each row's source as the Google Play prefix followed
        /// by the SKU.
        /// </summary>
        private const string SKU_MoonTub = "sm001";
        private const string SKU_SunTub = "sy001";
        private const string SourceGooglePlay = "googleplay:";
        private const string StatusRefreshing = "Refreshing...";
        private const string StatusUnknown = "Unknown";

        private IBlarg blarg;
        private ILogger logger;
        private IMobileServiceTableManager tableManager;
        private string tableName;
        private DraleVik.SerialTaskQueue tasks;

        public TubManager(IAzureMobileServices azure, IBlarg blarg, ILogger logger, IMobileServiceTableManager tableManager)
        {
            this.blarg = blarg;
            this.logger = logger;
            this.tableManager = tableManager;
            // Taken from a new Tub so reads use the same table that Tub rows are inserted into.
            this.tableName = new Tub().TableName;
            this.tasks = new DraleVik.SerialTaskQueue("TubManager");

            // Empty status with no tubs: nothing has been read yet.
            this.Status = string.Empty;
            this.Tubs = new List<Tub>();
        }

        public int ActiveCount
        {
            get { return this.Tubs.Count; }
        }

        /// <summary>
        /// Empty when the count is known; otherwise what is going on ("Refreshing...") or "Unknown" after a failure.
        /// </summary>
        public string Status { get; private set; }

        public List<Tub> Tubs { get; private set; }

        public void BeginGetTubSunBryce(Action<string> onGetBryceSucceeded, Action<string> onGetBryceFailed)
        {
            this.blarg.BeginGetTubSunBryce(onGetBryceSucceeded, onGetBryceFailed);
        }

        public void BeginRaceTubSun(string appUserID, Action onRaceSucceeded, Action onRaceCancelled, Action<string> onRaceFailed)
        {
            this.BeginRaceTub(SKU_SunTub, appUserID, onRaceSucceeded, onRaceCancelled, onRaceFailed);
        }

        public void BeginGetTubMoonBryce(Action<string> onGetBryceSucceeded, Action<string> onGetBryceFailed)
        {
            this.blarg.BeginGetTubMoonBryce(onGetBryceSucceeded, onGetBryceFailed);
        }

        public void BeginRaceTubMoon(string appUserID, Action onRaceSucceeded, Action onRaceCancelled, Action<string> onRaceFailed)
        {
            this.BeginRaceTub(SKU_MoonTub, appUserID, onRaceSucceeded, onRaceCancelled, onRaceFailed);
        }

        public void BeginRefreshTubs(string appUserID, Action onRefreshSucceeded, Action<string> onRefreshFailed)
        {
            // When busy, the same call with the same arguments is queued to run after Finished,
            // and this call returns without touching Status.
            if (this.tasks.BusySoTaskQueuedToRunLater(() => { this.BeginRefreshTubs(appUserID, onRefreshSucceeded, onRefreshFailed); }))
            {
                SafeDebug.Log("TubManager.BeginRefreshTubs() queued.");
                return;
            }
            SafeDebug.Log("TubManager.BeginRefreshTubs() running.");

            this.Status = StatusRefreshing;

            // The spaces around eq are written as %20 and the id is escaped, so only the rows of
            // this app user are read.
            string query = "$filter=" + UserSubscriptionsItem.ColumnNameAppUserID + "%20eq%20'" + NetUtility.EscapeURL(appUserID) + "'";
            this.tableManager.BeginRead(this.tableName, query, new Dictionary<string, string>(),
                rows => { this.OnReadTubsSucceeded(rows, onRefreshSucceeded); },
                e => { this.OnReadTubsFailed(e, onRefreshFailed); });
        }

        public void Clear()
        {
            // A new list rather than clearing the old one, so lists already handed out keep their
            // contents.
            this.Tubs = new List<Tub>();
            this.Status = string.Empty;
        }

        private void OnReadTubsSucceeded(List<object> rows, Action onRefreshSucceeded)
        {
            var tubs = new List<Tub>();
            foreach (object row in rows)
            {
                var tub = new Tub();
                tub.Init(this.logger);
                // A row that is not a dictionary or fails to deserialize is logged and skipped, so
                // the count can be lower than the rows read; no rows gives zero.
                if (row is Dictionary<string, object> && tub.Deserialize((Dictionary<string, object>)row))
                {
                    tubs.Add(tub);
                }
                else
                {
                    this.logger.LogError("Subscription data not recognised.");
                }
            }

            SafeDebug.Log("TubManager: " + tubs.Count + " active subscriptions.");
            this.Tubs = tubs;
            this.Status = string.Empty;
            // The caller hears of the result before Finished lets a queued refresh start.
            onRefreshSucceeded();
            this.tasks.Finished();
        }

        private void OnReadTubsFailed(string errorDescription, Action<string> onRefreshFailed)
        {
            // Tubs keeps its earlier list on failure; only Status shows that the count is not
            // known.
            this.Status = StatusUnknown;
            onRefreshFailed("Failed to read the subscriptions. " + errorDescription);
            this.tasks.Finished();
        }

        private void BeginRaceTub(string sku, string appUserID, Action onRaceSucceeded, Action onRaceCancelled, Action<string> onRaceFailed)
        {
            SafeDebug.Log("TubManager.BeginRaceTub(" + sku + ")");
            // Cancellation and failure from the store go straight to the caller; only success goes
            // on to recording.
            this.blarg.BeginRaceTub(sku, appUserID,
                json => { this.OnRaceTubSucceeded(sku, appUserID, json, onRaceSucceeded, onRaceFailed); },
                onRaceCancelled,
                onRaceFailed);
        }

        /// <summary>
        /// The store took the payment and its purchase data checked out: record the subscription, then read them again.
        /// </summary>
        private void OnRaceTubSucceeded(string sku, string appUserID, string json, Action onRaceSucceeded, Action<string> onRaceFailed)
        {
            var purchase = new GPPurchasesItem();
            purchase.Init(this.logger);
            purchase.Deserialize(json);

            // The order id becomes the subscription id, marked continuous and auto-renewing.
            var tub = new Tub(appUserID, purchase.OrderID, true, true, SourceGooglePlay + sku);
            this.tableManager.BeginInsert(tub,
                row =>
                {
                    this.logger.LogPurchaseOfSubscription(sku);
                    // A failed re-read still reports success, because the row is already inserted;
                    // the refresh may also be queued behind one in progress.
                    this.BeginRefreshTubs(appUserID, onRaceSucceeded, e => { onRaceSucceeded(); });
                },
                e =>
                {
                    this.logger.LogError("Purchase of " + sku + " (order " + purchase.OrderID + ") could not be recorded. " + e);
                    // The store has already completed the purchase here, so the order id is logged
                    // to trace it.
                    onRaceFailed("The purchase could not be recorded. " + e);
                });
        }
    }
}
