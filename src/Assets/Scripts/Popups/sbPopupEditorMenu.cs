/*
 * Drives the editor's pause menu. OnEnable refills the labels each time the menu is shown, and
 * OnDisable resets it to the main view, so a quit warning never carries over to the next opening.
 * Quit asks about saving only when the map data is dirty, and closing resumes by restoring the
 * selected object and toggling pause on sbHUDEditorController.
 */
using UnityEngine;

public class sbPopupEditorMenu : sbPopup {
	public UILabel levelName;
	public UILabel mainGoal;
	public UILabel bonusGoal;
	public GameObject loading;
	public GameObject labelWarning;
	public GameObject buttonCancel;
	public GameObject buttonBack;
	public GameObject buttonQuit;
	public GameObject buttonSaveYes;
	public GameObject buttonSaveNo;
	
	void OnEnable() {
		int currentMapId = sbEditorData.Instance.currentLevelId;
		levelName.text = string.Format(Localization.instance.Get("editor_level_name_prefix"), currentMapId.ToString("D2"));
		// Stats need both a score above zero and a clean sbCreationManager; this is a different
		// dirty flag from the sbEditorData.isDirty that OnShowQuit checks.
		if (sbEditorData.Instance.GetCurrentMapScore() > 0 && !SingletonMonoBehaviour<sbCreationManager>.Instance.IsDirty) {
			mainGoal.text = string.Format(Localization.instance.Get("editor_tank_size"), sbEditorData.Instance.GetCurrentMapTankAmmo());
			bonusGoal.text = string.Format(Localization.instance.Get("editor_best_score"), sbEditorData.Instance.GetCurrentMapScore());
		}
		else {
			mainGoal.text = Localization.instance.Get("editor_incomplete_message");
			bonusGoal.text = Localization.instance.Get("editor_win_to_complete");
		}
	}
	
	/// <summary>
	/// Hands selection back to the receiver that was selected before the popup opened.
	/// </summary>
	void OnResume() {
		SingletonMonoBehaviour<sbMainController>.Instance.selectedObject = _prevReceiver;
		SingletonMonoBehaviour<sbHUDEditorController>.Instance.OnPauseButtonPressed();
	}

	void OnCancel() {
		levelName.gameObject.SetActive(true);
		mainGoal.gameObject.SetActive(true);
		bonusGoal.gameObject.SetActive(true);
		labelWarning.SetActive(false);
		buttonCancel.SetActive(false);
		buttonBack.SetActive(true);
		buttonQuit.SetActive(true);
		buttonSaveYes.SetActive(false);
		buttonSaveNo.SetActive(false);
	}

	void OnDisable() {
		OnCancel();
	}
	
	void OnShowQuit() {
		if (sbEditorData.Instance.isDirty) {
			levelName.gameObject.SetActive(false);
			mainGoal.gameObject.SetActive(false);
			bonusGoal.gameObject.SetActive(false);
			labelWarning.SetActive(true);
			buttonCancel.SetActive(true);
			buttonBack.SetActive(false);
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
		SingletonMonoBehaviour<sbHUDEditorController>.Instance.OnQuit();
	}
	
	/// <summary>
	/// Also called directly from OnShowQuit when nothing is dirty, so quitting a clean map still
	/// deletes progress.
	/// </summary>
	void OnQuitWithoutSaving() {
		sbEditorData.Instance.DeleteCurrentMapProgress();
		SingletonMonoBehaviour<sbHUDEditorController>.Instance.OnQuit();
	}
	
	public override void OnClose() {
		OnResume();
	}
}
