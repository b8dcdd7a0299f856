// Stand-in for the Unibill billing plug-in (Unibiller, UnibillState, PurchasableItem, PurchaseType,
// Unibill.PurchaseEvent, Unibill.PurchaseFailedEvent): a store that takes no payment. Initialise reports ready with
// the game's two subscriptions sm001 (monthly) and sy001 (annual) and their localized prices; nothing is owned; a
// purchase answers unpaid (onPurchaseFailed). Like a real store, every answer comes in a later frame: a queue drained
// by the Update of a hidden GameObject. Only a test's own call (StandInApproveNextPurchase) makes a purchase succeed.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public enum UnibillState
{
	SUCCESS,
	SUCCESS_WITH_ERRORS,
	CRITICAL_ERROR
}

public enum PurchaseType
{
	Consumable,
	NonConsumable,
	Subscription
}

public class PurchasableItem
{
	public PurchasableItem(string id, PurchaseType purchaseType, string name, string description, decimal price, string isoCurrencySymbol, string priceString)
	{
		Id = id;
		LocalId = id;
		PurchaseType = purchaseType;
		this.name = name;
		this.description = description;
		priceInLocalCurrency = price;
		this.isoCurrencySymbol = isoCurrencySymbol;
		localizedPriceString = priceString;
	}

	public string Id { get; private set; }
	public string LocalId { get; private set; }
	public PurchaseType PurchaseType { get; private set; }
	public string name { get; private set; }
	public string description { get; private set; }
	public string localizedPriceString { get; private set; }
	public decimal priceInLocalCurrency { get; private set; }
	public string isoCurrencySymbol { get; private set; }

	public override string ToString()
	{
		return Id;
	}
}

namespace Unibill
{
	public class PurchaseEvent
	{
		public PurchaseEvent(PurchasableItem purchasedItem, bool isNewPurchase, string receipt, string transactionId)
		{
			PurchasedItem = purchasedItem;
			IsNewPurchase = isNewPurchase;
			Receipt = receipt;
			TransactionId = transactionId;
		}

		public PurchasableItem PurchasedItem { get; private set; }
		public bool IsNewPurchase { get; private set; }
		// The store's purchase data: Google Play's INAPP_PURCHASE_DATA JSON (orderId, packageName, productId,
		// purchaseTime, purchaseState, developerPayload, purchaseToken).
		public string Receipt { get; private set; }
		public string TransactionId { get; private set; }
	}

	public enum PurchaseFailureReason
	{
		BILLING_UNAVAILABLE,
		ITEM_UNAVAILABLE,
		PAYMENT_DECLINED,
		UNKNOWN
	}

	public class PurchaseFailedEvent
	{
		public PurchaseFailedEvent(PurchasableItem purchasedItem, PurchaseFailureReason reason, string message)
		{
			PurchasedItem = purchasedItem;
			Reason = reason;
			Message = message;
		}

		public PurchasableItem PurchasedItem { get; private set; }
		public PurchaseFailureReason Reason { get; private set; }
		public string Message { get; private set; }
	}
}

public static class Unibiller
{
	// The game's package on Google Play, as the store puts it in its purchase data.
	private const string PackageName = "com.veltanor.threedvirtualtabletop";

	private static readonly PurchasableItem[] subscriptions = new PurchasableItem[]
	{
		new PurchasableItem("sm001", PurchaseType.Subscription, "Monthly subscription", "One month of 3D Virtual Tabletop subscription.", 2.99m, "USD", "$2.99"),
		new PurchasableItem("sy001", PurchaseType.Subscription, "Annual subscription", "One year of 3D Virtual Tabletop subscription.", 24.99m, "USD", "$24.99"),
	};

	private static readonly object sync = new object();
	private static readonly Queue<KeyValuePair<long, Action>> answers = new Queue<KeyValuePair<long, Action>>();
	private static long runnerFrames;
	private static readonly Dictionary<string, int> purchaseCounts = new Dictionary<string, int>();
	private static readonly HashSet<string> approvedPurchases = new HashSet<string>();
	private static UnibillStandInRunner runner;

	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchasableItem> onPurchaseCancelled;
	public static event Action<Unibill.PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<Unibill.PurchaseFailedEvent> onPurchaseFailed;
	public static event Action<PurchasableItem> onPurchaseRefunded;
	public static event Action<bool> onTransactionsRestored;

	public static PurchasableItem[] AllSubscriptions
	{
		get { return (PurchasableItem[])subscriptions.Clone(); }
	}

	public static void Initialise()
	{
		Debug.Log("Unibill stand-in: initialising the store.");
		Answer(() =>
		{
			if (onBillerReady != null)
			{
				onBillerReady(UnibillState.SUCCESS);
			}
		});
	}

	public static PurchasableItem GetPurchasableItemById(string purchasableId)
	{
		return Array.Find(subscriptions, item => item.Id == purchasableId);
	}

	public static int GetPurchaseCount(string purchasableId)
	{
		lock (sync)
		{
			int count;
			return purchaseCounts.TryGetValue(purchasableId ?? string.Empty, out count) ? count : 0;
		}
	}

	public static void initiatePurchase(string purchasableId, string developerPayload = "")
	{
		PurchasableItem item = GetPurchasableItemById(purchasableId);
		bool approved;
		lock (sync)
		{
			approved = item != null && approvedPurchases.Remove(purchasableId);
		}
		Debug.Log("Unibill stand-in: purchase of " + purchasableId + " asked.");
		if (item == null)
		{
			Answer(() =>
			{
				if (onPurchaseFailed != null)
				{
					onPurchaseFailed(new Unibill.PurchaseFailedEvent(null, Unibill.PurchaseFailureReason.ITEM_UNAVAILABLE, "Unknown product " + purchasableId + "."));
				}
			});
		}
		else if (!approved)
		{
			Answer(() =>
			{
				if (onPurchaseFailed != null)
				{
					onPurchaseFailed(new Unibill.PurchaseFailedEvent(item, Unibill.PurchaseFailureReason.BILLING_UNAVAILABLE, "The stand-in store takes no payment."));
				}
			});
		}
		else
		{
			Answer(() =>
			{
				lock (sync)
				{
					int count;
					purchaseCounts.TryGetValue(item.Id, out count);
					purchaseCounts[item.Id] = count + 1;
				}
				if (onPurchaseCompleteEvent != null)
				{
					onPurchaseCompleteEvent(new Unibill.PurchaseEvent(item, true, Receipt(item, developerPayload), Guid.NewGuid().ToString()));
				}
			});
		}
	}

	public static void clearTransactions()
	{
		lock (sync)
		{
			purchaseCounts.Clear();
		}
	}

	// FOR TESTS ONLY: the next purchase of this product is paid. No setting can do this; only a test's own call.
	public static void StandInApproveNextPurchase(string purchasableId)
	{
		lock (sync)
		{
			approvedPurchases.Add(purchasableId);
		}
	}

	// FOR TESTS ONLY: forget purchases, approvals, pending answers and event subscribers (the events are static).
	public static void StandInReset()
	{
		lock (sync)
		{
			purchaseCounts.Clear();
			approvedPurchases.Clear();
			answers.Clear();
		}
		onBillerReady = null;
		onPurchaseCancelled = null;
		onPurchaseCompleteEvent = null;
		onPurchaseFailed = null;
		onPurchaseRefunded = null;
		onTransactionsRestored = null;
	}

	private static string Receipt(PurchasableItem item, string developerPayload)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["orderId"] = "GPA.STANDIN-" + Guid.NewGuid().ToString("N").Substring(0, 16);
		data["packageName"] = PackageName;
		data["productId"] = item.Id;
		data["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		data["purchaseState"] = 0;
		data["developerPayload"] = developerPayload ?? string.Empty;
		data["purchaseToken"] = Guid.NewGuid().ToString("N");
		data["autoRenewing"] = true;
		return MiniJSON.Json.Serialize(data);
	}

	private static void Answer(Action answer)
	{
		lock (sync)
		{
			answers.Enqueue(new KeyValuePair<long, Action>(runnerFrames, answer));
		}
		if (runner == null)
		{
			GameObject go = new GameObject("UnibillStandIn");
			runner = go.AddComponent<UnibillStandInRunner>();
		}
	}

	internal static void RunAnswers(UnibillStandInRunner from)
	{
		List<Action> due = new List<Action>();
		lock (sync)
		{
			runnerFrames++;
			// Only answers asked before the previous frame's run, so none is answered in the frame that asked.
			while (answers.Count > 0 && answers.Peek().Key <= runnerFrames - 2)
			{
				due.Add(answers.Dequeue().Value);
			}
		}
		foreach (Action answer in due)
		{
			answer();
		}
	}

	internal static void RunnerDestroyed(UnibillStandInRunner from)
	{
		if (runner == from)
		{
			runner = null;
		}
	}
}

// The hidden GameObject's behaviour that hands the store's answers to the game, one frame after the request.
internal class UnibillStandInRunner : MonoBehaviour
{
	private void Update()
	{
		Unibiller.RunAnswers(this);
	}

	private void OnDestroy()
	{
		Unibiller.RunnerDestroyed(this);
	}
}
