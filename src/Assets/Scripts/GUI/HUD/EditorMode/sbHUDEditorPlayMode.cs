/*
 * Builds and runs the HUD for playing a level from the editor. Start creates the tank, score and
 * pause HUD prefabs and the pause popup, then makes this object the main controller's selected
 * object. Pause toggling flips a local flag, animates the pause menu and pauses or resumes the
 * level. The end-of-game handlers close an open pause popup and spawn an end popup, which then
 * blocks further pause input. Return and quit restore normal time scale and save stats before
 * loading another scene.
 */
using UnityEngine;

public class sbHUDEditorPlayMode : SingletonMonoBehaviour<sbHUDEditorPlayMode>
{
	private GameObject pauseMenu;
	private GameObject endPopup;
	private bool _isPauseMenuVisible = false;

	public GameObject pausePopup
	{
		get;
		private set;
	}

	#region Main functions
	private void Start()
	{
		//Create the UI
		NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Game/HUD-Tank"));
		NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Game/HUD-Score"));
		pauseMenu = NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Game/HUD-Pause"));
		// The toggles show "on" when the matching sound or music is not muted, which is why the
		// muted flags are negated.
		pauseMenu.transform.FindChild("Options").FindChild("PauseSoundOn").GetComponent<sbToggleImageButton>().SetToggle(!sbGameData.Instance.isSoundMuted);
		pauseMenu.transform.FindChild("Options").FindChild("PauseMusicOn").GetComponent<sbToggleImageButton>().SetToggle(!sbGameData.Instance.isMusicMuted);
		//Create the popups
		pausePopup = NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Popups/PopupEditorPause"));

		//Show the drops in bank
		Invoke("DrainDropBank", 1.0f);
		
		//To change the inputs communication way
		SingletonMonoBehaviour<sbMainController>.Instance.selectedObject = gameObject;
	}

	/// <summary>
	/// Runs one second after Start and asks the tank HUD to sync its ammo display, using a 0.5
	/// second drop animation.
	/// </summary>
	private void DrainDropBank()
	{
		SingletonMonoBehaviour<sbHUDTank>.Instance.UpdateAmmo(0.5f);
	}

	#endregion

	#region Events
	public void OnPauseButtonPressed()
	{
		if(endPopup != null && endPopup.activeSelf == true)
		{
			//Ignore input when the end game popup is showing
			return;
		}

		if (_isPauseMenuVisible == true)
		{
			OnResume();
		}
		else
		{
			OnPause();
		}
		// The flag is flipped only after OnPause or OnResume has run, and it then drives the
		// Animator bool, so the flag and the menu animation stay in step.
		_isPauseMenuVisible = !_isPauseMenuVisible;
		pauseMenu.GetComponent<Animator>().SetBool("IsPauseMenuVisible", _isPauseMenuVisible);
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Game_Pause"));
	}

	/// <summary>
	/// The back button behaves exactly like the pause button, including being ignored while the end
	/// popup shows.
	/// </summary>
	private void OnBackPressed()
	{
		OnPauseButtonPressed();
	}

	private void OnPause()
	{
		pauseMenu.transform.FindChild("Options").gameObject.SetActive(true);
		if (sbTutorial.Instance != null)
		{
			sbTutorial.Instance.SetActive(false);
		}
		SingletonMonoBehaviour<sbLevel>.Instance.SetPause(true);
		pausePopup.SetActive(true);

	}

	public void OnResume()
	{
		pauseMenu.transform.FindChild("Options").gameObject.SetActive(false);
		pausePopup.SetActive(false);
		SingletonMonoBehaviour<sbLevel>.Instance.SetPause(false);
		if (sbTutorial.Instance != null)
		{
			sbTutorial.Instance.SetActive(true);
		}
	}

	/// <summary>
	/// The page argument is not read; restarting always reloads editor play mode and returns true.
	/// </summary>
	public bool OnRestart(string page)
	{
		SingletonMonoBehaviour<sbMainController>.Instance.LoadEditorPlayMode();
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Positive_voice"));	
		return true;
	}

	public void OnReturn()
	{
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Negative_voice"));
		// Normal time scale is restored before the scene change.
		Time.timeScale = 1.0f;
		sbGameData.Instance.SaveStats();
		SingletonMonoBehaviour<sbMainController>.Instance.LoadLevelEditor();
	}	

	public void OnQuit()
	{
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Negative_voice"));
		Time.timeScale = 1.0f;
		sbGameData.Instance.SaveStats();
		SingletonMonoBehaviour<sbMainController>.Instance.LoadMenu("MenuWorldSelection", true);
		//If it is the first time showing the Level Editor we need to show a
		// page which suggests the player to try the Level Editor Sandbox first
		if (sbGameData.Instance.isEditorUnlocked)
			SingletonMonoBehaviour<sbMainController>.Instance.ShowLevelEditorPopup();
	}

	public void OnComplete()
	{
		// An open pause popup is closed and the level unpaused before the end popup is created.
		if (pausePopup.activeSelf)
		{
			OnResume();
		}
		// OnPauseButtonPressed checks this reference to block input; the same prefab serves both
		// outcomes and is set up as complete here and as fail in OnOutOfDrops.
		endPopup = NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Popups/PopupEditorEndGame"));
		endPopup.GetComponent<sbPopupEditorGameEnd>().Setup(sbPopupEditorGameEnd.Type.complete);
	}

	public void OnOutOfDrops()
	{
		if (pausePopup.activeSelf)
		{
			OnResume();
		}
		endPopup = NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Popups/PopupEditorEndGame"));
		endPopup.GetComponent<sbPopupEditorGameEnd>().Setup(sbPopupEditorGameEnd.Type.fail);

	}

	private void ToggleSoundMuting()
	{
		sbGameData.Instance.ToggleSoundMuting();
	}

	private void ToggleMusicMuting()
	{
		sbGameData.Instance.ToggleMusicMuting();
	}
	#endregion
}
