/*
 * Checks the receipt test that TorvaTia.Blarg applies when a subscription is bought. A store of
 * the test's own completes every purchase with a receipt that the test builds. Buy records which
 * of BeginRaceTub's three callbacks fired.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class BillingTests
{
    // A store of the test's own, whose purchase answers with the receipt the test writes.
    sealed class ReceiptStore : IUniBiller
    {
        /// <summary>
        /// Given the purchase id and the payload Blarg sent; returns the receipt text.
        /// </summary>
        public Func<string, string, string> Receipt;
        readonly PurchasableItem monthly = new PurchasableItem("sm001", PurchaseType.Subscription, "Monthly", "", 2.99m, "USD", "$2.99");
        public event Action<UnibillState> OnBillerReady;
        public event Action<PurchasableItem> OnPurchaseCancelled;
        public event Action<Unibill.PurchaseEvent> OnPurchaseCompleteEvent;
        public event Action<Unibill.PurchaseFailedEvent> OnPurchaseFailed;
        public event Action<PurchasableItem> OnPurchaseRefunded;
        public event Action<bool> OnTransactionsRestored;
        /// <summary>
        /// Raised with no null check, so Blarg must subscribe before it calls Initialise.
        /// </summary>
        public void Initialise() { OnBillerReady(UnibillState.SUCCESS); }
        public void ClearTransactions() { }
        public PurchasableItem[] GetAllSubscriptions() { return new[] { monthly }; }
        public int GetPurchaseCount(string purchasableId) { return 0; }
        public void InitiatePurchase(string purchasableId, string googlePlayPayload)
        {
            OnPurchaseCompleteEvent(new Unibill.PurchaseEvent(monthly, true, Receipt(purchasableId, googlePlayPayload), "order-1"));
        }
    }

    /// <summary>
    /// A receipt whose package, product and payload each come from the caller, so each test case
    /// can spoil just one field.
    /// </summary>
    static string Receipt(string package, string product, string payload)
    {
        return MiniJSON.Json.Serialize(new Dictionary<string, object> {
            { "orderId", "order-1" }, { "packageName", package }, { "productId", product }, { "purchaseTime", 1 },
            { "purchaseState", 0 }, { "developerPayload", payload }, { "purchaseToken", "t" } });
    }

    /// <summary>
    /// The store raises its events inside the calls, so result is read straight after BeginRaceTub;
    /// it stays null if no callback runs.
    /// </summary>
    static string Buy(Func<string, string, string> receipt)
    {
        var store = new ReceiptStore { Receipt = receipt };
        var blarg = new TorvaTia.Blarg(null, new Logger(), store);
        string result = null;
        blarg.BeginRaceTub("sm001", "user-1", json => result = "paid", () => result = "cancelled", error => result = error);
        return result;
    }

    [Fact]
    public void APurchaseCountsOnlyWithTheGamesOwnReceipt()
    {
        const string game = "com.veltanor.threedvirtualtabletop";
        // Package, product and payload all match the purchase, so it counts.
        Assert.Equal("paid", Buy((sku, payload) => Receipt(game, sku, payload)));
        Assert.Equal("Purchase data does not match.", Buy((sku, payload) => Receipt("com.other.app", sku, payload)));
        // The payload belongs to another user than "user-1", so it is refused as not matching.
        Assert.Equal("Purchase data does not match.", Buy((sku, payload) => Receipt(game, sku, "user-2:replayed")));
        Assert.Equal("Purchase data does not match.", Buy((sku, payload) => Receipt(game, "sy001", payload)));
        // Text that is not JSON gets a different message from a receipt whose fields do not match.
        Assert.Equal("Purchase data not recognised.", Buy((sku, payload) => "not json"));
    }
}
