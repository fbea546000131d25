/*
 * Drives the pause popup during editor play mode. Start fills the labels and sets Builder
 * visibility, and OnDisable resets the warning view. Quit shows a save warning only when the map
 * is dirty and the editor is unlocked; after saving or discarding, it quits through
 * sbHUDEditorPlayMode. Closing resumes play by restoring the selected object and toggling pause.
 */
using UnityEngine;

public class sbPopupEditorPause : sbPopup {
	public UILabel levelName;
	public UILabel mainGoal;
	public UILabel bonusGoal;
    public GameObject labelWarning;
    public GameObject buttonCancel;
    public GameObject buttonBack;
    public GameObject buttonRestart;
    public GameObject buttonBuilder;
    public GameObject buttonQuit;
    public GameObject buttonSaveYes;
    public GameObject buttonSaveNo;
	
	/// <summary>
	/// Start runs once per instance, so the labels show the map data from when the popup was first
	/// created, not from later openings.
	/// </summary>
	protected override void Start() {
		base.Start();
        // The Builder button follows the same rule as the game-end popup: the level's Facebook id
        // is empty or matches the user's, and the editor is unlocked.
        bool _userOwnsTheLevel = sbEditorData.Instance.GetFacebookIdByIndex(sbEditorData.Instance.GetCurrenMapIndex()) == sbGameData.Instance.userFacebookId
                                 || sbEditorData.Instance.GetFacebookIdByIndex(sbEditorData.Instance.GetCurrenMapIndex()) == string.Empty;
        bool buttonBuilderActive = _userOwnsTheLevel && sbGameData.Instance.isEditorUnlocked;
        buttonBuilder.SetActive(buttonBuilderActive);

		int currentMapId = sbEditorData.Instance.currentLevelId;
		levelName.text = string.Format(Localization.instance.Get("editor_level_name_prefix"), currentMapId.ToString("D2"));
		if (sbEditorData.Instance.GetCurrentMapScore() > 0) {
			mainGoal.text = string.Format(Localization.instance.Get("editor_tank_size"), sbEditorData.Instance.GetCurrentMapTankAmmo());
			bonusGoal.text = string.Format(Localization.instance.Get("editor_best_score"), sbEditorData.Instance.GetCurrentMapScore());
		}
		else {
			mainGoal.text = Localization.instance.Get("editor_incomplete_message");
			bonusGoal.text = Localization.instance.Get("editor_win_to_complete");
		}
	}

	void OnResume() {
		SingletonMonoBehaviour<sbMainController>.Instance.selectedObject = _prevReceiver;
        SingletonMonoBehaviour<sbHUDEditorPlayMode>.Instance.OnPauseButtonPressed();
	}

    /// <summary>
    /// Recomputes Builder visibility rather than simply re-showing it, so a user who does not own
    /// the level never gets it back after a cancelled warning.
    /// </summary>
    void OnCancel()
    {
        bool _userOwnsTheLevel = sbEditorData.Instance.GetFacebookIdByIndex(sbEditorData.Instance.GetCurrenMapIndex()) == sbGameData.Instance.userFacebookId
                                 || sbEditorData.Instance.GetFacebookIdByIndex(sbEditorData.Instance.GetCurrenMapIndex()) == string.Empty;
        bool buttonBuilderActive = _userOwnsTheLevel && sbGameData.Instance.isEditorUnlocked;

        levelName.gameObject.SetActive(true);
        mainGoal.gameObject.SetActive(true);
        bonusGoal.gameObject.SetActive(true);
        labelWarning.SetActive(false);
        buttonBuilder.SetActive(buttonBuilderActive);
        buttonCancel.SetActive(false);
        buttonBack.SetActive(true);
        buttonRestart.gameObject.SetActive(true);
        buttonQuit.SetActive(true);
        buttonSaveYes.SetActive(false);
        buttonSaveNo.SetActive(false);
    }

    /// <summary>
    /// Unlike the game-end popup, this does not destroy itself before returning to the builder.
    /// </summary>
    void OnBuilder()
    {
        SingletonMonoBehaviour<sbHUDEditorPlayMode>.Instance.OnReturn();
    }

	void OnDisable() {
		OnCancel();
	}
	
	/// <summary>
	/// The pause toggle runs only when the HUD reports a successful restart; a refused restart
	/// leaves the popup open.
	/// </summary>
	void OnRestart() {
        bool restarted = SingletonMonoBehaviour<sbHUDEditorPlayMode>.Instance.OnRestart("ctn:globlins:in game");
		if (restarted) {
			// Close pause window.
			SingletonMonoBehaviour<sbHUDEditorPlayMode>.Instance.OnPauseButtonPressed();
		}
	}

	/// <summary>
	/// With a clean map or a locked editor, no warning is shown and progress is discarded straight
	/// away.
	/// </summary>
	void OnShowQuit() {
		if (sbEditorData.Instance.isDirty && sbGameData.Instance.isEditorUnlocked) 
        {
			levelName.gameObject.SetActive(false);
			mainGoal.gameObject.SetActive(false);
			bonusGoal.gameObject.SetActive(false);
			labelWarning.SetActive(true);
            buttonBuilder.gameObject.SetActive(false);
            buttonCancel.SetActive(true);
			buttonBack.SetActive(false);
			buttonRestart.gameObject.SetActive(false);
			buttonQuit.SetActive(false);
			buttonSaveYes.SetActive(true);
			buttonSaveNo.SetActive(true);
		}
		else {
			OnQuitWithoutSaving();
		}
	}
	
	void OnSaveAndQuit() {
		sbEditorData.Instance.SaveCurrentMapProgress();
		SingletonMonoBehaviour<sbHUDEditorPlayMode>.Instance.OnQuit();
	}
	
	void OnQuitWithoutSaving() {
		sbEditorData.Instance.DeleteCurrentMapProgress();
		SingletonMonoBehaviour<sbHUDEditorPlayMode>.Instance.OnQuit();
	}
	
	public override void OnClose() {
		OnResume();
	}
}
