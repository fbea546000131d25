// Stand-in for the device's app store billing service (in-app purchases), not on this machine. Its catalogue is the products
// XML the game gives it (<product id="..." price="..."/>); every purchase answers unpaid, unless a test approves purchases.
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public static class Billing
{
	/// Set by tests only: purchases are then paid
	public static bool approvePurchasesForTests;

	public static event Action billingSupportedEvent;
	public static event Action<Dictionary<string, string>> productsReceivedEvent;
	public static event Action<string, string> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;

	static int _orders;

	/// Connects to the store
	public static void init()
	{
		NativeCallbacks.Post(delegate { if(billingSupportedEvent != null) billingSupportedEvent(); });
	}

	/// Answers the price of each product of the XML, by id
	public static void queryProducts(string productsXml)
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(productsXml);
		Dictionary<string, string> prices = new Dictionary<string, string>();
		foreach(XmlNode product in doc.SelectNodes("//product"))
			prices[product.Attributes["id"].Value] = product.Attributes["price"].Value;
		NativeCallbacks.Post(delegate { if(productsReceivedEvent != null) productsReceivedEvent(prices); });
	}

	public static void purchase(string productId)
	{
		bool paid = approvePurchasesForTests;
		Debug.Log("Store: purchase of " + productId + (paid ? " paid" : " unpaid"));
		NativeCallbacks.Post(delegate
		{
			if(paid && purchaseSucceededEvent != null)
				purchaseSucceededEvent(productId, "order" + ++_orders);
			else if(!paid && purchaseFailedEvent != null)
				purchaseFailedEvent(productId);
		});
	}
}
