// Stand-in for the billing plugin: products and prices come from StoreCatalog.json; every payment ends unpaid unless a test approves it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

/// <summary>
/// Prices come from StoreCatalog.json, formatted in its locale or en-US; with no file no product is
/// known, so payment requests return false, and an unapproved payment ends Failed, never Canceled
/// or Deferred.
/// </summary>
public static class StoreManager {
	public enum SKPaymentTransactionState { Purchasing, Purchased, Failed, Canceled, Deferred }

	public class Product {
		public string price;
		public long priceAmountMicros;
	}

	public static event Action<string, SKPaymentTransactionState> TransactionUpdateEvent;

	class Catalog {
		public string locale;
		public Dictionary<string, long> micros;
	}

	static Catalog catalog;
	static bool approveNext;

	/// <summary>StoreCatalog.json: the store's locale and each product's price in micros.</summary>
	static Catalog Known {
		get {
			if (catalog == null) {
				string path = Path.Combine(AppContext.BaseDirectory, "StoreCatalog.json");
				catalog = File.Exists(path) ? JsonSerializer.Deserialize<Catalog>(File.ReadAllText(path), new JsonSerializerOptions { IncludeFields = true }) : new Catalog();
				catalog.micros = catalog.micros ?? new Dictionary<string, long>();
			}
			return catalog;
		}
	}

	/// <summary>Test hook: the next payment is paid and ends Purchased.</summary>
	public static void ApproveNextPayment() {
		approveNext = true;
	}

	/// <summary>Unknown ids are absent; the callback comes on a later frame.</summary>
	public static void GetStoreProducts(string[] productIds, Action<Dictionary<string, Product>> onProducts) {
		var found = new Dictionary<string, Product>();
		foreach (string id in productIds) {
			if (id != null && Known.micros.TryGetValue(id, out long micros)) {
				CultureInfo culture = CultureInfo.GetCultureInfo(Known.locale ?? "en-US");
				// For example 4990000 micros in en-US formats as $4.99.
				found[id] = new Product { price = (micros / 1000000m).ToString("C", culture), priceAmountMicros = micros };
			}
		}
		Console.Error.WriteLine("[StoreManager] GetStoreProducts " + string.Join(",", productIds) + ": " + found.Count + " known");
		PluginLoop.Later(() => onProducts?.Invoke(found));
	}

	public static bool RequestProductPayment(string productId) {
		if (productId == null || !Known.micros.ContainsKey(productId)) {
			Console.Error.WriteLine("[StoreManager] RequestProductPayment " + productId + ": unknown product");
			return false;
		}
		bool paid = approveNext;
		approveNext = false;
		TransactionUpdateEvent?.Invoke(productId, SKPaymentTransactionState.Purchasing);
		PluginLoop.Later(() => {
			Console.Error.WriteLine("[StoreManager] RequestProductPayment " + productId + ": " + (paid ? "bought" : "failed, unpaid"));
			TransactionUpdateEvent?.Invoke(productId, paid ? SKPaymentTransactionState.Purchased : SKPaymentTransactionState.Failed);
		});
		return true;
	}

	public static bool IsTransactionDeferred(string productId) {
		return false;
	}

	public static void EnableAppReceiptRefresh() {
		Console.Error.WriteLine("[StoreManager] EnableAppReceiptRefresh");
	}
}
