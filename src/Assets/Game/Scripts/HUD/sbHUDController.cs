/*
 * Builds the in-game HUD under this object at start, then runs the pause, restart, quit and
 * end-of-level flows for the current level. Pause state lives in one flag that each accepted pause
 * press toggles, and the same flag drives the pause menu's animator. OnComplete, OnOutOfDrops and
 * OnFail first close an open pause popup through that toggle, then create the end popup whose
 * existence marks the level as finished. In the non-free version the drop bank is hidden at start;
 * in the free version it starts visible, is shown on pause and hidden on resume.
 */
using UnityEngine;

public class sbHUDController : SingletonMonoBehaviour<sbHUDController>
{
	public GameObject pausePopup { get; private set; }
	
	private GameObject pauseMenu;
	private GameObject introPopup;
	private GameObject endPopup;
	private GameObject characters;
	private GameObject _dropBank;

	/// <summary>
	/// Flipped only by OnPauseButtonPressed, after OnPause or OnResume has run; it tracks the pause
	/// menu, not the end popup or survival transitions.
	/// </summary>
	private bool _isPauseMenuVisible = false;

	public bool isIntro
	{
		get
		{
			// OnResume destroys the intro popup and clears this reference, which makes isIntro
			// false from then on.
			return (introPopup != null);
		}
	}
	
	public bool isFinished
	{
		get
		{
			return (endPopup != null);
		}
	}
	
	public bool isPaused
	{
		get
		{
			// Counts as paused while the pause menu is open, while any end popup exists (even a
			// hidden one), or while a survival level is transitioning; the type check comes first
			// so sbLevelSurvival.Instance is read only on survival levels.
			return (_isPauseMenuVisible || endPopup != null || ((sbLevel.Instance is sbLevelSurvival) && sbLevelSurvival.Instance.isTransitioning));
		}
	}

	public bool isTransitioning
	{
		get
		{
			return ((sbLevel.Instance is sbLevelSurvival) && sbLevelSurvival.Instance.isTransitioning);
		}
	}
	
	private void Start()
	{
		NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Prefabs/CoinsCounter"));
		_dropBank = NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Prefabs/DropBank"));
		
		NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Game/HUD-Tank"));
		if (sbLevel.Instance is sbLevelBlitz || sbLevel.Instance is sbLevelSurvival)
		{
			NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Game/HUD-Score"));
			NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Game/HUD-PowerUps"));
		}
		pauseMenu = NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Game/HUD-Pause"));
		// Each toggle shows on when its setting is not muted, so the pause options match the saved
		// sound and music state before the menu is first opened.
		pauseMenu.transform.FindChild("Options").FindChild("PauseSoundOn").GetComponent<sbToggleImageButton>().SetToggle(!sbGameData.Instance.isSoundMuted);
		pauseMenu.transform.FindChild("Options").FindChild("PauseMusicOn").GetComponent<sbToggleImageButton>().SetToggle(!sbGameData.Instance.isMusicMuted);
		pausePopup = NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Popups/PopupPause"));

		if (!sbGameData.Instance.isFreeVersion)
		{
			_dropBank.SetActive(false);
		}
		sbMainController.Instance.selectedObject = gameObject;
		
		// Invoke finds the method by its name string one second later, so renaming DrainDropBank
		// stops it from ever running.
		Invoke("DrainDropBank", 1.0f);
	}
	
	/// <summary>
	/// For the free version outside world 0, withdraws a full tank (maxAmmo drops, e.g. 20) from
	/// the bank, then animates the tank filling; the drop bank animation plays only in the free
	/// version.
	/// </summary>
	private void DrainDropBank()
	{
        if (sbGameData.Instance.currentWorldId != 0 && sbGameData.Instance.isFreeVersion)
        {
            // The amount is negated to withdraw; OnRestart checks the bank against the same
            // maxAmmo before allowing a reload.
            sbGameData.Instance.UpdateDropBank(-sbLevel.Instance.maxAmmo, false);
        }

		sbHUDTank.Instance.UpdateAmmo(0.5f);
		if (sbGameData.Instance.isFreeVersion)
		{
			_dropBank.GetComponent<sbDropBank>().TriggerDropBankAnimation();
		}
	}
	
	/// <summary>
	/// Ignored while an active end popup is shown or a survival level is transitioning, so neither
	/// the flag nor the animator changes then; otherwise the branch is chosen from the state before
	/// the press.
	/// </summary>
	public void OnPauseButtonPressed()
	{
		if (endPopup != null && endPopup.activeSelf)
		{
			return;
		}
		else if (sbLevel.Instance is sbLevelSurvival && sbLevelSurvival.Instance.isTransitioning)
		{
			return;
		}
		
		if (_isPauseMenuVisible)
		{
			OnResume();
		}
		else
		{
			OnPause();
		}
		
		// Flipped after OnPause or OnResume so the animator receives the new state; the pause
		// sound plays for both directions.
		_isPauseMenuVisible = !_isPauseMenuVisible;
		pauseMenu.GetComponent<Animator>().SetBool("IsPauseMenuVisible", _isPauseMenuVisible);
		
		NGUITools.PlaySound(sbSoundManager.Instance.GetAudioClip("Game_Pause"));
	}
	
	/// <summary>
	/// Shows the options, hides any tutorial, pauses the level and shows the pause popup; OnResume
	/// undoes each step.
	/// </summary>
	private void OnPause()
	{
		pauseMenu.transform.FindChild("Options").gameObject.SetActive(true);
		
		// Checked for null because a tutorial instance may not exist.
		if (sbTutorial.Instance != null) sbTutorial.Instance.SetActive(false);
		sbLevel.Instance.SetPause(true);		
		pausePopup.SetActive(true);
		if (sbGameData.Instance.isFreeVersion)
		{
			_dropBank.SetActive(true);
		}
	}
	
	/// <summary>
	/// Being public, it can be called directly, but it leaves _isPauseMenuVisible and the animator
	/// untouched; only OnPauseButtonPressed keeps those in step.
	/// </summary>
	public void OnResume()
	{
		pauseMenu.transform.FindChild("Options").gameObject.SetActive(false);

		if (introPopup != null)
		{
			Destroy(introPopup);
			introPopup = null;
		}
		
		pausePopup.SetActive(false);
		
		sbLevel.Instance.SetPause(false);
		
		if (sbTutorial.Instance != null) sbTutorial.Instance.SetActive(true);
		if (sbGameData.Instance.isFreeVersion)
		{
			_dropBank.SetActive(false);
		}
	}
	
	private void OnBackPressed()
	{
		// Back behaves exactly like the pause button, including its end-popup and transition
		// guards.
		OnPauseButtonPressed();
	}
	
	/// <summary>
	/// A restart costs a full tank: with fewer than maxAmmo drops in the bank (e.g. 15 against 20)
	/// the refill popup opens and false is returned; otherwise a restart event tagged with page is
	/// sent, the level reloads and true is returned.
	/// </summary>
	public bool OnRestart(string page)
	{
		if (sbGameData.Instance.dropsInBank < sbLevel.Instance.maxAmmo)
		{
			sbMainController.Instance.OpenRefillPopup();
			NGUITools.PlaySound(sbSoundManager.Instance.GetAudioClip("Select_Negative_voice"));
			return false;
		}
		else
		
		{

			// send a restart level event
			sbTracking.SendLevelRestartEvent(page);
			sbMainController.Instance.LoadLevel();
			
			NGUITools.PlaySound(sbSoundManager.Instance.GetAudioClip("Select_Positive_voice"));

			
			return true;
		}
	}
	
	private void OnBossRestart()
	{
		// Music volume returns to full only when the restart actually went ahead.
		if (OnRestart("ctn:globlins:game lose"))
		{
			sbSoundManager.Instance.SetMusicVolume(1.0f);
		}
	}

	public void OnQuit()
	{
		NGUITools.PlaySound(sbSoundManager.Instance.GetAudioClip("Select_Negative_voice"));
		
		// Time scale goes back to 1 before leaving, so the next scene does not inherit a paused or
		// slowed clock.
		Time.timeScale = 1.0f;
		sbGameData.Instance.SaveStats();
		
		// Blitz goes to the main menu; world 0, a world marked completed (worldCompleted not -1),
		// or world 1 level 5 before the editor tutorial is done go to world selection; every other
		// case goes to level selection.
		if (sbLevel.Instance is sbLevelBlitz) 
		{
			sbMainController.Instance.LoadMenu("MenuMain", true); 
		}
		else if (sbGameData.Instance.currentWorldId == 0) 
		{ 
			sbMainController.Instance.LoadMenu("MenuWorldSelection", true); 
		}
		else if (sbGameData.Instance.worldCompleted != -1) 
		{ 
			sbMainController.Instance.LoadMenu("MenuWorldSelection", true); 
		}
		else if (sbGameData.Instance.currentWorldId == 1 && sbGameData.Instance.currentLevelId == 5 && !sbGameData.Instance.isEditorTutorialCompleted)
		{
			sbMainController.Instance.LoadMenu("MenuWorldSelection", true); 
        }
        else 
        {
            sbMainController.Instance.LoadMenu("MenuLevelSelection", true); 
        }
	}

	private void OnNext()
	{
		// Next leads to the same menu as quitting.
		OnQuit();
	}
	
	public void OnComplete(int tokens)
	{
		// Closing pause through the toggle keeps the flag, animator and level pause state
		// consistent before the end popup appears.
		if (pausePopup.activeSelf)
		{
			OnPauseButtonPressed();
		}

		int deltaTokens = sbGameData.Instance.UpdateLevelTokens(tokens);
		// UpdateLevelTokens returns the gain; for an award of 3, a gain of 3 records this level as
		// last completed and a gain of 1 does not. The level name is parsed as an integer, which
		// throws if it is not numeric.
		if (deltaTokens == tokens)
		{
			sbGameData.Instance.lastLevelCompleted = int.Parse(sbGameData.Instance.currentLevelName);
		}
		endPopup = NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Popups/PopupGame"));
		endPopup.GetComponent<sbPopupGameEnd>().Setup(sbPopupGameEnd.Type.complete, deltaTokens);

		// Outside world 0 the remaining ammo goes back into the bank and the tank empties; in
		// world 0 the world is marked complete instead.
		if (sbGameData.Instance.currentWorldId != 0)
		{
			sbGameData.Instance.UpdateDropBank(sbLevel.Instance.ammo, false);
			sbHUDTank.Instance.EmptyTank(0.5f);
		}
		else
		{
            sbGameData.Instance.CompleteWorld(sbGameData.Instance.currentWorldId);
        }

		sbTracking.SendLevelWinEvent();
		
		PlayHavenManager.Instance.ContentRequest("game_levelwin");
	}
	
	public void OnOutOfDrops()
	{
		if (pausePopup.activeSelf)
		{
			OnPauseButtonPressed();
		}
		// Assigning endPopup makes isFinished and isPaused true and blocks further pause presses
		// while it is active.
		endPopup = NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Popups/PopupGameOutOfDrops"));
	}
	
	public void OnFail()
	{
		if (pausePopup.activeSelf)
		{
			OnPauseButtonPressed();
		}
		// Same sequence as OnOutOfDrops, with the boss-failure popup.
		endPopup = NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Popups/PopupGameBossFailed"));
	}
	
	public void LaunchComboAnim(sbCell cell)
	{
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
