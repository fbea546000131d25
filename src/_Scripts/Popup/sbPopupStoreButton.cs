/*
 * Store pack button. Pressing shrinks it to 90 percent, and a click tracks the pack, switches
 * popupStore to loading and starts the purchase, whose outcome reaches sbPopupStore through
 * StoreManager events.
 */
using UnityEngine;

public class sbPopupStoreButton : MonoBehaviour
{
	public sbPopupStore popupStore;
	
	public string id;
	public string displayName;
	public string price;
	public int coinValue;
	
	public UILabel title;
	public UILabel priceLabel;
	public UISprite coinIcon;
	
	void OnPress(bool isDown)
	{
		transform.localScale = isDown ? Vector3.one * 0.9f : Vector3.one;
	}
	
	public void OnClick()
	{
		sbTracking.SendStorePackClickedEvent(id, coinValue.ToString());
		
		popupStore.StartTransaction();
		StoreManager.MakePurchase(id);
		
		NGUITools.PlaySound(sbSoundManager.Instance.GetAudioClip("Select_Positive_voice"));
	}
}
