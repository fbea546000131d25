/*
 * Builds the level editor's HUD from creation tools, a save bar, the pause menu and an editor
 * popup, and runs its pause and quit flow. Every pause or back press first saves the creation
 * through the save HUD's saver, then toggles a single flag that picks OnPause or OnResume and
 * drives the pause menu animator. Quitting resets time scale, saves stats and returns to world
 * selection.
 */
using UnityEngine;

public class sbHUDEditorController : SingletonMonoBehaviour<sbHUDEditorController>
{
	public GameObject pausePopup { get; private set; }

	private GameObject pauseMenu;
	private GameObject saveHud;

	private bool _isPauseMenuVisible = false;

	private void Start()
	{
		NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Game/HUD-Creation"));
		saveHud = NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Game/HUD-Save"));
		pauseMenu = NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Game/HUD-Pause"));
		pauseMenu.transform.FindChild("Options").FindChild("PauseSoundOn").GetComponent<sbToggleImageButton>().SetToggle(!sbGameData.Instance.isSoundMuted);
		pauseMenu.transform.FindChild("Options").FindChild("PauseMusicOn").GetComponent<sbToggleImageButton>().SetToggle(!sbGameData.Instance.isMusicMuted);
		pausePopup = NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Popups/PopupEditorMenu"));

		sbMainController.Instance.selectedObject = gameObject;
    }

	public void OnPauseButtonPressed()
	{
		// The creation is saved on both pausing and resuming, before any state changes.
		saveHud.GetComponentInChildren<sbCreationSaver>().SaveProgression(false);
		if (_isPauseMenuVisible)
		{
			OnResume();
		}
		else
		{
			OnPause();
		}
		// Flipped after the call so the animator receives the new state.
		_isPauseMenuVisible = !_isPauseMenuVisible;
		pauseMenu.GetComponent<Animator>().SetBool ("IsPauseMenuVisible",_isPauseMenuVisible);
				
		NGUITools.PlaySound(sbSoundManager.Instance.GetAudioClip("Game_Pause"));
   }

	private void OnBackPressed()
	{
		OnPauseButtonPressed();
	}

    private void OnPause()
    {
		pauseMenu.transform.FindChild("Options").gameObject.SetActive(true);
		
		if (sbTutorial.Instance != null) sbTutorial.Instance.SetActive(false);
		sbLevel.Instance.SetPause(true);		
        pausePopup.SetActive(true);
    }

    /// <summary>
    /// Unlike the game HUD, there is no end-popup or transition guard here and no drop bank to
    /// hide.
    /// </summary>
    public void OnResume()
    {
		pauseMenu.transform.FindChild("Options").gameObject.SetActive(false);

        pausePopup.SetActive(false);

        sbLevel.Instance.SetPause(false);
        
        if (sbTutorial.Instance != null) sbTutorial.Instance.SetActive(true);
    }

    public void OnQuit()
    {
        NGUITools.PlaySound(sbSoundManager.Instance.GetAudioClip("Select_Negative_voice"));

		// Time scale is reset so the menu scene does not start paused.
		Time.timeScale = 1.0f;
        sbGameData.Instance.SaveStats();

        // NOTE: going back to the world selection from the menu in editor level
		sbMainController.Instance.LoadMenu("MenuWorldSelection", true);

        // After world selection is requested, the level editor popup is also requested when the
        // editor is unlocked.
        if (sbGameData.Instance.isEditorUnlocked)
        {
            sbMainController.Instance.ShowLevelEditorPopup();
        }
    }
	
	private void ToggleSoundMuting()
	{
		sbGameData.Instance.ToggleSoundMuting();
	}
	
	private void ToggleMusicMuting()
	{
		sbGameData.Instance.ToggleMusicMuting();
	}
}
