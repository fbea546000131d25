/*
 * Shows one power-up button: its frame, icon and price label are found under the given Transform,
 * and buying it takes coins and sends a tracking event. Three static instances (undo, transmute,
 * extraDrop) give other code direct access to each button. A caller should check CanBuy before
 * Buy, because Buy itself takes the coins without checking the balance.
 */
using UnityEngine;

public class sbPowerUp {

	public static sbPowerUp undo;
	public static sbPowerUp transmute;
	public static sbPowerUpSocial extraDrop;

	public enum Type {
		undo = 0,
		transmute,
		extraDrop,
	}
	
	public Type type { get; private set; }
	public GameObject obj { get; private set; }
	public UI2DSprite frame { get; private set; }
	public UI2DSprite icon { get; private set; }
	public UILabel priceLabel { get; private set; }
	public UISprite coinIcon { get; private set; }
	public ImageButton imageButton { get; private set; }

	public bool isEnabled { get; private set; }
	public bool isSelected { get; private set; } 	
	public bool isFree { get; private set; }

	/// <summary>
	/// The price comes from a per-world table for undo and transmute, and any other type costs 0;
	/// an enabled sale gadget multiplies it by its effectValue, so a price of 100 with effectValue
	/// 0.75 costs 75.
	/// </summary>
	public int cost {
		get {
			float discount = 1;
			if (sbGadget.gadgets[sbGadget.Type.sale].isEnabled) discount = sbGadget.gadgets[sbGadget.Type.sale].effectValue;

			int price = 0;
			if (type == Type.undo)
				price = sbGameData.powerUpUndoPrices[sbGameData.Instance.currentWorldId];
			else if (type == Type.transmute)
				price = sbGameData.powerUpTransmutePrices[sbGameData.Instance.currentWorldId];
			return Mathf.RoundToInt( discount * price );
		}
	}

	public sbPowerUp(Type type, Transform t){
		this.type = type;
		obj = t.gameObject;
		GetReferences(t);
		
		SetEnabled(true);
		SetSelected(false);
		isFree = false;
	}
	
	protected virtual void GetReferences(Transform t) {
		frame = t.FindChild("Frame").GetComponent<UI2DSprite>();		
		icon = t.FindChild("Icon").GetComponent<UI2DSprite>();		
		priceLabel = t.FindChild("Price").GetComponent<UILabel>();
		// The label gets the cost only here, when the button is built, using the world selected at
		// that moment.
		priceLabel.text = cost.ToString("N0");
		coinIcon = sbTools.AddCoinsIcon(priceLabel, UIWidget.Pivot.Center);
		imageButton = obj.GetComponent<ImageButton>();
	}
	
	public virtual void SetEnabled(bool isEnabled) {
		this.isEnabled = isEnabled;
		imageButton.isDisabled = !isEnabled;

		frame.color = isEnabled ? sbPowerUpManager.Instance.enabledColor : sbPowerUpManager.Instance.disabledColor;
		// The icon is checked for null, but the frame and price label are not.
		if (icon != null) icon.color = isEnabled ? sbPowerUpManager.Instance.enabledColor : sbPowerUpManager.Instance.disabledColor;

		// The price only shows on a button that is enabled and not free.
		priceLabel.gameObject.SetActive(isEnabled && !isFree);
	}
	
	public virtual void SetSelected(bool isSelected) {
		this.isSelected = isSelected;
		frame.color = isSelected ? sbPowerUpManager.Instance.selectedColor : sbPowerUpManager.Instance.enabledColor;
	}
	
	public void SetVisible(bool isVisible) {
		obj.SetActive(isVisible);
	}
	
	public virtual void SetFree(bool isFree){
		this.isFree = isFree;
		priceLabel.gameObject.SetActive(!isFree);
	}
	
	/// <summary>
	/// When the player lacks coins, this opens the store as a side effect before returning false.
	/// </summary>
	public bool CanBuy(){
		if(isFree) {
			return true;
		}
		if(sbGameData.Instance.userCoins >= cost) {
			return true;
		}

		// open store cause no money available
		sbMainController.Instance.OpenStorePopup();

		return false;
	}
	
	public void Buy(){
		// A free use takes no coins and sends no tracking event.
		if(!isFree) {
			sbGameData.Instance.UpdateCoins(-cost);
			sbTracking.SendPowerUpBuyEvent(type.ToString());
		}
	}
}
