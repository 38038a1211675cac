// Stand-in for Unibill's Unibiller (not the real library). The store answers UNPAID: every purchase ends in onPurchaseFailed,
// unless a test calls SetNextPurchaseForTest (stub-only, not part of Unibill) to make the next purchase complete with its receipt.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// A store in memory. Initialise answers at once; a purchase answers on the next frame, after
/// initiatePurchase has returned, as a store does. Completed purchases stay unverified until
/// finishTransaction.
/// </summary>
public static class Unibiller
{
	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchasableItem> onPurchaseRefunded;
	public static event Action<bool> onTransactionsRestored;
	public static event Action<PurchasableItem> onPurchaseCancelled;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<string> onListUnverifiedTransactions;

	private static PurchasableItem[] _items = new PurchasableItem[0];
	private static UnibillError[] _errors = new UnibillError[0];
	private static Dictionary<string, int> _purchaseCounts = new Dictionary<string, int>();
	private static List<PurchaseEvent> _unverified = new List<PurchaseEvent>();
	private static string _nextReceipt;
	private static int _transactionCount;
	private static Queue<Action> _replies = new Queue<Action>();
	private static UnibillerReplies _replier;

	public static UnibillError[] Errors { get { return _errors; } }

	public static PurchasableItem[] AllPurchasableItems { get { return _items; } }

	/// <summary>
	/// Every defined product is available, with the country of the device's region, priced as the store's catalogue (the
	/// resource "unibillStore": {"currency", "prices": {product id: price}}) sets it; a product it doesn't price has none.
	/// </summary>
	public static void Initialise(List<ProductDefinition> definitions)
	{
		RegionInfo region = RegionInfo.CurrentRegion;
		TextAsset file = Resources.Load("unibillStore", typeof(TextAsset)) as TextAsset;
		JObject catalogue = file != null ? JObject.Parse(file.text) : new JObject();
		string currency = (string)catalogue["currency"] ?? region.ISOCurrencySymbol;
		List<PurchasableItem> items = new List<PurchasableItem>();
		foreach (ProductDefinition definition in definitions)
		{
			decimal? price = (decimal?)catalogue["prices"]?[definition.PlatformSpecificId];
			items.Add(new PurchasableItem(definition.PlatformSpecificId, currency, region.TwoLetterISORegionName, price));
		}
		_items = items.ToArray();
		if (onBillerReady != null)
		{
			onBillerReady(UnibillState.SUCCESS);
		}
	}

	/// <summary>
	/// Stub-only: the next initiatePurchase completes with this receipt instead of failing.
	/// </summary>
	public static void SetNextPurchaseForTest(string receipt)
	{
		_nextReceipt = receipt;
	}

	public static void initiatePurchase(PurchasableItem item, string developerPayload)
	{
		string receipt = _nextReceipt;
		_nextReceipt = null;
		Later(() => {
			if (receipt == null)
			{
				if (onPurchaseFailed != null)
				{
					onPurchaseFailed(item);
				}
				return;
			}
			_transactionCount++;
			PurchaseEvent purchase = new PurchaseEvent(item, receipt, "transaction-" + _transactionCount);
			_purchaseCounts[item.Id] = GetPurchaseCount(item) + 1;
			_unverified.Add(purchase);
			if (onPurchaseCompleteEvent != null)
			{
				onPurchaseCompleteEvent(purchase);
			}
		});
	}

	public static int GetPurchaseCount(PurchasableItem item)
	{
		int count;
		_purchaseCounts.TryGetValue(item.Id, out count);
		return count;
	}

	public static void finishTransaction(string transactionIdentifier)
	{
		_unverified.RemoveAll(purchase => purchase.TransactionIdentifier == transactionIdentifier);
	}

	public static void finishAllPendingTransactions()
	{
		_unverified.Clear();
	}

	/// <summary>
	/// Reports every unverified purchase again, on the next frame.
	/// </summary>
	public static void retryUnverifiedTransactions()
	{
		foreach (PurchaseEvent purchase in _unverified.ToArray())
		{
			Later(() => {
				if (onPurchaseCompleteEvent != null)
				{
					onPurchaseCompleteEvent(purchase);
				}
			});
		}
	}

	/// <summary>
	/// Reports the unverified purchases as a JSON array of {transactionIdentifier, productId}.
	/// </summary>
	public static void listUnverifiedTransactions()
	{
		JSONArray list = new JSONArray();
		foreach (PurchaseEvent purchase in _unverified)
		{
			JSONClass entry = new JSONClass();
			entry.Add("transactionIdentifier", new JSONData(purchase.TransactionIdentifier));
			entry.Add("productId", new JSONData(purchase.PurchasedItem.Id));
			list.Add(null, entry);
		}
		if (onListUnverifiedTransactions != null)
		{
			onListUnverifiedTransactions(list.Count == 0 ? string.Empty : list.ToString());
		}
	}

	private static void Later(Action reply)
	{
		if (_replier == null)
		{
			GameObject go = new GameObject("Unibiller");
			UnityEngine.Object.DontDestroyOnLoad(go);
			_replier = go.AddComponent<UnibillerReplies>();
		}
		_replies.Enqueue(reply);
	}

	internal static void DeliverReplies()
	{
		while (_replies.Count > 0)
		{
			_replies.Dequeue()();
		}
	}
}

/// <summary>
/// Delivers Unibiller's queued answers each frame.
/// </summary>
public class UnibillerReplies : MonoBehaviour
{
	void Update()
	{
		Unibiller.DeliverReplies();
	}
}
