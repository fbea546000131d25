/*
 * Shows the tile for the friend whose drop can be used as a last chance: the friend's picture, a
 * drop count of one and, when no drop friends exist, an add-friend button. FetchFriendImage loads
 * the picture from Facebook or from the device, and both routes end in CompletionTexture. That
 * method shows either the picture or a built-in sprite for the two fake helper ids. SetEnabled and
 * SetAddFriendButtonEnabled tint the parts and refresh _friendsAvailable, which CompletionTexture
 * reads when the image arrives; before either setter runs, it is true.
 */
using UnityEngine;

public class sbPopupLastChanceExtraDrop : MonoBehaviour 
{
	public UITexture profilePic = null;
	public UISprite drop;
    public UISprite frame;
    public UISprite addFriendButton;
    public UISprite background;
    public GameObject _profilePic;
    public UISprite friendIcon;
    public UILabel dropCount;
    public UISprite notificationField;
    
       
    /// <summary>
    /// When this is false, CompletionTexture shows a fake helper sprite even for a real friend id.
    /// </summary>
    bool _friendsAvailable = true;
    /// <summary>
    /// Both SetEnabled and SetAddFriendButtonEnabled write this, so the later call decides what
    /// isEnabledForAddFriends returns.
    /// </summary>
    bool _isEnabledForAddFriends = true;
    static float scaleFactorForFakeFriendIcon = 0.6f;
    
    public bool isEnabledForAddFriends
    {
        get {return _isEnabledForAddFriends;}
    }
    
    void Start () 
	{
        dropCount.text = "1";
	}
    
    /// <summary>
    /// Public so the owning popup can call it. Nulling the two references makes any later
    /// CompletionTexture return at once.
    /// </summary>
    public void OnDestroy()
    {
        profilePic = null;
        friendIcon = null;
    }
    
    /// <summary>
    /// Real friends without a saved image are fetched from Facebook, with CompletionTexture as the
    /// callback. Fake helpers and friends with a saved image go straight to CompletionTexture with
    /// the device copy.
    /// </summary>
    public void FetchFriendImage()
    {
        bool IsFriendFake = sbFacebookManager.Instance.currentlySelectedHelper.id.CompareTo(sbFacebookManager.FAKE_ZEE_ID) == 0 || 
                sbFacebookManager.Instance.currentlySelectedHelper.id.CompareTo(sbFacebookManager.FAKE_SONIA_ID) == 0;
        
        if(!IsFriendFake && !sbFacebookManager.Instance.doesFriendHaveSavedImage(sbFacebookManager.Instance.currentlySelectedHelper.id))
        {
            Facebook.instance.fetchProfileImageForUserId(sbFacebookManager.Instance.currentlySelectedHelper.id,this.CompletionTexture);
        }else
        {
            CompletionTexture(sbFacebookManager.Instance.GetSavedFacebookImageFromDevice(sbFacebookManager.Instance.currentlySelectedHelper.id));
        }
    }

    public void SetEnabled(bool isEnabled)
    {
        _isEnabledForAddFriends = isEnabled;
        _friendsAvailable = sbFacebookManager.Instance.HasAvailableDropFriends();
        
        drop.color = isEnabled? sbPowerUpManager.Instance.enabledColor : sbPowerUpManager.Instance.disabledColor;
        frame.color = isEnabled? sbPowerUpManager.Instance.enabledColor : sbPowerUpManager.Instance.disabledColor;
        friendIcon.color = isEnabled? sbPowerUpManager.Instance.enabledColor : sbPowerUpManager.Instance.disabledColor;
        profilePic.color = isEnabled?sbPowerUpManager.Instance.enabledColor : sbPowerUpManager.Instance.disabledColor;
        background.color = isEnabled? sbPowerUpManager.Instance.enabledColor : sbPowerUpManager.Instance.disabledColor;
        dropCount.color = isEnabled? sbPowerUpManager.Instance.enabledColor : sbPowerUpManager.Instance.disabledColor;
        notificationField.color = isEnabled? sbPowerUpManager.Instance.enabledColor : sbPowerUpManager.Instance.disabledColor;
                
    }

    public void SetAddFriendButtonEnabled(bool isEnabled)
    {
        _isEnabledForAddFriends = isEnabled;
        _friendsAvailable = sbFacebookManager.Instance.HasAvailableDropFriends();
        addFriendButton.color = _isEnabledForAddFriends? sbPowerUpManager.Instance.enabledColor : sbPowerUpManager.Instance.disabledColor;
        // The add-friend button appears only when there are no drop friends at all and the user
        // passes the age check.
        addFriendButton.gameObject.SetActive(!_friendsAvailable && sbGameData.Instance.isUserOldEnough());
    }
	
	private void CompletionTexture(Texture2D tex)
    {
        // Guards against image callbacks that arrive after OnDestroy has cleared the references.
        if (profilePic == null || friendIcon == null)
        {
            return;
        }
        bool IsFriendFake = sbFacebookManager.Instance.currentlySelectedHelper.id.CompareTo(sbFacebookManager.FAKE_ZEE_ID) == 0 || 
                    sbFacebookManager.Instance.currentlySelectedHelper.id.CompareTo(sbFacebookManager.FAKE_SONIA_ID) == 0;
                    
        if(!IsFriendFake && _friendsAvailable)
        {
		    profilePic.mainTexture = tex;
	        friendIcon.gameObject.SetActive(false);
	        profilePic.gameObject.SetActive(true);
        }else
        {
            if(sbFacebookManager.Instance.currentlySelectedHelper.id.CompareTo(sbFacebookManager.FAKE_SONIA_ID) == 0)
            {
                friendIcon.spriteName = "powerUpFrameFriendHelperSonia";    
            }else
            {
                friendIcon.spriteName = "powerUpFrameFriendHelperZ";
            }
            friendIcon.MakePixelPerfect();
            // Scale is set after MakePixelPerfect, so the fake sprite ends at 0.6 of its native
            // pixel size.
            friendIcon.transform.localScale = new Vector3(scaleFactorForFakeFriendIcon,scaleFactorForFakeFriendIcon);
            friendIcon.gameObject.SetActive(true);
            profilePic.gameObject.SetActive(false);
        }
    }
}
