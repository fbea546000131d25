/*
 * A power-up button that shows the helping friend: a fetched or device-saved profile picture for
 * real friends, or a scaled built-in icon for the two fake helper ids. The constructor and
 * RandomizeHelpingFriend load the current helper's image when drop friends are available,
 * otherwise they only refresh the availability and extra-drop flags. SetEnabled combines three
 * flags to enable the base button and tint the drop, picture and background, while the selected
 * and free states then override those tints.
 */
using UnityEngine;
using System;

public class sbPowerUpSocial : sbPowerUp {
	
	private static float scaleFactorForFakeFriendIcon = 0.6f;

	public UITexture profilePic;
	public UISprite drop;
	public UISprite addFriendButton;
	public UISprite background;
	public GameObject _profilePic;
	public UISprite friendIcon;
	/// <summary>
	/// All three flags start true and are re-read from the managers in SetEnabled; enabling needs
	/// friends available, extra drop unused and add-friends enabled.
	/// </summary>
	private bool _friendsAvailable = true;
	private bool _isEnabledForAddFriends = true;
	private bool _isExtraDropUsed = true;
	
	public sbPowerUpSocial(Type type, Transform t)
		: base(type, t)
	{
		// When friends are available the flags keep their initial values until SetEnabled
		// refreshes them.
		if (sbFacebookManager.Instance.HasAvailableDropFriends())
		{
			FetchFriendImage();
		}
		else
		{
			_friendsAvailable = sbFacebookManager.Instance.HasAvailableDropFriends();
			_isExtraDropUsed = sbPowerUpManager.Instance.isExtraDropUsed;
		}
    }

	public bool isEnabledForAddFriends
	{
		get
		{
			return _isEnabledForAddFriends;
		}
	}
	
	public void RandomizeHelpingFriend()
	{
		if (sbFacebookManager.Instance.HasAvailableDropFriends())
		{
			// A new helper is picked first so FetchFriendImage reads the fresh
			// currentlySelectedHelper id.
			sbFacebookManager.Instance.generateNewSelectedFriend();
			FetchFriendImage();
		}
		else
		{
			_friendsAvailable = sbFacebookManager.Instance.HasAvailableDropFriends();
			_isExtraDropUsed = sbPowerUpManager.Instance.isExtraDropUsed;
		}
	}
	
	private void FetchFriendImage()
	{
		// Uses the device-saved image when one exists for the helper id; otherwise asks Facebook
		// for it with completionTexture as the callback, so the picture changes only once the
		// fetch completes.
		if(!sbFacebookManager.Instance.doesFriendHaveSavedImage(sbFacebookManager.Instance.currentlySelectedHelper.id)){

			Facebook.instance.fetchProfileImageForUserId(sbFacebookManager.Instance.currentlySelectedHelper.id, completionTexture);
		}
		else{

			completionTexture(sbFacebookManager.Instance.GetSavedFacebookImageFromDevice(sbFacebookManager.Instance.currentlySelectedHelper.id));
		}
	}
	
	protected override void GetReferences(Transform t)
	{
		base.GetReferences(t);
		// The picture stays hidden until completionTexture decides to show it.
		profilePic = t.FindChild("ProfilePic").GetComponent<UITexture>();
		profilePic.gameObject.SetActive(false);
		drop = t.FindChild("Drop").GetComponent<UISprite>();
		addFriendButton = t.FindChild("AddFriendsButton").GetComponent<UISprite>();
		background = t.FindChild("Background").GetComponent<UISprite>();
		friendIcon = t.FindChild("Icon").GetComponent<UISprite>();
	}
	
	public override void SetEnabled(bool isEnabled)
	{
		_isEnabledForAddFriends = isEnabled;
		_friendsAvailable = sbFacebookManager.Instance.HasAvailableDropFriends();
		_isExtraDropUsed = sbPowerUpManager.Instance.isExtraDropUsed;
		// Example: friends available and extra drop unused but isEnabled false gives a disabled
		// button and all three sprites in disabledColor.
		base.SetEnabled(_friendsAvailable && !_isExtraDropUsed && _isEnabledForAddFriends);
		drop.color = _friendsAvailable && !_isExtraDropUsed && _isEnabledForAddFriends ? sbPowerUpManager.Instance.enabledColor : sbPowerUpManager.Instance.disabledColor;
		profilePic.color = _friendsAvailable && !_isExtraDropUsed && _isEnabledForAddFriends ? sbPowerUpManager.Instance.enabledColor : sbPowerUpManager.Instance.disabledColor;
		background.color = _friendsAvailable && !_isExtraDropUsed && _isEnabledForAddFriends ? sbPowerUpManager.Instance.enabledColor : sbPowerUpManager.Instance.disabledColor;
	}

	public void SetAddFriendButtonEnabled(bool isEnabled)
	{
		_isEnabledForAddFriends = isEnabled;
		_friendsAvailable = sbFacebookManager.Instance.HasAvailableDropFriends();
		// The button's tint follows isEnabled alone, while its visibility below depends on other
		// conditions.
		addFriendButton.color = _isEnabledForAddFriends ? sbPowerUpManager.Instance.enabledColor : sbPowerUpManager.Instance.disabledColor;
		// The add-friend button appears only when no drop friends are available, the power-up is
		// not free and the user is old enough.
		addFriendButton.gameObject.SetActive(!_friendsAvailable && !isFree && sbGameData.Instance.isUserOldEnough());
	}
	
	private void completionTexture(Texture2D tex){
		
		// A real friend's picture is shown only while drop friends are still available; a fake id,
		// or no availability, falls back to the icon.
		if(sbFacebookManager.Instance.currentlySelectedHelper.id.CompareTo(sbFacebookManager.FAKE_ZEE_ID)!=0 
		   && sbFacebookManager.Instance.currentlySelectedHelper.id.CompareTo(sbFacebookManager.FAKE_SONIA_ID)!=0 && _friendsAvailable){

			profilePic.mainTexture = tex;
			friendIcon.gameObject.SetActive(false);
			profilePic.gameObject.SetActive(true);
		}
		else{
			
			// In the fallback any id other than the Sonia id, including a real friend's id, gets
			// the Z icon.
			if(sbFacebookManager.Instance.currentlySelectedHelper.id.CompareTo(sbFacebookManager.FAKE_SONIA_ID) == 0){

				friendIcon.spriteName = "powerUpFrameFriendHelperSonia";
			}
			else{

				friendIcon.spriteName = "powerUpFrameFriendHelperZ";
			}
			// MakePixelPerfect resizes the sprite to its native size, then the fixed 0.6 scale
			// shrinks it.
			friendIcon.MakePixelPerfect();
			friendIcon.transform.localScale = new Vector3(scaleFactorForFakeFriendIcon, scaleFactorForFakeFriendIcon);
			friendIcon.gameObject.SetActive(true);
			profilePic.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Also overwrites the manager's current helper id, so later completionTexture calls treat it
	/// as fake; any other string only re-shows the current icon without changing the id.
	/// </summary>
	public void SetToFakeFriend(string ZeeOrSonia)
	{
		if(ZeeOrSonia == sbFacebookManager.FAKE_SONIA_ID){

			friendIcon.spriteName = "powerUpFrameFriendHelperSonia";
			sbFacebookManager.Instance.currentlySelectedHelper.id = sbFacebookManager.FAKE_SONIA_ID;
		}
		else if(ZeeOrSonia == sbFacebookManager.FAKE_ZEE_ID){

			friendIcon.spriteName = "powerUpFrameFriendHelperZ";
			sbFacebookManager.Instance.currentlySelectedHelper.id = sbFacebookManager.FAKE_ZEE_ID;
		}
		friendIcon.MakePixelPerfect();
		friendIcon.transform.localScale = new Vector3(scaleFactorForFakeFriendIcon, scaleFactorForFakeFriendIcon);
		friendIcon.gameObject.SetActive(true);
		profilePic.gameObject.SetActive(false);
	}

	public override void SetSelected(bool isSelected)
	{
		base.SetSelected(isSelected);
		// Selection ignores the enabled flags: deselecting restores enabledColor even if
		// SetEnabled had tinted the sprites disabled.
		drop.color = isSelected ? sbPowerUpManager.Instance.selectedColor : sbPowerUpManager.Instance.enabledColor;
		profilePic.color = isSelected ? sbPowerUpManager.Instance.selectedColor : sbPowerUpManager.Instance.enabledColor;
		background.color = isSelected ? sbPowerUpManager.Instance.selectedColor : sbPowerUpManager.Instance.enabledColor;
	}
	
	public override void SetFree(bool isFree)
	{
		base.SetFree(isFree);
		// Only the true case acts here: making it free enables the button, tints it enabled and
		// hides add-friend; false does nothing beyond the base call.
		if (isFree)
		{
			base.SetEnabled(true);
			drop.color = isFree ? sbPowerUpManager.Instance.enabledColor : sbPowerUpManager.Instance.disabledColor;
			profilePic.color = isFree ? sbPowerUpManager.Instance.enabledColor : sbPowerUpManager.Instance.disabledColor;
			background.color = isFree ? sbPowerUpManager.Instance.enabledColor : sbPowerUpManager.Instance.disabledColor;
			addFriendButton.gameObject.SetActive(false);
		}
	}
}
