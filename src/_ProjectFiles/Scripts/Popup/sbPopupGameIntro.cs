/*
 * Before a level starts, reads that level's XML entry to show its title, main goal, bonus goal and
 * drop cost, and lights one bulb for each token already earned. Playing either sends the player to
 * the refill popup when the bank holds fewer drops than the cost, or destroys this popup and loads
 * the level.
 */
using UnityEngine;
using System;
using System.Xml;

public class sbPopupGameIntro : sbPopup
{
	public UILabel					mainGoalLabel;
	public UILabel					bonusGoalLabel;

	public UILabel					dropCostLabel;

	public Animator					lightBulb1;
	public Animator					lightBulb2;

	private int						_dropCost;

	protected override void Start()
	{
		base.Start();
		
		// The level is chosen by its child index within the current world's XML node. The "ammo"
		// and "bonusValue" attributes must be present and numeric: a missing attribute throws on
		// .Value, and bad text makes int.Parse throw.
		XmlNode level = sbGameData.Instance.worldInfo[sbGameData.Instance.currentWorldId].xmlNode.ChildNodes.Item(sbGameData.Instance.currentLevelId);
		
		string type = level.Attributes.GetNamedItem("type").Value;
		int ammo = int.Parse(level.Attributes.GetNamedItem("ammo").Value);
		// When maxAmmo is absent, the value falls back to ammo. This value becomes the drop cost
		// that OnPlay checks.
		int maxAmmo  = (level.Attributes.GetNamedItem("maxAmmo") != null) ? int.Parse(level.Attributes.GetNamedItem("maxAmmo").Value) : ammo;
		int bonusValue = int.Parse(level.Attributes.GetNamedItem("bonusValue").Value);
		
		_title.text = string.Format(Localization.instance.Get("adventure_level"),
									(sbGameData.Instance.currentWorldId+1),
									sbGameData.Instance.currentLevelName);
		
		
		if(type == "puzzle"){
			mainGoalLabel.gameObject.SetActive(true);
			mainGoalLabel.text = Localization.instance.Get("adventure_goal_puzzle");
			
			// Enum.Parse throws if the bonusGoal attribute is not a member name of the goal enum.
			// The key then uses the goal value plus one, so value 2 gives
			// "adventure_secondGoal03".
			sbLevelPuzzle.Goal goal = (sbLevelPuzzle.Goal)Enum.Parse(typeof(sbLevelPuzzle.Goal), level.Attributes.GetNamedItem("bonusGoal").Value);
			string goalString = "adventure_secondGoal"+((int)goal+1).ToString("D2");
			if(goal == sbLevelPuzzle.Goal.ammo || 
			   goal == sbLevelPuzzle.Goal.bubbles){
				if(bonusValue == 1){
					bonusGoalLabel.text = Localization.instance.Get(goalString + "_1");
				}else{
					bonusGoalLabel.text = string.Format(Localization.instance.Get(goalString + "_2"),bonusValue);
				}
			}else if(goal == sbLevelPuzzle.Goal.combo){
				bonusGoalLabel.text = string.Format(Localization.instance.Get(goalString),bonusValue);
			}else{
				bonusGoalLabel.text = Localization.instance.Get(goalString);
			}
		}else if(type == "survival"){
			mainGoalLabel.gameObject.SetActive(true);
			// The survival goal text gets the number of child nodes under the level element.
			mainGoalLabel.text = string.Format(Localization.instance.Get("adventure_goal_survival"),level.ChildNodes.Count);
			bonusGoalLabel.text = bonusValue.ToString("N0");
		}else if(type == "boss"){
			mainGoalLabel.gameObject.SetActive(true);
			mainGoalLabel.text = Localization.instance.Get("adventure_goal_boss");
			bonusGoalLabel.text = string.Format(Localization.instance.Get("adventure_secondGoalBoss"),level.Attributes.GetNamedItem("bossMonstersEatLimit").Value);
		}

		_dropCost = maxAmmo;
		dropCostLabel.text = _dropCost.ToString();
	}

	/// <summary>
	/// A level with 1 token lights only the first bulb, and 2 or more light both. At 0 neither bulb
	/// is lit.
	/// </summary>
	public override void OnOpen()
	{	
		Debug.Log("Calling function");
		int currentLevelTokens = sbGameData.Instance.worldInfo[sbGameData.Instance.currentWorldId].levelTokens[sbGameData.Instance.currentLevelId];
		
		if(currentLevelTokens > 0){
			lightBulb1.enabled = true;
			lightBulb1.SetTrigger("TurnONBulb");
		}
		
		if(currentLevelTokens > 1){
			lightBulb2.enabled = true;
			lightBulb2.SetTrigger("TurnONBulb");
		}
	}

	/// <summary>
	/// With too few drops, the popup is only deactivated, not destroyed, before the refill popup
	/// opens. Otherwise it is destroyed first, then the level loads and the start event and content
	/// request are sent.
	/// </summary>
	private void OnPlay()
	{
		if(sbGameData.Instance.dropsInBank < _dropCost)
		{
			gameObject.SetActive(false);
			SingletonMonoBehaviour<sbMainController>.Instance.OpenRefillPopup();

			NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Negative_voice"));
		}
		else
		{
			Destroy(gameObject);

			SingletonMonoBehaviour<sbMainController>.Instance.LoadLevel();
			sbTracking.SendLevelStartEvent();

			NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Positive_voice"));
			PlayHavenManager.Instance.ContentRequest("game_levelstart");
		}
	}
}
