/*
 * Shows the coin store. Awake builds one button per coin pack if the product list is loaded;
 * otherwise it hides the content and asks the store to reload. Awake also pauses a running game.
 * Each button starts its own purchase and calls StartTransaction to show the loading indicator.
 * StoreManager events, subscribed while the popup is enabled, then restore the view and alert the
 * player. A failed store or product list closes the popup, and OnClose runs closeCallback at most
 * once.
 */
using UnityEngine;

public class sbPopupStore : sbPopup
{
	public UICenterOnChild centerOnChild;
	public UIGrid coinPacks;
	public GameObject loading;
	public UILabel IAPWarningLabel;
	
	private string _currentName;
	private string _currentPrice;
	
	public System.Action closeCallback;
	
	protected override void Awake()
	{
		base.Awake();
		
		// Translated
		_title.text = Localization.instance.Get("menu_store");
		
		if(StoreManager.areProductsLoaded) {
			CreateCoinPacks();
		}else {
			StoreManager.ReInit();
			_content.SetActive(false);
		}
		
		// Pauses only when a HUD exists and the game is not yet paused, and then takes input focus
		// so the popup receives input.
		if(sbHUDController.Instance != null && !sbHUDController.Instance.isPaused) {
			sbHUDController.Instance.OnPauseButtonPressed();
			sbMainController.Instance.selectedObject = gameObject;
		}

		sbTracking.SendStorePopupOpenedEvent();
	}
	
	protected override void Start()
	{
		base.Start();
		
		// Translated
		IAPWarningLabel.text = Localization.instance.Get("iap_warning_store");
	}
	
	private void CreateCoinPacks()
	{
		GameObject buttonPrefab = Resources.Load<GameObject>("Popups/PopupStoreButton");
		
		// The pack count comes from sbGameData.coinPacks, and each pack is paired by position with
		// a store product.
		int count = sbGameData.coinPacks.Length;
		StoreManager.StoreProduct[] productsArray = new StoreManager.StoreProduct[count];
		int id = 0;
		for(int i = 0; i < count; i++)
		{
			// Product ids run coinPack1, coinPack2 and so on, with missing numbers skipped. With
			// coinPack1, coinPack3 and coinPack4 present and three packs, the loop picks 1, skips
			// 2 to reach 3, then takes 4. The store must hold at least as many such products as
			// there are packs.
			id++;
			while(!StoreManager.products.ContainsKey("coinPack" + id)) { id++; }

			productsArray[i] = StoreManager.products["coinPack" + id];
		}

		for(int i = 0; i < count; i++)
		{		
			GameObject newButton = NGUITools.AddChild(coinPacks.gameObject, buttonPrefab);
			sbPopupStoreButton button = newButton.GetComponent<sbPopupStoreButton>();
			
			// Set attribute data first, with recieved store data
			button.id = productsArray[i].id;
			// The coin icon sprite is named after the product id.
			button.coinIcon.spriteName = productsArray[i].id;
			button.coinIcon.MakePixelPerfect();
			
			// Translated NAME
			button.displayName = Localization.instance.Get(productsArray[i].id + "_name");
			
			// Set by hard coded data
			button.coinValue = sbGameData.coinPacks[i];
			// Translated
			button.title.text = sbGameData.coinPacks[i].ToString("N0") + "\n" + Localization.instance.Get("coins");
			
			// The button calls StartTransaction on this popup when clicked.
			button.popupStore = this;
			
			// Set price
			if(productsArray[i].price != null) {
				button.price = productsArray[i].price;
				button.priceLabel.text = productsArray[i].price;
			}else {
				button.priceLabel.gameObject.SetActive(false);
			}
		}
		
		// Grid layout and centering run after all buttons exist.
		coinPacks.Reposition();
		centerOnChild.Recenter();
		
		PlayHavenManager.Instance.ContentRequest("game_shop");
	}
	
	#region Initialization
	void OnEnable()
	{
		StoreManager.storeAvailableEvent += OnStoreAvailable;
		StoreManager.productListReceivedEvent += OnProductListReceived;
		StoreManager.productListFailedEvent += OnProductListFailed;
		StoreManager.purchaseSuccessfulEvent += OnPurchaseSuccesful;
		StoreManager.purchaseFailedEvent += OnPurchaseFailed;
	}
	
	void OnDisable()
	{
		StoreManager.storeAvailableEvent -= OnStoreAvailable;
		StoreManager.productListReceivedEvent -= OnProductListReceived;
		StoreManager.productListFailedEvent -= OnProductListFailed;
		StoreManager.purchaseSuccessfulEvent -= OnPurchaseSuccesful;
		StoreManager.purchaseFailedEvent -= OnPurchaseFailed;
	}
	#endregion
	
	#region Purchase
	public void OnPurchaseClicked()
	{
	}
	
	public void StartTransaction()
	{
		loading.SetActive(true);
		_content.SetActive(false);
		_buttons.SetActive(false);
	}
	#endregion
	
	#region Store Listeners
	private void OnStoreAvailable(bool isStoreAvailable)
	{
		if(! isStoreAvailable) {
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
			OnClose();
		}else {
			// The loading indicator stays until the product list or a failure arrives.
			loading.SetActive(true);
		}
	}
	
	private void OnProductListReceived()
	{
		loading.SetActive(false);
		_content.SetActive(true);
		// Buttons are built here when the list arrives after Awake.
		CreateCoinPacks();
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
		OnClose();
	}
	
	private void OnPurchaseSuccesful(string productId, string orderId)
	{
		// Success is not filtered by product id, so any purchase restores the view.
		_buttons.SetActive(true);
		_content.SetActive(true);
		loading.SetActive(false);
		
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
	}
	
	private void OnPurchaseFailed()
	{
		_buttons.SetActive(true);
		_content.SetActive(true);
		loading.SetActive(false);
		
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
	}
	#endregion
	
	public override void OnClose()
	{
		base.OnClose();
		
		// The callback is cleared after use, so a second close does not run it again.
		if(closeCallback != null) {
			closeCallback();
		}
		closeCallback = null;
	}
}
