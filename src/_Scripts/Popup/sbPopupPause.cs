/*
 * Shows the pause popup. Start writes the level title, the main and bonus goals for the current
 * level type, and the ammo count. The buttons switch the popup between three views by rewriting
 * the function name each ImageButton calls: the default view, a restart confirmation and a quit
 * confirmation. Each confirmation view shows a warning in place of the goals. OnCancel restores
 * the default view, and OnDisable calls it so the popup reopens there.
 */
using UnityEngine;

public class sbPopupPause : sbPopup
{
	public UILabel levelName;
	public UILabel mainGoal;
	public UILabel bonusGoal;
	public UILabel dropCostLabel;
	public GameObject labelWarning;
	public GameObject buttonCancel;
	public GameObject buttonRestart1;
	public GameObject buttonRestart2;
	public GameObject buttonQuit;
	
	protected override void Start()
	{
		base.Start();
		
		// World ids are shown one-based, so world 0 reads as 1.
		levelName.text = string.Format(Localization.instance.Get("adventure_level"), sbGameData.Instance.currentWorldId + 1, sbGameData.Instance.currentLevelName);
		
		// Both goals start as a bullet and get text appended below. A level that is neither
		// puzzle, boss nor survival keeps only the bullet.
		mainGoal.text = "• ";
		bonusGoal.text = "• ";
		
		if(sbLevel.Instance is sbLevelPuzzle) {
			mainGoal.text += Localization.instance.Get("adventure_goal_puzzle");
			
			// The key is built from the bonus goal's enum value plus one, padded to two digits; a
			// goal with value 2 gives "adventure_secondGoal03".
			string secondGoalKey = "adventure_secondGoal" + ((int)sbLevelPuzzle.Instance.bonusGoal + 1).ToString("D2");
			
			if(sbLevelPuzzle.Instance.bonusGoal == sbLevelPuzzle.Goal.ammo || sbLevelPuzzle.Instance.bonusGoal == sbLevelPuzzle.Goal.bubbles) {
				// Ammo and bubble goals use a singular text for a value of 1 and a plural format
				// string, filled with the value, for anything else.
				if(sbLevelPuzzle.Instance.bonusValue == 1) {
					bonusGoal.text += Localization.instance.Get(secondGoalKey + "_1");
				}else {
					bonusGoal.text += string.Format(Localization.instance.Get(secondGoalKey + "_2"), sbLevelPuzzle.Instance.bonusValue);
				}
			}else if(sbLevelPuzzle.Instance.bonusGoal == sbLevelPuzzle.Goal.combo) {
				bonusGoal.text += string.Format(Localization.instance.Get(secondGoalKey), sbLevelPuzzle.Instance.bonusValue);
			}else {
				bonusGoal.text += Localization.instance.Get(secondGoalKey);
			}
		}else if(sbLevel.Instance is sbLevelBoss) {
			mainGoal.text += Localization.instance.Get("adventure_goal_boss");
			bonusGoal.text += string.Format(Localization.instance.Get("adventure_secondGoalBoss"), sbLevelBoss.Instance.bossMonsterEatLimit);
		}else if(sbLevel.Instance is sbLevelSurvival) {
			mainGoal.text += string.Format(Localization.instance.Get("adventure_goal_survival"), sbLevelSurvival.Instance.stageCount);
			bonusGoal.text += string.Format(Localization.instance.Get("adventure_goal_bonus_survival"), sbLevelSurvival.Instance.bonusScore.ToString("N0"));
		}
		
		dropCostLabel.text = sbLevel.Instance.maxAmmo.ToString();
	}
	
	public override void OnClose()
	{
		// Closing goes through OnResume instead of the base close.
		OnResume();
	}
	
	private void OnResume()
	{
		// Gives input focus back to the object that had it before the popup opened, then hands
		// control to the HUD pause handler to resume play.
		sbMainController.Instance.selectedObject = _prevReceiver;
		sbHUDController.Instance.OnPauseButtonPressed();
	}
	
	private void OnCancel()
	{
		levelName.gameObject.SetActive(true);
		mainGoal.gameObject.SetActive(true);
		bonusGoal.gameObject.SetActive(true);
		
		labelWarning.SetActive(false);
		buttonCancel.SetActive(true);
		// In this view Cancel resumes the game; the confirmation views rebind it to OnCancel.
		buttonCancel.GetComponent<ImageButton>().functionName = "OnResume";
		buttonRestart1.gameObject.SetActive(true);
		buttonRestart2.gameObject.SetActive(false);
		buttonQuit.SetActive(true);
		buttonQuit.GetComponent<ImageButton>().functionName = "OnShowQuit";
	}
	
	void OnDisable()
	{
		OnCancel();
	}
	
	private void OnShowRestart()
	{
		levelName.gameObject.SetActive(false);
		mainGoal.gameObject.SetActive(false);
		bonusGoal.gameObject.SetActive(false);
		
		labelWarning.SetActive(true);
		buttonCancel.SetActive(true);
		buttonCancel.GetComponent<ImageButton>().functionName = "OnCancel";
		buttonRestart1.gameObject.SetActive(false);
		buttonRestart2.gameObject.SetActive(true);
		buttonQuit.SetActive(false);
	}
	
	private void OnRestart()
	{
		// The tracking string is passed to the HUD as is. The popup hands back to the pause
		// handler only when the HUD reports that the restart went ahead.
		if(sbHUDController.Instance.OnRestart("ctn:globlins:in game")) {
			sbHUDController.Instance.OnPauseButtonPressed();
		}
	}
	
	private void OnShowQuit()
	{
		levelName.gameObject.SetActive(false);
		mainGoal.gameObject.SetActive(false);
		bonusGoal.gameObject.SetActive(false);
		
		labelWarning.SetActive(true);
		buttonCancel.SetActive(true);
		buttonCancel.GetComponent<ImageButton>().functionName = "OnCancel";
		buttonRestart1.gameObject.SetActive(false);
		buttonRestart2.gameObject.SetActive(false);
		buttonQuit.SetActive(true);
		// In this view a second press on quit runs OnQuit instead of showing the warning again.
		buttonQuit.GetComponent<ImageButton>().functionName = "OnQuit";
	}
	
	private void OnQuit()
	{
		// The quit is tracked before the HUD handles it.
		sbTracking.SendLevelQuitEvent();
		sbHUDController.Instance.OnQuit();
	}
}
