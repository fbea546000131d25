/*
 * Runs the popup shown when a play-test of an editor level ends, either won or lost. Setup fills
 * the labels and chooses which buttons are visible. The Quit and Share paths can turn the panel
 * into a save warning, and they record which path they took in _currentPopupState, so that
 * OnSaveAndQuit and OnQuitWithoutSaving know whether to quit or to carry on sharing. Share
 * callbacks are subscribed to sbEditorData.levelSaved before any save, and OnCancel removes them.
 * Facebook sharing hides the content behind a loading panel, which sbFBServerManager events update
 * until the process reports Done.
 */
using UnityEngine;
using System;

public class sbPopupEditorGameEnd : sbPopup {
	public enum Type {
		complete,
		fail,
	}

	public UILabel levelName;
	public UILabel labelWarning;
	public UILabel mainGoal;
	public UILabel bonusGoal;
	public GameObject buttonCancel;
	public GameObject buttonBuilder;
	public GameObject buttonQuit;
	public GameObject buttonRestart;
	public GameObject buttonSaveYes;
	public GameObject buttonSaveNo;
	public GameObject buttonShare;
	public GameObject shareButton_facebook;
    public GameObject shareButton_airdrop;
    public GameObject shareStructure;

    public GameObject loading;
    public UILabel    loadingStatus;
    private bool _hasMainGoal;
	private bool _hasBonusGoal;

    /// <summary>
    /// Selects what the save handlers do: only SAVE_QUIT_WARNING and SAVE_SHARE_WARNING are
    /// branched on, and in any other state those handlers do nothing.
    /// </summary>
    enum PopupState { YOU_WIN_STATE, SAVE_QUIT_WARNING, SAVE_SHARE_WARNING, LOADING_SHARING };
    private PopupState _currentPopupState;
	/// <summary>
	/// The Builder button appears only when the level's stored Facebook id is empty or equals the
	/// user's id, and the editor is unlocked. Music is muted here, and the only place in this class
	/// that restores it is a successful OnRestart. A score above zero shows ammo and best score;
	/// zero or less shows the incomplete messages.
	/// </summary>
	public void Setup(Type type) {
        buttonShare.GetComponent<UISprite>().spriteName = "popUpButtonShare";
        bool _userOwnsTheLevel = sbEditorData.Instance.GetFacebookIdByIndex(sbEditorData.Instance.GetCurrenMapIndex()) == sbGameData.Instance.userFacebookId
                                || sbEditorData.Instance.GetFacebookIdByIndex(sbEditorData.Instance.GetCurrenMapIndex()) == string.Empty;
        bool buttonBuilderActive = _userOwnsTheLevel && sbGameData.Instance.isEditorUnlocked;

        buttonBuilder.SetActive(buttonBuilderActive);
		buttonShare.SetActive(sbGameData.Instance.isUserOldEnough());
		
		SingletonMonoBehaviour<sbSoundManager>.Instance.SetMusicVolume(0);
		if (type == Type.complete) {
			levelName.text = Localization.instance.Get("adventure_win");
			NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Win"));
		} else {
			levelName.text = Localization.instance.Get("adventure_fail");
			NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Lose"));
		}
		
		if (sbEditorData.Instance.GetCurrentMapScore() > 0) {
			mainGoal.text = string.Format(Localization.instance.Get("editor_tank_size"), sbEditorData.Instance.GetCurrentMapTankAmmo());
			bonusGoal.text = string.Format(Localization.instance.Get("editor_best_score"), sbEditorData.Instance.GetCurrentMapScore());
		}
		else {
			mainGoal.text = Localization.instance.Get("editor_incomplete_message");
			bonusGoal.text = Localization.instance.Get("editor_win_to_complete");
		}
	}

	/// <summary>
	/// Restores the result view and recomputes Builder visibility with the same rule as Setup. Both
	/// share callbacks are removed from levelSaved, so a later save does not start a share.
	/// ShareViaAirDrop and ShareViaFacebook call this first, so each of them detaches itself when
	/// it runs.
	/// </summary>
	void OnCancel() {

		_currentPopupState = PopupState.YOU_WIN_STATE;
            bool _userOwnsTheLevel = sbEditorData.Instance.GetFacebookIdByIndex(sbEditorData.Instance.GetCurrenMapIndex()) == sbGameData.Instance.userFacebookId
                                     || sbEditorData.Instance.GetFacebookIdByIndex(sbEditorData.Instance.GetCurrenMapIndex()) == string.Empty;
            bool buttonBuilderActive = _userOwnsTheLevel && sbGameData.Instance.isEditorUnlocked;

            levelName.gameObject.SetActive(true);
            mainGoal.gameObject.SetActive(true);
            bonusGoal.gameObject.SetActive(true);
            labelWarning.gameObject.SetActive(false);
            buttonBuilder.SetActive(buttonBuilderActive);
            buttonRestart.SetActive(true);
            buttonQuit.SetActive(true);
            buttonShare.SetActive(sbGameData.Instance.isUserOldEnough());
            buttonCancel.SetActive(false);
            buttonSaveYes.SetActive(false);
            buttonSaveNo.SetActive(false);
            sbEditorData.levelSaved -= ShareViaAirDrop;
            sbEditorData.levelSaved -= ShareViaFacebook;
	}
	
	/// <summary>
	/// The popup is destroyed before the HUD returns to the builder.
	/// </summary>
	void OnBuilder() {
		Destroy(gameObject);
		SingletonMonoBehaviour<sbHUDEditorPlayMode>.Instance.OnReturn();
	}
	
	/// <summary>
	/// The state is set before the branch on purpose: when nothing is dirty, or the editor is
	/// locked, the direct OnQuitWithoutSaving call must take its SAVE_QUIT_WARNING branch, which
	/// deletes progress and quits.
	/// </summary>
	void OnShowQuit() {
		_currentPopupState = PopupState.SAVE_QUIT_WARNING;
		if (sbEditorData.Instance.isDirty && sbGameData.Instance.isEditorUnlocked) {
			levelName.gameObject.SetActive(false);
			mainGoal.gameObject.SetActive(false);
			bonusGoal.gameObject.SetActive(false);
			labelWarning.GetComponent<UILocalize>().key = "editor_level_saved";
			labelWarning.gameObject.SetActive(true);
			buttonBuilder.SetActive(false);
			buttonCancel.SetActive(true);
			buttonRestart.SetActive(false);
			buttonQuit.SetActive(false);
			buttonSaveYes.SetActive(true);
			buttonSaveNo.SetActive(true);
        	buttonShare.SetActive(false);
            shareButton_airdrop.SetActive(false);
            shareButton_facebook.SetActive(false);        	
		}
		else {
			OnQuitWithoutSaving();
		}
	}

    /// <summary>
    /// With AirDrop available, each press flips the visibility of both share buttons and their
    /// frame. Otherwise it goes straight to the Facebook share, through the save check.
    /// </summary>
    void OnShowShare()
    {
        if (AirDropManager.IsAirDropAvailable())
        {
            shareButton_facebook.gameObject.SetActive(!shareButton_facebook.gameObject.activeSelf);
            shareButton_airdrop.gameObject.SetActive(!shareButton_airdrop.gameObject.activeSelf);
            shareStructure.gameObject.SetActive(!shareStructure.gameObject.activeSelf);
        }
        else
        {
            CheckForSavingMap(ShareViaFacebook);
        }
    }

    /// <summary>
    /// The enum name of the current step is used as the localization key. Reaching Done hides the
    /// loading panel.
    /// </summary>
    private void UpdateSharingProcess()
    {
        loadingStatus.text = Localization.instance.Get(sbFBServerManager.Instance.GetCurrentProcessStep().ToString());
		if (sbFBServerManager.Instance.GetCurrentProcessStep() == sbFBServerManager.ProcessStep.Done)
            HideShareLoading();
    }

    /// <summary>
    /// The callback is subscribed before the branch. On the warning path, nothing calls it here; it
    /// is left for levelSaved to run after OnSaveAndQuit saves. On the other path it is called at
    /// once, and the subscription stays until that callback's own OnCancel removes it.
    /// </summary>
    void CheckForSavingMap(Action callback) {
		_currentPopupState = PopupState.SAVE_SHARE_WARNING;
        sbEditorData.levelSaved += callback;
        Debug.Log("OnShowShare A");
        if (sbEditorData.Instance.isDirty && sbGameData.Instance.isEditorUnlocked)
        {
            Debug.Log("OnShowShare B");
            levelName.gameObject.SetActive(false);
            mainGoal.gameObject.SetActive(false);
            bonusGoal.gameObject.SetActive(false);
            labelWarning.GetComponent<UILocalize>().key = "editor_level_saved_and_shared";
            labelWarning.gameObject.SetActive(true);
            buttonBuilder.SetActive(false);
            buttonCancel.SetActive(true);
            buttonRestart.SetActive(false);
            buttonQuit.SetActive(false);
            buttonSaveYes.SetActive(true);
            buttonSaveNo.SetActive(true);
            buttonShare.SetActive(false);
            shareButton_airdrop.gameObject.SetActive(false);
            shareButton_facebook.gameObject.SetActive(false);
            shareStructure.gameObject.SetActive(false);
        }
        else
        {
            Debug.Log("OnShowShare C");
            callback();
        }
    }
	
	/// <summary>
	/// _content and _buttons are inherited from sbPopup; they are hidden so that only the loading
	/// panel shows while sharing.
	/// </summary>
	public void ShowShareLoading() {
		loading.SetActive(true);
		_content.SetActive(false);
		_buttons.SetActive(false);
	}

	/// <summary>
	/// Unsubscribes from both events before restoring the view. It can be reached through
	/// ProcessEnded and also through the Done step, and removing a handler that is already gone
	/// does nothing.
	/// </summary>
	private void HideShareLoading() {
		sbFBServerManager.ProcessEnded -= HideShareLoading;
		sbFBServerManager.ShareStatusUpdated -= UpdateSharingProcess;
		loading.SetActive(false);
		_content.SetActive(true);
		_buttons.SetActive(true);
	}

	/// <summary>
	/// On the quit path it saves, destroys the popup and quits. On the share path it only sets the
	/// status text and saves; the share itself continues through the levelSaved subscription made
	/// in CheckForSavingMap.
	/// </summary>
	void OnSaveAndQuit() {
        Debug.Log("OnSaveAndQuit: " + _currentPopupState);
        switch (_currentPopupState)
        {
            case PopupState.SAVE_QUIT_WARNING:
                sbEditorData.Instance.SaveCurrentMapProgress();
                Destroy(gameObject);
                SingletonMonoBehaviour<sbHUDEditorPlayMode>.Instance.OnQuit();
                break;
            case PopupState.SAVE_SHARE_WARNING:
                loadingStatus.text = Localization.instance.Get("SAVING_PUZZLE");
                sbEditorData.Instance.SaveCurrentMapProgress();                
                break;
        }

    }
	
	/// <summary>
	/// On the quit path, progress is deleted before quitting. On the share path, declining to save
	/// returns to the result view through OnCancel, which also detaches the pending share callback,
	/// so nothing is shared.
	/// </summary>
	void OnQuitWithoutSaving() {
        Debug.Log("OnQuitWithoutSaving: "+_currentPopupState);
        switch (_currentPopupState)
        {
            case PopupState.SAVE_QUIT_WARNING:
                sbEditorData.Instance.DeleteCurrentMapProgress();
                Destroy(gameObject);
                SingletonMonoBehaviour<sbHUDEditorPlayMode>.Instance.OnQuit();
                break;
            case PopupState.SAVE_SHARE_WARNING:
                OnCancel();
                break;
        }
    }
	
	/// <summary>
	/// The popup is destroyed and music restored only when the HUD reports that the restart
	/// happened; the string is passed through to OnRestart.
	/// </summary>
	void OnRestart() {
		bool restarted = SingletonMonoBehaviour<sbHUDEditorPlayMode>.Instance.OnRestart("ctn:globlins:game win");
		if (restarted) {
			Destroy(gameObject);
			SingletonMonoBehaviour<sbSoundManager>.Instance.SetMusicVolume(1);
		}
	}

    /// <summary>
    /// Sets both share buttons and their frame to the same visibility, unlike OnShowShare, which
    /// toggles each one.
    /// </summary>
    void ShowShareOptions(bool value)
    {
        shareButton_facebook.gameObject.SetActive(value);
        shareButton_airdrop.gameObject.SetActive(value);
        shareStructure.gameObject.SetActive(value);
    }

    void ShareViaAirDropButton()
    {
        CheckForSavingMap(ShareViaAirDrop);
    }

    /// <summary>
    /// OnCancel runs first to restore the view and detach from levelSaved. The file name pads the
    /// map id to two digits, so id 7 gives "SavedMap07".
    /// </summary>
    void ShareViaAirDrop()
    {
        OnCancel();
        if (AirDropManager.IsAirDropAvailable())
        {
            AirDropManager.AirDropShare("SavedMap" + sbEditorData.Instance.GetEditorMapIdByIndex(sbEditorData.Instance.GetCurrenMapIndex()).ToString("D2"), "xml", "Globlins Puzzle", "glb");
        }
    }

    void ShareViaFacebookButton()
    {
        CheckForSavingMap(ShareViaFacebook);
    }

    /// <summary>
    /// Handlers are attached before InitializeShareProcess, so status events raised during that
    /// call are not missed.
    /// </summary>
    void ShareViaFacebook()
    {
        OnCancel();
        ShowShareLoading();
        sbFBServerManager.ProcessEnded += HideShareLoading;
        sbFBServerManager.ShareStatusUpdated += UpdateSharingProcess;
        sbFBServerManager.Instance.InitializeShareProcess();
    }

    /// <summary>
    /// Closing this popup through the base close hook does nothing.
    /// </summary>
    public override void OnClose()
    {
    }
}
