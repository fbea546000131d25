/*
 * Fills one achievement row from the achievement whose type has the given numeric id. The icon
 * follows completion, the name and description come from localization keys built on the type name,
 * and the reward label is shown only while the achievement is incomplete.
 */
using UnityEngine;

public class sbProfileAchievement : MonoBehaviour {
	public UISprite frame;
	public UISprite icon;
	public UILabel title;
	public UILabel description;
	public UILabel reward;
	
	public void Load(int achievementId) {
		sbAchievement achievement = sbAchievement.achievements[(sbAchievement.Type) achievementId];
		
		icon.spriteName = achievement.isComplete ? "achievementComplete" : "achievementIncomplete";
		title.text = Localization.instance.Get("achievement_name_" + achievement.type.ToString());
		description.text = Localization.instance.Get("achievement_desc_" + achievement.type.ToString());
		
		reward.text = achievement.reward + " @";
		reward.gameObject.SetActive(!achievement.isComplete);
	}
}
