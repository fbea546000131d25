/*
 * Turns the Billing service's callbacks into the game's own static events and keeps the prices it
 * reports. RegisterToEvents hooks the handlers. Init stores the products request and calls
 * Billing.init. OnBillingSupported then marks the store available and queries the products.
 * OnProductsReceived fills products and raises productListReceivedEvent. ReInit repeats whichever
 * of these steps has not yet succeeded.
 */
using System;
using System.Collections.Generic;

/// The in-app purchases (coin packs, drop bank refill, continues), over the store's billing service
public static class StoreManager
{
	public class StoreProduct
	{
		public string id;
		public string price;
	}
	
	#region Events
	public static event Action<bool> storeAvailableEvent;
	public static event Action productListReceivedEvent;
	public static event Action productListFailedEvent;
	public static event Action<string, string> purchaseSuccessfulEvent;	/// productId, orderId
	public static event Action purchaseFailedEvent;
	#endregion
	
	#region Variables
	/// The products of the store, by id
	public static Dictionary<string, StoreProduct> products = new Dictionary<string, StoreProduct>();
	public static bool areProductsLoaded { get; private set; }
	
	static string _productsXml;		/// The products to ask the store for
	static bool _isStoreAvailable;
	#endregion
	
	#region Methods
	/// Connects to the store, then loads the products
	public static void Init(string productsXml)
	{
		_productsXml = productsXml;
		Billing.init();
	}
	
	/// Tries loading the products again
	public static void ReInit()
	{
		// There is nothing to retry before Init has stored the products request.
		if(_productsXml == null)
			return;
		// Once billing has been reported as supported, only the product query is repeated;
		// otherwise the connection is started again.
		if(_isStoreAvailable)
			Billing.queryProducts(_productsXml);
		else
			Billing.init();
	}
	
	public static void MakePurchase(string productId)
	{
		Billing.purchase(productId);
	}
	
	public static void RegisterToEvents()
	{
		// Unsubscribing first keeps repeated calls from adding each handler twice, so each Billing
		// event runs its handler once.
		UnregisterFromEvents();
		Billing.billingSupportedEvent += OnBillingSupported;
		Billing.productsReceivedEvent += OnProductsReceived;
		Billing.purchaseSucceededEvent += OnPurchaseSucceeded;
		Billing.purchaseFailedEvent += OnPurchaseFailed;
	}
	
	public static void UnregisterFromEvents()
	{
		Billing.billingSupportedEvent -= OnBillingSupported;
		Billing.productsReceivedEvent -= OnProductsReceived;
		Billing.purchaseSucceededEvent -= OnPurchaseSucceeded;
		Billing.purchaseFailedEvent -= OnPurchaseFailed;
	}
	#endregion
	
	#region Billing Listeners
	static void OnBillingSupported()
	{
		_isStoreAvailable = true;
		if(storeAvailableEvent != null)
			storeAvailableEvent(true);
		Billing.queryProducts(_productsXml);
	}
	
	static void OnProductsReceived(Dictionary<string, string> prices)
	{
		// The received list replaces the previous one, so products missing from it are dropped.
		products.Clear();
		foreach(KeyValuePair<string, string> price in prices)
			products[price.Key] = new StoreProduct { id = price.Key, price = price.Value };
		areProductsLoaded = true;
		
		if(productListReceivedEvent != null)
			productListReceivedEvent();
	}
	
	static void OnPurchaseSucceeded(string productId, string orderId)
	{
		if(purchaseSuccessfulEvent != null)
			purchaseSuccessfulEvent(productId, orderId);
	}
	
	/// <summary>
	/// The failed product id is not passed on; listeners only learn that a purchase failed.
	/// </summary>
	static void OnPurchaseFailed(string productId)
	{
		if(purchaseFailedEvent != null)
			purchaseFailedEvent();
	}
	#endregion
}
