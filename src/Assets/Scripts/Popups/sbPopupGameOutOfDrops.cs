/*
 * Runs the popup shown when the player runs out of drops. A countdown offers a continue, paid with
 * coins or, when the world's continue price is zero, with the "moreDrops" store purchase. In
 * qualifying boss or survival levels it also offers one free drop from a selected friend. Start
 * picks the layout and starts UpdateContinue once a second, and the continue paths, skip and
 * expiry all stop that countdown with CancelInvoke. Expiry or skip leads to SwitchToReplay, which
 * swaps the continue controls for home and replay, while a successful continue refills ammo, sets
 * the level idle, destroys the popup and hands selection back to _prevReceiver.
 */
using UnityEngine;
using PlayHaven;

public class sbPopupGameOutOfDrops : sbPopup
{
    public UILabel continueText;
    public UILabel continuePrice;
    public UILabel dropCostLabel;
    public UILabel IAPWarningLabel;
    public UILabel orForButtonsLabel;
    public GameObject buttonContinue;
    public GameObject buttonReplay;
    public GameObject buttonHome;
    public GameObject buttonSkip;
    public GameObject loading;
    public UILabel dropCount;
    public UISprite notificationField;
    public  sbPopupLastChanceExtraDrop extraDropFriend;
        
    string _continueText;
    int _continueTimer;
    bool _makingPurchase;
    int _continuePrice;
    int _initialResetTimerValue = 10;
    
    /// <summary>
    /// Layout used when no friend tile is shown: it hides the tile and its "or" label, moves the
    /// IAP warning and the continue button to one fixed x and the skip button to another, and keeps
    /// their y and z.
    /// </summary>
    void SetupForNoLastChanceFriend()
    {
       extraDropFriend.gameObject.SetActive(false);
       orForButtonsLabel.gameObject.SetActive(false);
       IAPWarningLabel.transform.localPosition = new Vector3(109.5311f,IAPWarningLabel.transform.localPosition.y,IAPWarningLabel.transform.localPosition.z);
       buttonContinue.transform.localPosition = new Vector3(109.5311f,buttonContinue.transform.localPosition.y,buttonContinue.transform.localPosition.z);   
       buttonSkip.transform.localPosition = new Vector3(-244.8386f, buttonSkip.transform.localPosition.y,  buttonSkip.transform.localPosition.z);
    }

    protected override void Start ()
    {
        base.Start ();
        
        dropCount.text = sbLevel.Instance.maxAmmo.ToString(); // Drop Icon Count
        
        // The friend layout gets a countdown of 10 and the plain layout 5; OnContinueResumed later
        // resets the timer to this same value.
        if (shouldExtraDropFriendBeShown())
        {
            _initialResetTimerValue = 10;
            extraDropFriend.FetchFriendImage();
            
            // An unused friend gets an enabled tile that scales on press and no add-friend button.
            // A used friend gets a greyed tile that does not scale, and SetAddFriendButtonEnabled
            // decides whether inviting friends is offered instead.
            if(!sbFacebookManager.Instance.IsCurrentlySelectedDropFriendUsed())
            {
                //Enable ImageButton onPress
                extraDropFriend.gameObject.GetComponent<ImageButton>().onPressScaling = true;
                
                extraDropFriend.SetAddFriendButtonEnabled(false);
                extraDropFriend.SetEnabled(true);
            }else
            {
                //Disable ImageButton OnPress
                extraDropFriend.gameObject.GetComponent<ImageButton>().onPressScaling = false;               
                
                extraDropFriend.SetAddFriendButtonEnabled(true);
                extraDropFriend.SetEnabled(false);
            }
        }else
        {
           _initialResetTimerValue = 5;
           SetupForNoLastChanceFriend();   
        }
        
        // The continue price comes from a static per-world table indexed by the current world id;
        // zero means the continue is sold as a store product instead of for coins.
        _continuePrice = sbGameData.continuePrices[sbGameData.Instance.currentWorldId];
        
        dropCostLabel.text = sbLevel.Instance.maxAmmo.ToString();
        buttonReplay.SetActive(false);

        if(_continuePrice == 0)
        {
            IAPWarningLabel.text = Localization.instance.Get("iap_warning_continue");
            buttonContinue.SetActive(StoreManager.areProductsLoaded);

            // Without loaded products the store continue can't be priced, so the button stays
            // hidden, a store reload is requested and the popup goes straight to the replay state.
            if(StoreManager.areProductsLoaded)
            {
                continuePrice.text = StoreManager.products["moreDrops"].price;
                // The first tick comes after 0.5 s, so _continueTimer has already been set at the
                // end of Start when UpdateContinue first runs.
                InvokeRepeating("UpdateContinue", 0.5f, 1f);
            }
            else
            {
                StoreManager.ReInit(); // Try reloading info from the store
                SwitchToReplay();
            }
        }
        else
        {
            IAPWarningLabel.gameObject.SetActive(false);
            buttonContinue.SetActive(true);
            // The coin price is shown with group separators, e.g. 1500 as "1,500" in an English
            // culture, followed by a coin icon.
            continuePrice.text = _continuePrice.ToString("N0");
            sbTools.AddCoinsIcon(continuePrice, UIWidget.Pivot.Center);
            InvokeRepeating("UpdateContinue", 0.5f, 1f);
        }

        _continueText = Localization.instance.Get("game_continue");
        _continueTimer = _initialResetTimerValue;
    }

    bool shouldExtraDropFriendBeShown()
    {
         return ((sbLevel.Instance.levelType == sbLevel.LevelType.boss && sbLevelBoss.Instance.LevelCanShowLastChanceExtraDrop())
                 ||sbLevel.Instance.levelType == sbLevel.LevelType.survival && sbLevelSurvival.Instance.LevelCanShowLastChanceExtraDrop())
                 && sbGameData.Instance.worldInfo.Length > 1 && sbGameData.Instance.worldInfo[1].levelsCompleted >= 5;
            // Note only check for world 1 levels completed, world 0 are just training levels!
    }

    public override void OnClose()
    {
        NGUITools.PlaySound(sbSoundManager.Instance.GetAudioClip("Select_Negative_voice"));
    }

    /// <summary>
    /// Called once a second. It pre-decrements the timer before showing it, so a start of 10 shows
    /// 9 down to 0 on ten ticks, and the eleventh tick, which reaches -1, switches to replay.
    /// </summary>
    void UpdateContinue()
    {
        if(--_continueTimer > -1)
        {
            continueText.text = _continueText + "  " + _continueTimer.ToString();
        }
        else
            SwitchToReplay();
    }

    /// <summary>
    /// Final lose state: plays TriggerLose when an Animator exists, stops the countdown, hides
    /// every continue option and shows home and replay, then sends the lose tracking event and a
    /// PlayHaven content request.
    /// </summary>
    void SwitchToReplay()
    {
        // Trigger Animation
        Animator animator = GetComponent<Animator>();
        if(animator)
        {
                gameObject.GetComponent<Animator>().SetTrigger("TriggerLose"); // Lose state of Game Ended Popup
        }
        // Turn off continue stuff
        IAPWarningLabel.gameObject.SetActive(false);
        CancelInvoke();
        continueText.gameObject.SetActive(false);
        buttonContinue.SetActive(false);
        buttonSkip.SetActive(false);
        extraDropFriend.gameObject.SetActive(false);
        orForButtonsLabel.gameObject.SetActive(false);
        
        // Turn on end of game stuff
        buttonHome.SetActive(true);
        buttonReplay.SetActive(true);
        NGUITools.PlaySound(sbSoundManager.Instance.GetAudioClip("Lose"));
        sbTracking.SendLevelLoseEvent();

        PlayHavenManager.Instance.ContentRequest("game_levellose");
    }

    /// <summary>
    /// Free continue with the selected friend's drop. It does nothing unless drop friends exist and
    /// the selected one is unused. It adds one drop to the current ammo instead of refilling to
    /// maxAmmo, then marks the friend used in both the Facebook and power-up managers.
    /// </summary>
    void OnContinueWithExtraDrop()
    {
        if (sbFacebookManager.Instance.HasAvailableDropFriends() && !sbFacebookManager.Instance.IsCurrentlySelectedDropFriendUsed()) 
        {
            // Disable timer
            CancelInvoke();

            //Disable buttons
            buttonContinue.SetActive(false);
            buttonSkip.SetActive(false);
            extraDropFriend.gameObject.SetActive(false);
            orForButtonsLabel.gameObject.SetActive(false);
            buttonReplay.SetActive(false);

            // Add and Refresh ammo
            sbLevel.Instance.ammo += 1;
            sbFacebookManager.Instance.CurrentlySelectedHelperIsUsed();
            if(sbPowerUpManager.Instance != null)
            {    
                sbPowerUpManager.Instance.SetFriendStateAsUsed();             
                sbPowerUpManager.Instance.SetAmmoAndScore();
            }
            sbHUDTank.Instance.UpdateAmmo(0.5f);

            sbTracking.SendContinueBuyEvent();
            NGUITools.PlaySound(sbSoundManager.Instance.GetAudioClip("Select_Positive_voice"));
            sbLevel.Instance.isIdle = true;
            DestroyPopup();
            // Unity defers Destroy to the end of the frame, so this popup's fields are still
            // readable after DestroyPopup.
            sbMainController.Instance.selectedObject = _prevReceiver;   
        }
    }

    /// <summary>
    /// Pauses the countdown while the invite dialog is open; ResumeCountDown restarts it from the
    /// current value, not from a fresh one.
    /// </summary>
    void AddFriendsFromLastChancePopup()
    {
        CancelInvoke();
        sbFacebookManager.appRequestDialogueCompletedEvent+=ResumeCountDown; //Subscribe
        sbFacebookManager.Instance.OnSendInvites();
    }
    
    void ResumeCountDown()
    {
        // Removing itself first makes the handler one-shot, so a later invite dialog does not
        // restart this popup's timer again.
        sbFacebookManager.appRequestDialogueCompletedEvent-=ResumeCountDown; // Unsubscribe
        InvokeRepeating("UpdateContinue", 0.5f, 1f);
    }

    void DestroyPopup()
    {
        Destroy(gameObject);
        // Clears the friend tile's picture references so that a profile image arriving later is
        // ignored by its CompletionTexture.
        extraDropFriend.OnDestroy();
    }

    /// <summary>
    /// Continue button, with three cases chosen by price. Zero starts the store purchase and waits
    /// for the purchase events. Enough coins pay at once and refill ammo to maxAmmo. Too few coins
    /// open the store popup, which calls OnContinueResumed when done.
    /// </summary>
    void OnContinue()
    {
        // Disable timer
        CancelInvoke();

        //Disable buttons
        buttonContinue.SetActive(false);
        buttonSkip.SetActive(false);
        extraDropFriend.gameObject.SetActive(false);
        orForButtonsLabel.gameObject.SetActive(false);
        buttonReplay.SetActive(false);

        if(_continuePrice == 0)
        {
            // This flag marks the purchase as started here, so OnPurchaseFailed reacts only to
            // purchases this popup began.
            _makingPurchase = true;
            _content.SetActive(false);
            buttonHome.SetActive(false);
            loading.SetActive(true);
            StoreManager.MakePurchase("moreDrops");
            sbTracking.SendStorePackClickedEvent("moreDrops", "1");
        }
        else if(sbGameData.Instance.userCoins >= _continuePrice)
        {
            // For example, 1200 coins and a price of 500 leave 700, and ammo goes back to maxAmmo
            // rather than adding to what is left.
            sbGameData.Instance.UpdateCoins(-_continuePrice);
            sbTracking.SendContinueBuyEvent();
            NGUITools.PlaySound(sbSoundManager.Instance.GetAudioClip("Select_Positive_voice"));
            sbLevel.Instance.ammo = sbLevel.Instance.maxAmmo;
            if(sbPowerUpManager.Instance != null)
                sbPowerUpManager.Instance.SetAmmoAndScore();
            sbHUDTank.Instance.UpdateAmmo(0.5f);
            sbLevel.Instance.isIdle = true;
            DestroyPopup();
            sbMainController.Instance.selectedObject = _prevReceiver;
        }
        else
        {
            sbMainController.Instance.OpenStorePopup(OnContinueResumed);
            CancelInvoke();
        }
    }

    /// <summary>
    /// Return from the store popup: restarts the countdown at its full initial value and redraws
    /// the label. For a coin price it shows continue and skip again, and shows the friend tile only
    /// if the level still qualifies.
    /// </summary>
    public void OnContinueResumed()
    {
        _continueTimer = _initialResetTimerValue;
        continueText.text = _continueText + "  " + _continueTimer.ToString();       

        if(_continuePrice == 0)
        {
                IAPWarningLabel.text = Localization.instance.Get("iap_warning_continue");
                buttonContinue.SetActive(StoreManager.areProductsLoaded);
                if(StoreManager.areProductsLoaded)
                {
                    continuePrice.text = StoreManager.products["moreDrops"].price;
                    InvokeRepeating("UpdateContinue", 0.5f, 1f);    
                }
                else
                {
                    StoreManager.ReInit(); // Try reloading info from the store
                    SwitchToReplay();
                }
        }
        else
        {
            buttonContinue.SetActive(true);
            buttonSkip.SetActive(true);
          
            extraDropFriend.gameObject.SetActive(shouldExtraDropFriendBeShown());
            orForButtonsLabel.gameObject.SetActive(shouldExtraDropFriendBeShown());
            buttonReplay.SetActive(false);
            InvokeRepeating("UpdateContinue", 0.5f, 1f);
        }
    }

    void OnPurchaseSuccesful(string productId, string orderId)
    {
        // Other product ids are ignored, so only the continue product closes this popup.
        if(productId == "moreDrops")
        {
            sbTracking.SendStorePackBuyEvent("moreDrops", "1");
            NativeBridge.ShowAlert(Localization.instance.Get("menu_storeTitle"), Localization.instance.Get("menu_storeSuccess"), Localization.instance.Get("menu_ok"), string.Empty, string.Empty, "Camera", "PopupCallback", true, 0, 0);
            NGUITools.PlaySound(sbSoundManager.Instance.GetAudioClip("Select_Positive_voice"));
            sbLevel.Instance.ammo = sbLevel.Instance.maxAmmo;
            if(sbPowerUpManager.Instance != null)
                sbPowerUpManager.Instance.SetAmmoAndScore();
            sbHUDTank.Instance.UpdateAmmo(0.5f);
            sbLevel.Instance.isIdle = true;
            DestroyPopup();
            sbMainController.Instance.selectedObject = _prevReceiver;
        }
    }

    void OnPurchaseFailed()
    {
        if(_makingPurchase)
        {
            NativeBridge.ShowAlert(Localization.instance.Get("menu_storeTitle"), Localization.instance.Get("menu_storeFailed"), Localization.instance.Get("menu_ok"), string.Empty, string.Empty, "Camera", "PopupCallback", true, 0, 0);
            NGUITools.PlaySound(sbSoundManager.Instance.GetAudioClip("Wrong_2"));
            loading.SetActive(false);
            _content.SetActive(true);

            // If the countdown had not run out, the offer returns and the timer resumes from where
            // it stopped; otherwise only replay and home are left.
            if(_continueTimer > -1)
            {
                InvokeRepeating("UpdateContinue", 0.5f, 1f);
                buttonContinue.SetActive(true);
                buttonHome.SetActive(true);
            }
            else
            {
                continueText.gameObject.SetActive(false);
                buttonContinue.SetActive(false);
                
                extraDropFriend.gameObject.SetActive(false);
                orForButtonsLabel.gameObject.SetActive(false);
                buttonSkip.SetActive(false);
                
                buttonReplay.SetActive(true);
                buttonHome.SetActive(true);
            }

            _makingPurchase = false;
        }
    }

    void OnReplay()
    {
        // The popup stays open if OnRestart declines the restart.
        if(sbHUDController.Instance.OnRestart("ctn:globlins:game lose"))
        {
            DestroyPopup();
            sbSoundManager.Instance.SetMusicVolume(1.0f);
        }
    }

    /// <summary>
    /// Once the product list loads, the continue can be priced, so the button appears and the
    /// countdown starts.
    /// </summary>
    void OnProductListReceived()
    {
        buttonContinue.SetActive(true);
        continuePrice.text = StoreManager.products["moreDrops"].price;
        InvokeRepeating("UpdateContinue", 0.5f, 1f);
    }

    /// <summary>
    /// If the product list fails, an error alert is shown and only replay and home are left.
    /// </summary>
    void OnProductListFailed()
    {
        NativeBridge.ShowAlert(Localization.instance.Get("menu_storeTitle"), Localization.instance.Get("menu_storeError"), Localization.instance.Get("menu_ok"), string.Empty, string.Empty, "Camera", "PopupCallback", true, 0, 0);

        continueText.gameObject.SetActive(false);
        buttonContinue.SetActive(false);
        buttonSkip.SetActive(false);
        
        extraDropFriend.gameObject.SetActive(false);
        orForButtonsLabel.gameObject.SetActive(false);
        
        buttonReplay.SetActive(true);
        buttonHome.SetActive(true);
    }

    void OnSkipContinue()
    {
        SwitchToReplay();
    }

    /// <summary>
    /// Store events are bound only while the popup is enabled. OnDisable removes the same handlers,
    /// so a disabled or destroyed popup gets no purchase callbacks.
    /// </summary>
    void OnEnable()
    {
        StoreManager.purchaseSuccessfulEvent += OnPurchaseSuccesful;
        StoreManager.purchaseFailedEvent += OnPurchaseFailed;
    }
    
    void OnDisable()
    {
        StoreManager.purchaseSuccessfulEvent -= OnPurchaseSuccesful;
        StoreManager.purchaseFailedEvent -= OnPurchaseFailed;
    }
    
}
