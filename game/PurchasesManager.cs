/*
 * Handles coin-pack purchases through the Google Play billing plugin. Start subscribes to the
 * plugin's events, initializes it, queries the ids in products, and only then publishes the
 * instance through I. The Buy overloads start a purchase by product id, array index or item type.
 * A successful purchase is consumed at once, so the same pack can be bought again.
 */
using UnityEngine;
using System.Collections.Generic;

public class PurchasesManager : MonoBehaviour {
	public string[] products;
	private static PurchasesManager _instance = null;

	// Use this for initialization
	void Start() {
		string key = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

		GoogleIABManager.queryInventorySucceededEvent += PurchaseListRecieved;
		GoogleIABManager.purchaseSucceededEvent += GoogleIABManager_purchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += GoogleIABManager_consumePurchaseFailedEvent;
		
		GoogleIAB.init(key);

		GoogleIAB.queryInventory(products);

		_instance = this;
	}

	void PurchaseListRecieved(List<GooglePurchase> Purchases, List<GoogleSkuInfo> Details) {
		foreach(GoogleSkuInfo product in Details) {
			Debug.Log(product.title);
		}
	}

	// Listeners for GoogleIAB
	// Consume purchase after succeeding
	void GoogleIABManager_purchaseSucceededEvent(GooglePurchase obj) {
		GoogleIAB.consumeProduct(obj.productId);
	}

	void GoogleIABManager_consumePurchaseFailedEvent(string obj) {
		Debug.Log("Purchase error: "+obj);
	}

	/// <summary>
	/// Throws until Start has run, so callers cannot use it from Awake or from any code that runs
	/// before this component starts.
	/// </summary>
	public static PurchasesManager I {
		get {
			if(_instance == null) {
				throw new System.NullReferenceException("No purchases manager");
			}
			return _instance;
		}
	}

	public void Buy(string str) {
		GoogleIAB.purchaseProduct(str);
	}
	public void Buy(int i) {
		GoogleIAB.purchaseProduct(products[i]);
	}
	/// <summary>
	/// Coin packs 1 to 4 map to products[0] to products[3], so products needs at least four
	/// entries; any other item type starts no purchase.
	/// </summary>
	public void Buy(EItemType i) {
		Debug.Log("Buying3");
		switch (i){
		case EItemType.EIT_COINPACK_1: GoogleIAB.purchaseProduct(products[0]);break;
		case EItemType.EIT_COINPACK_2: GoogleIAB.purchaseProduct(products[1]);break;
		case EItemType.EIT_COINPACK_3: GoogleIAB.purchaseProduct(products[2]);break;
		case EItemType.EIT_COINPACK_4: GoogleIAB.purchaseProduct(products[3]);break;
		}
	}

	// Update is called once per frame
	void Update() {
	}
}
