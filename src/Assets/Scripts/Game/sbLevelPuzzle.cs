/*
 * Runs a single-board puzzle level: loads its board file, reads a bonus goal, tracks the best
 * combo count across bursts, and on completion awards 2 stars if the bonus goal was met, otherwise
 * 1.
 */
using System;
using System.Xml;
using UnityEngine;

[ExecuteInEditMode]
public class sbLevelPuzzle : sbLevel {
	
	public enum Goal {
		clearAll	= 0,
		ammo		= 1,
		bubbles		= 2,
		combo		= 3,
		none		= 4,
	};

	public Goal bonusGoal = Goal.none;
	public string customGoalText;
	public int bonusValue = 0;
	
	public static new sbLevelPuzzle Instance {
		get { return (sbLevelPuzzle)sbLevel.Instance; }
	}
	
	public override LevelType levelType { 
		get { return LevelType.puzzle; }
	}
	
	int _comboMax = 0;
	
	public override void LoadFromXml(XmlNode levelNode) {
		base.LoadFromXml(levelNode);
		LoadLevel(sbTools.LoadTextAsset("Levels/" + levelNode.Attributes.GetNamedItem("file").Value));		
	}
	
	public override void LoadLevel(string levelData) {
		base.LoadLevel(levelData);
		
		// The bonusGoal attribute must match a Goal member name exactly, such as "combo", or
		// Enum.Parse throws.
		bonusGoal = (Goal)Enum.Parse(typeof(Goal), levelXml.Attributes.GetNamedItem("bonusGoal").Value);
		bonusValue = int.Parse(levelXml.Attributes.GetNamedItem("bonusValue").Value);
		
		// The best combo is reset per load so that a reload does not carry a previous attempt's
		// combos.
		_comboMax = 0;
		dropsStart = ammo;
		StartCoroutine(BeginInitialZoom());
	}

	public override void OnBurst(int numOfDrops, sbCell cell){
		base.OnBurst(numOfDrops, cell);
		_comboMax = Mathf.Max(_comboMax, numOfCombos);
	}

	public bool HasAccomplishedBonusGoal() {
		// With Goal.none, no case runs, so ret stays true and the level always gets 2 stars.
		bool ret = true;
		switch(bonusGoal) {
			case Goal.clearAll:
				foreach(sbCell cell in cells) {
					if(cell.type == sbCell.Type.bubble && ((sbBubble)cell).bubbleSize > 0) ret = false;
				}
				break;
			case Goal.ammo:
				ret = ammo >= bonusValue;
				break;
			case Goal.bubbles:
				int numOfBubbles = 0;
				foreach(sbCell cell in cells) {
					if(cell.type == sbCell.Type.bubble && ((sbBubble)cell).bubbleSize > 0) numOfBubbles++;					
				}
				// The number of bubbles left must match exactly: with bonusValue 3, both two and
				// four remaining bubbles fail.
				ret = numOfBubbles == bonusValue;
				break;
			case Goal.combo:
				ret = _comboMax >= bonusValue;
				break;
		}
		
		return ret;
	}
	
	public override void OnLevelComplete() {
		if(sbMainController.Instance.isLoading) return;
		
		levelStatus = LevelStatus.completed;
		
		isIdle = false;
		
		int numOfStars = HasAccomplishedBonusGoal() ? 2 : 1;
		
		sbHUDController.Instance.OnComplete(numOfStars);		
	}	
	
	protected override void HandleZoomOut() {
		sbHudGlobliciousTextAnimator globlicious = sbHUDController.Instance.GetComponent<sbHudGlobliciousTextAnimator>();
		globlicious.SetTextColor(currentLevelBubbleColor);
		globlicious.StartAnimation();
	}
}
