// Stand-in for the billing plug-in: no store is reached, so it answers unpaid. GetPurchaseInfo gives
// null and Purchase completes nothing, unless a test's own call has set that product as bought.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIABPurchaseInfo
{
	/// <summary>0 is purchased.</summary>
	public int purchaseState;
}

public class GoogleIAB
{
	public enum PurchaseType { InApp, purchasetypesub }

	static GoogleIAB instance;
	readonly HashSet<string> bought = new HashSet<string>();

	/// <summary>Called with the product and the purchase's tag when a purchase completes.</summary>
	public static event Action<string, string> PurchaseCompleted;

	public static GoogleIAB Instance()
	{
		if (instance == null) instance = new GoogleIAB();
		return instance;
	}

	/// <summary>For tests only: the store will report this product as bought.</summary>
	public void SetBoughtForTest(string sku) { bought.Add(sku); }

	public GoogleIABPurchaseInfo GetPurchaseInfo(string sku)
	{
		return bought.Contains(sku) ? new GoogleIABPurchaseInfo { purchaseState = 0 } : null;
	}

	public void Purchase(string sku, PurchaseType type, string tag)
	{
		if (!bought.Contains(sku)) {
			Debug.Log("[GoogleIAB]: purchase of '" + sku + "' not completed (no store)");
			return;
		}
		Debug.Log("[GoogleIAB]: purchase of '" + sku + "' completed");
		if (PurchaseCompleted != null) PurchaseCompleted(sku, tag);
	}
}
