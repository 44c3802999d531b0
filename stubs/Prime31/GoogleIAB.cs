// Stand-in for the Prime31 Google billing plugin (Android): billing is supported, the inventory has a price per product and
// no purchases, and every purchase fails as unpaid unless a test has called GoogleIAB.testApprovePurchases(true).
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase
{
	public string packageName;
	public string orderId;
	public string productId;
	public string developerPayload;
	public string type = "inapp";
	public int purchaseState;
	public string purchaseToken;
	public string signature;
	public string originalJson;
}

public class GoogleSkuInfo
{
	public string title;
	public string price;
	public string type = "inapp";
	public string description;
	public string productId;
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;

	internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
	internal static void InventoryQueried(List<GooglePurchase> p, List<GoogleSkuInfo> s) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(p, s); }
	internal static void Purchased(GooglePurchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
	internal static void PurchaseFailed(string error, int response) { if (purchaseFailedEvent != null) purchaseFailedEvent(error, response); }
	internal static void Consumed(GooglePurchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
}

public static class GoogleIAB
{
	// Products 1-5 coins and 6-10 cash (100 to 4000), 11-14 lives: a week, a day, an extra slot, a refill.
	private static readonly string[] Prices = { "$0.99", "$1.99", "$4.99", "$9.99", "$19.99", "$0.99", "$1.99", "$4.99", "$9.99", "$19.99", "$9.99", "$2.99", "$1.99", "$0.99" };
	private static bool _approve;
	private static int _orders;

	// Test only: makes the following purchases succeed (true) or fail as unpaid again (false).
	public static void testApprovePurchases(bool approve)
	{
		_approve = approve;
	}

	// The price of a product, derived from the number after the last '.' of its id.
	public static string PriceOf(string sku)
	{
		int n;
		string tail = (sku ?? string.Empty).Substring((sku ?? string.Empty).LastIndexOf('.') + 1);
		if (!int.TryParse(tail, out n) || n < 1) n = 1;
		return Prices[(n - 1) % Prices.Length];
	}

	public static void init(string publicKey)
	{
		// Billing support is reported at once, inside this call and whatever the key. The Prime31
		// plugin reports it later, from the device's billing service, and can report that billing
		// is not supported.
		GoogleIABManager.BillingSupported();
	}

	public static void queryInventory(string[] skus)
	{
		var infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus ?? new string[0]) {
			GoogleSkuInfo info = new GoogleSkuInfo();
			info.productId = sku;
			info.price = PriceOf(sku);
			info.title = sku;
			info.description = sku;
			infos.Add(info);
		}
		GoogleIABManager.InventoryQueried(new List<GooglePurchase>(), infos);
	}

	public static void purchaseProduct(string sku)
	{
		purchaseProduct(sku, string.Empty);
	}

	public static void purchaseProduct(string sku, string developerPayload)
	{
		Debug.Log("[GoogleIAB] purchase " + sku + (_approve ? " approved (test)" : " failed: unpaid"));
		if (!_approve) {
			GoogleIABManager.PurchaseFailed("unpaid", 6);
			return;
		}
		GoogleIABManager.Purchased(Purchase(sku, developerPayload));
	}

	private static GooglePurchase Purchase(string sku, string payload)
	{
		GooglePurchase p = new GooglePurchase();
		p.productId = sku;
		p.orderId = "GPA.0000-0000-0000-" + (++_orders).ToString("00000");
		p.packageName = sku.Contains(".") ? sku.Substring(0, sku.LastIndexOf('.')) : sku;
		p.developerPayload = payload;
		p.purchaseToken = "token-" + p.orderId;
		p.originalJson = "{\"orderId\":\"" + p.orderId + "\",\"packageName\":\"" + p.packageName + "\",\"productId\":\"" + sku + "\",\"purchaseState\":0,\"purchaseToken\":\"" + p.purchaseToken + "\"}";
		p.signature = "test-signature";
		return p;
	}

	public static void consumeProduct(string sku)
	{
		// Consuming always succeeds in this stub, with a newly made purchase, even for a product
		// that was never bought. The Prime31 plugin reports a failure when the user does not own
		// the product.
		GoogleIABManager.Consumed(Purchase(sku, string.Empty));
	}

	public static void consumeProducts(string[] skus)
	{
		foreach (string sku in skus ?? new string[0]) consumeProduct(sku);
	}
}
