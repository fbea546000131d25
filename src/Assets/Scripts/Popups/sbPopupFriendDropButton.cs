/*
 * Drives one friend entry in the friend-drop list. Load binds the friend, shows a fixed sprite for
 * the two fake helper ids and a profile photo for everyone else, takes the photo from the device
 * cache or fetches and then caches it, and starts a once-per-second timer. A friend stays locked
 * until timeOfHelp plus hoursToRefillFriend. While locked, the button shows a countdown and a coin
 * price that scales with the time remaining. Clicking a locked friend either pays to refresh them
 * or opens the store.
 */
using UnityEngine;
using System;
using P31.TimeUtilities;
using AssemblyCSharp;

public class sbPopupFriendDropButton : MonoBehaviour
{
	public UILabel description;
    public UISprite zee_icon;
    public UITexture profilePic;
    public UISprite profilePicFrame;
	public UISprite dropIcon;
    public UISprite timerContainer;
	public UILabel coolDownTimerLabel;
    public Color enabledColor;
    public Color disabledColor;
    public Color textColor1;
    public Color textColor2;
    public Color textColor3;

	private sbFacebookFriend _sbFacebookFriend;
	private bool _isLocked;
    private bool _isZee; 

	public string getFacebookName() {
		return _sbFacebookFriend.name;
	}

	public string getFacebookId() {
		return _sbFacebookFriend.id;
	}

	public bool isLocked() {
		return _isLocked;
	}
	
	public string getRefreshCost() {
		return ""+getRefreshCostInInteger();
	}
	
	/// <summary>
	/// checkDateTime also updates _isLocked as a side effect. The price is the remaining fraction
	/// of the cooldown times priceRefreshFriendsPerDay. For example, with 24 cooldown hours, 6
	/// hours left and a price of 100: 6/24 = 0.25, so the cost is 25. Math.Round rounds exact
	/// halves to the even number.
	/// </summary>
	public int getRefreshCostInInteger() {

		checkDateTime();
		DateTime dtCurrent = DateTime.Now;
		DateTime dtFuture  = _sbFacebookFriend.timeOfHelp.AddHours(sbGameData.hoursToRefillFriend);
		TimeSpan timeRemaining = dtFuture.Subtract(dtCurrent);
		
		TimeSpan maxTimeRemaining = new TimeSpan(sbGameData.hoursToRefillFriend, 0, 0);
		
		float currentTimePercent = (float)timeRemaining.TotalHours / (float)maxTimeRemaining.TotalHours;
		return (int)Math.Round(currentTimePercent * sbGameData.priceRefreshFriendsPerDay);
	}

	public void Load( sbFacebookFriend ff ) {
		_sbFacebookFriend = ff;
        // A friend matching neither fake id gets the photo; the two fake ids show a helper sprite
        // instead, with Sonia's chosen by id and Z as the fallback.
        if (_sbFacebookFriend.id.CompareTo(sbFacebookManager.FAKE_ZEE_ID) != 0 && _sbFacebookFriend.id.CompareTo(sbFacebookManager.FAKE_SONIA_ID) != 0)
        {
            zee_icon.gameObject.SetActive(false);
            profilePic.gameObject.SetActive(true);
        }
        else
        {
            if (_sbFacebookFriend.id.CompareTo(sbFacebookManager.FAKE_SONIA_ID) == 0)
                zee_icon.spriteName = "powerUpFrameFriendHelperSonia";
            else
                zee_icon.spriteName = "powerUpFrameFriendHelperZ";
                
            zee_icon.MakePixelPerfect();
            zee_icon.gameObject.SetActive(true);
            profilePic.gameObject.SetActive(false);
        }
        
        // This runs for every friend, including the fake ids whose photo is hidden; a fetched
        // image is cached by completionTexture.
        if (!SingletonMonoBehaviour<sbFacebookManager>.Instance.doesFriendHaveSavedImage(_sbFacebookFriend.id))
        {
            Facebook.instance.fetchProfileImageForUserId(_sbFacebookFriend.id, completionTexture);
        }
        else
        {
            profilePic.mainTexture = SingletonMonoBehaviour<sbFacebookManager>.Instance.GetSavedFacebookImageFromDevice(_sbFacebookFriend.id);
        }
		
		// InvokeRepeating first fires after one second, so RefreshState runs now to show the
		// correct state at once.
		InvokeRepeating("TimerUpdate", 1, 1);
		RefreshState();
	}
	 
	/// <summary>
	/// Stops repeating once the current time passes expiry. The lock set here uses &lt;= while
	/// checkDateTime uses &lt;, but RefreshState re-runs checkDateTime, so the lock state that
	/// remains comes from checkDateTime.
	/// </summary>
	void TimerUpdate()
	{
		DateTime currentTime = DateTime.Now;
		DateTime futureTime  = _sbFacebookFriend.timeOfHelp.AddHours(sbGameData.hoursToRefillFriend);
		int compResult = DateTime.Compare(currentTime, futureTime);
		if(compResult <= 0)
		{
			_isLocked = true;
		}else{
			CancelInvoke("TimerUpdate");
		}

		RefreshState();
	}
	
	/// <summary>
	/// Locked strictly before expiry; at or after the expiry moment the friend counts as available.
	/// </summary>
	void checkDateTime() {
		DateTime currentTime = DateTime.Now;
		DateTime futureTime  = _sbFacebookFriend.timeOfHelp.AddHours(sbGameData.hoursToRefillFriend);
		int compResult = DateTime.Compare(currentTime, futureTime);
		if (compResult < 0) {
			_isLocked = true;
		}
		else {
			_isLocked = false;
		}
	}

	/// <summary>
	/// Saving the texture lets the next Load take the cached path instead of fetching again.
	/// </summary>
	void completionTexture(Texture2D tex)
	{
		profilePic.mainTexture = tex;
		SingletonMonoBehaviour<sbFacebookManager>.Instance.SaveFacebookImageToDevice(tex, _sbFacebookFriend.id);
	}

	private void RefreshState() {
		checkDateTime();
		if (_isLocked) {
            DateTime currentTime = DateTime.Now;
			DateTime futureTime  = _sbFacebookFriend.timeOfHelp.AddHours(sbGameData.hoursToRefillFriend);
			TimeSpan date_diff=futureTime.Subtract(currentTime);

			Debug.Log("RefreshState: "+date_diff.Days);
			// Days are folded into hours, and minutes and seconds are zero-padded. For example, 1
			// day, 3 hours, 5 minutes and 9 seconds shows as 27:05:09.
			int hoursRemaining = date_diff.Days*24+date_diff.Hours;
			
			if (date_diff.Minutes < 10) {
				if (date_diff.Seconds < 10) {
					coolDownTimerLabel.text = hoursRemaining+":0"+date_diff.Minutes+":0"+date_diff.Seconds;
				}
				else {
					coolDownTimerLabel.text = hoursRemaining+":0"+date_diff.Minutes+":"+date_diff.Seconds;
				}
			}
			else {
				if (date_diff.Seconds < 10) {
					coolDownTimerLabel.text = hoursRemaining+":"+date_diff.Minutes+":0"+date_diff.Seconds;
				}
				else {
					coolDownTimerLabel.text = hoursRemaining+":"+date_diff.Minutes+":"+date_diff.Seconds;
				}
			}

			description.text = string.Format(Localization.instance.Get("friends_timer_prefix"), getRefreshCost());
            description.color = textColor1;
		}
		else {
			description.text = Localization.instance.Get("friends_available_desc");
            description.color = textColor3;
		}
        timerContainer.gameObject.SetActive(_isLocked);

        profilePicFrame.color = _isLocked ? disabledColor : enabledColor;
	}
	
	/// <summary>
	/// Only locked friends respond. Both cost calls re-read the clock.
	/// </summary>
	public void OnClickFriend() {
		if (_isLocked) {
			if (sbGameData.Instance.userCoins >= getRefreshCostInInteger()) {
				SingletonMonoBehaviour<sbFacebookManager>.Instance.RefreshFriend(_sbFacebookFriend.id);
				sbGameData.Instance.UpdateCoins(-getRefreshCostInInteger());
				SingletonMonoBehaviour<sbFriendDropButton>.Instance.refreshDropButtonData();
				
				// After the refresh, the local friend is replaced by the matching entry in the
				// visible logged-in list, so RefreshState reads that entry's data.
				for (int i=0; i < SingletonMonoBehaviour<sbFacebookManager>.Instance.visibleFriendListThatAreLoggedIn.Count; i++) {
					if (_sbFacebookFriend.id.CompareTo(SingletonMonoBehaviour<sbFacebookManager>.Instance.visibleFriendListThatAreLoggedIn[i].id)==0 ) {
						_sbFacebookFriend = SingletonMonoBehaviour<sbFacebookManager>.Instance.visibleFriendListThatAreLoggedIn[i];
					}
				}
				RefreshState();
			}
            else
            {
                // Without enough coins, the store opens and enclosing objects are asked to run
                // OnClose.
                SingletonMonoBehaviour<sbMainController>.Instance.OpenStorePopup(null);
                SendMessageUpwards("OnClose");
            }
		}
	}
	
}
