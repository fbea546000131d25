/*
 * Offers the single refillBank product from a popup. Start shows the refill button only once the
 * product list is loaded; otherwise it asks the store to reload and waits for
 * OnProductListReceived. OnRefill starts the purchase and swaps the popup for a loading indicator.
 * The store events are subscribed only while the popup is enabled, and they either destroy the
 * popup on success or restore it on failure. Success, failure and close each reactivate a sibling
 * game intro popup if one exists.
 */
using UnityEngine;

public class sbPopupRefillDropBank : sbPopup
{
	public UILabel refillBankPrice;
	public UILabel IAPWarningLabel;
	public GameObject buttonRefill;
	public GameObject buttonHome;
	public GameObject loading;
	
	/// <summary>
	/// True from OnRefill until a failure. OnPurchaseFailed ignores failures while it is false.
	/// </summary>
	private bool _makingPurchase = false;
	
	protected override void Start ()
	{
		base.Start();
		
		// Translated
		IAPWarningLabel.text = Localization.instance.Get("iap_warning_refill");
		
		buttonRefill.SetActive(StoreManager.areProductsLoaded);
		
		// When products are missing here, OnProductListReceived shows the button and price once
		// the reload succeeds.
		if(StoreManager.areProductsLoaded) {
			refillBankPrice.text = StoreManager.products["refillBank"].price;
		}else {
			StoreManager.ReInit();
		}
	}
	
	private void OnRefill()
	{
		_buttons.SetActive(false);
		_content.SetActive(false);
		loading.SetActive(true);
		
		_makingPurchase = true;
		
		StoreManager.MakePurchase("refillBank");
		
		sbTracking.SendStorePackClickedEvent("refillBank", "1");
	}
	
	private void OnPurchaseSuccesful(string productId, string orderId)
	{
		// Success events for other products are ignored, and this handler does not check
		// _makingPurchase.
		if(productId == "refillBank") {
			sbTracking.SendStorePackBuyEvent("refillBank", "1");
			
			// Translated
			NativeBridge.ShowAlert(
				Localization.instance.Get("menu_storeTitle"), 
				Localization.instance.Get("menu_storeSuccess"),
				Localization.instance.Get("menu_ok"),
				string.Empty, 
				string.Empty,
				"Camera", 
				"PopupCallback", 
				true,
				0,
				0
			);
			
			NGUITools.PlaySound(sbSoundManager.Instance.GetAudioClip("Select_Positive_voice"));
			
			// The intro popup is found by its clone name under this popup's parent and is
			// reactivated if present.
			Transform popupLevelStart = gameObject.transform.parent.Find("PopupGameIntro(Clone)");
			if(popupLevelStart != null) {
				popupLevelStart.gameObject.SetActive(true);
			}
			
			sbMainController.Instance.selectedObject = _prevReceiver;
			// Input focus goes back to the previous receiver before the popup is destroyed.
			Destroy(this.gameObject);
		}
	}
	
	private void OnPurchaseFailed()
	{
		if(_makingPurchase) {
			// Translated
			NativeBridge.ShowAlert(
				Localization.instance.Get("menu_storeTitle"), 
				Localization.instance.Get("menu_storeFailed"),
				Localization.instance.Get("menu_ok"),
				string.Empty, 
				string.Empty,
				"Camera", 
				"PopupCallback", 
				true,
				0,
				0
			);
			
			NGUITools.PlaySound(sbSoundManager.Instance.GetAudioClip("Wrong_2"));
			
			_buttons.SetActive(true);
			_content.SetActive(true);
			loading.SetActive(false);
			// Buttons and content return and the flag clears, so the player can retry.
			_makingPurchase = false;
			
			Transform popupLevelStart = gameObject.transform.parent.Find("PopupGameIntro(Clone)");
			if(popupLevelStart != null) {
				popupLevelStart.gameObject.SetActive(true);
			}
		}
	}

	public override void OnClose ()
	{
		base.OnClose ();
		
		Transform popupLevelStart = gameObject.transform.parent.Find("PopupGameIntro(Clone)");
		if(popupLevelStart != null) {
			popupLevelStart.gameObject.SetActive(true);
		}
	}
	
	#region Store Listeners
	private void OnProductListReceived()
	{
		buttonRefill.SetActive(true);
		refillBankPrice.text = StoreManager.products["refillBank"].price;
	}
	
	private void OnProductListFailed()
	{
		// Translated
		NativeBridge.ShowAlert(
			Localization.instance.Get("menu_storeTitle"), 
			Localization.instance.Get("menu_storeError"),
			Localization.instance.Get("menu_ok"),
			string.Empty, 
			string.Empty,
			"Camera", 
			"PopupCallback", 
			true,
			0,
			0
		);
	}
	#endregion
	
	#region Initialization
	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable means store callbacks arrive only while the
	/// popup is active.
	/// </summary>
	void OnEnable()
	{
		StoreManager.productListReceivedEvent += OnProductListReceived;
		StoreManager.productListFailedEvent += OnProductListFailed;
		StoreManager.purchaseSuccessfulEvent += OnPurchaseSuccesful;
		StoreManager.purchaseFailedEvent += OnPurchaseFailed;
	}
	
	void OnDisable()
	{
		StoreManager.productListReceivedEvent -= OnProductListReceived;
		StoreManager.productListFailedEvent -= OnProductListFailed;
		StoreManager.purchaseSuccessfulEvent -= OnPurchaseSuccesful;
		StoreManager.purchaseFailedEvent -= OnPurchaseFailed;
	}
	#endregion
}
