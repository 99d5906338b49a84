// Stand-in for the Google Play in-app billing plug-in: the store knows no products and every purchase comes back
// unpaid.
using UnityEngine;

public class GoogleIABItem
{
	public string title;
	public string description;
	public float price;
}

public class GoogleIAB
{
	public enum PurchaseType
	{
		PURCHASE_INAPP
	}

	static GoogleIAB instance;

	public static GoogleIAB Instance()
	{
		return instance ?? (instance = new GoogleIAB());
	}

	public GoogleIABItem GetItemInfo(string ProductId)
	{
		return null;
	}

	// True when the purchase was paid.
	public bool Purchase(string ProductId, PurchaseType Type)
	{
		Debug.Log("GoogleIAB: purchase of " + ProductId + " not paid");
		return false;
	}
}
