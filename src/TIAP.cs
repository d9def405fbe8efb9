using UnityEngine;
using OnePF;

/// <summary>
/// In-app purchases through OpenIAB (Google Play). Store answers go to BillingHelper, which applies
/// them; failures are shown in the short-message window.
/// </summary>
public class TIAP : MonoBehaviour
{
	/// <summary>
	/// Set by BillingHelper once the store prices are on the pages; until then pages ask again.
	/// </summary>
	public static bool PriceUpdated;

	public string GooglePublicKey;

	// TLoader assigns GE.IAP but calls no Init, so the billing starts with the scene.
	void Start()
	{
		Init();
	}

	void Init()
	{
		GE.IAP = this;

		OpenIABEventManager.billingSupportedEvent += OnBillingSupported;
		OpenIABEventManager.billingNotSupportedEvent += OnBillingNotSupported;
		OpenIABEventManager.queryInventorySucceededEvent += BillingHelper.OnQueryInventorySucceeded;
		OpenIABEventManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
		OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceeded;
		OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailed;
		OpenIABEventManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceeded;
		OpenIABEventManager.consumePurchaseFailedEvent += OnConsumePurchaseFailed;

		BillingHelper.MapSkus();
		Options Opt = new Options();
		Opt.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE, GooglePublicKey);
		OpenIAB.init(Opt);
	}

	// The plugin's events are static: a destroyed TIAP must not answer them.
	void OnDestroy()
	{
		OpenIABEventManager.billingSupportedEvent -= OnBillingSupported;
		OpenIABEventManager.billingNotSupportedEvent -= OnBillingNotSupported;
		OpenIABEventManager.queryInventorySucceededEvent -= BillingHelper.OnQueryInventorySucceeded;
		OpenIABEventManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;
		OpenIABEventManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
		OpenIABEventManager.purchaseFailedEvent -= OnPurchaseFailed;
		OpenIABEventManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceeded;
		OpenIABEventManager.consumePurchaseFailedEvent -= OnConsumePurchaseFailed;
	}

	public void QueryInventory(string[] Skus)
	{
		OpenIAB.queryInventory(Skus);
	}

	/// <summary>
	/// Counts the attempt; the purchase is delivered by the store's answer.
	/// </summary>
	public void PurchaseProduct(string Sku)
	{
		GE.Game.PurchaseStartCount++;
		GE.Game.Save();
		OpenIAB.purchaseProduct(Sku);
	}

	public void BuyLicence1()
	{
		PurchaseProduct(BillingHelper.SKU_Licence_1);
	}

	private void OnBillingSupported()
	{
		Debug.Log("Billing is supported");
	}

	private void OnBillingNotSupported(string Error)
	{
		Debug.Log("Billing is not supported: " + Error);
	}

	private void OnQueryInventoryFailed(string Error)
	{
		Debug.Log("Query inventory failed: " + Error);
	}

	/// <summary>
	/// Counts the purchase (the Sponsor achievement reads PurchaseCount) and delivers it.
	/// </summary>
	private void OnPurchaseSucceeded(Purchase Pu)
	{
		GE.Game.PurchaseCount++;
		GE.Game.Save();
		BillingHelper.ConsumePurchase(Pu);
	}

	private void OnPurchaseFailed(int ErrorCode, string Error)
	{
		GE.GUI.WindowShortMsg.ShowMessage(EMsgType.PurchaseFailed, Error);
	}

	private void OnConsumePurchaseSucceeded(Purchase Pu)
	{
		Debug.Log("Consumed " + Pu.Sku);
	}

	private void OnConsumePurchaseFailed(string Error)
	{
		GE.GUI.WindowShortMsg.ShowMessage(EMsgType.ConsumePurchaseFailed, Error);
	}
}
