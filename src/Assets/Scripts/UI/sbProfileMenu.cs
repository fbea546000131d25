/*
 * Drives the profile screen: Refresh lays out a stats list and one row per achievement, then shows
 * the stats tab, and the tab handlers turn on one panel at a time. Stats rows are stacked downward
 * by a shared cursor, _statsTextPosition, which SetTitle and SetBody move after each label, while
 * _statsBorderSize sets the left indent.
 */
using UnityEngine;

public class sbProfileMenu : MonoBehaviour {
	public enum Tab  { stats, achievements, gadgets, powerUps, rewards };
	
	public GameObject[] buttons;
	public GameObject[] panels;
	public Vector2 statsTitleFontSize;
	public Vector2 statsBodyFontSize;
	
	private GameObject _statsPanel;
	private float _screenHalfWidth;
	private float _statsBorderSize;
	private Vector3 _statsTextPosition;
	
	void Start() {
		// Achievements are set up before Refresh because CreateAchievements reads
		// sbAchievement.achievements.
		sbAchievement.Init();
		Refresh();
		
		// Set the selected object for native input
		SingletonMonoBehaviour<sbMainController>.Instance.selectedObject = gameObject;
	}
	
	public void Refresh() {
		// Half the screen width in layout units: a 1920x1080 screen gives 1920*1024/1080/2, about
		// 910. SetTitle and SetBody read it, so it is set before CreateStats.
		_screenHalfWidth = Screen.width * 1024f / Screen.height / 2f;
		CreateStats();
		CreateAchievements();
		OnStats();
	}
	
	private void CreateStats() {
		_statsPanel = panels[(int) Tab.stats].transform.FindChild("TextPanel").gameObject;
		_statsTextPosition = new Vector3(0, 0, -1);
		
			// Clear the stats panel
		int childCount = _statsPanel.transform.childCount;
		for(int i = 0; i < childCount; ++i) {
			// Child 0 is destroyed on every pass because DestroyImmediate removes it at once and
			// the next child moves to index 0; a deferred Destroy would hit the same child every
			// time.
			DestroyImmediate(_statsPanel.transform.GetChild(0).gameObject);
		}
		
		_statsBorderSize = 32;
		
		// General stats
		SetTitle("stats_general");
		// statsTimePlayed is split into hours, minutes and seconds, each padded to two digits:
		// 3725 gives 01:02:05.
		string time = (sbGameData.Instance.statsTimePlayed / 60 / 60).ToString("D2") + ":" + (sbGameData.Instance.statsTimePlayed / 60 % 60).ToString("D2") + ":" + (sbGameData.Instance.statsTimePlayed % 60).ToString("D2");
		SetBody("stats_time", time);
		SetBody("stats_creature", sbGameData.Instance.statsMonsterBurst);
		_statsBorderSize = 64;	// Indent the creature types
		SetBody("stats_red", sbGameData.Instance.statsRedMonsterBurst);
		SetBody("stats_green", sbGameData.Instance.statsGreenMonsterBurst);
		SetBody("stats_blue", sbGameData.Instance.statsBlueMonsterBurst);
		_statsBorderSize = 32;	// Put the borders back
		SetBody("stats_drops", sbGameData.Instance.statsDropsUsed);
		SetBody("stats_combo", sbGameData.Instance.statsBiggestCombo);
		
		// Adventure mode
		_statsTextPosition.y -= 32;
		SetTitle("stats_adventure");
		SetBody("stats_episode", sbGameData.Instance.GetNumberOfUnlockedEpisodes());
		SetBody("stats_level", sbGameData.Instance.GetNumberOfCompletedLevels());
		SetBody("stats_token", sbGameData.Instance.userTokens);
		SetBody("stats_keys", sbGameData.Instance.GetNumberOfKeys());
		SetBody("stats_hints", sbGameData.Instance.statsHintsUsed);
		_statsTextPosition.y -= 32;
	}
	
	private void SetTitle(string text) {
		_statsTextPosition.x = -_screenHalfWidth + _statsBorderSize;
		UILabel title = NGUITools.AddChild(_statsPanel, Resources.Load("Prefabs/StatsTitle") as GameObject).GetComponent<UILabel>();
		title.text = Localization.instance.Get(text);
		title.transform.localPosition = _statsTextPosition;
		title.transform.localScale = statsTitleFontSize;
		// Moves the cursor down by the title's height scale plus a 5-unit gap, ready for the next
		// row.
		_statsTextPosition.y -= title.transform.localScale.y + 5f;
	}
	
	private void SetBody(string text, int value) {
		SetBody(text, value.ToString());
	}
	
	private void SetBody(string text, string value) {
		_statsTextPosition.x = -_screenHalfWidth + _statsBorderSize;
		UILabel body = NGUITools.AddChild(_statsPanel, Resources.Load("Prefabs/StatsText") as GameObject).GetComponent<UILabel>();
		body.transform.localPosition = _statsTextPosition;
		body.transform.localScale = statsBodyFontSize;
		body.text = Localization.instance.Get(text);
		
		// The value label sits 32 units in from the right edge with a right pivot, so values of
		// any length line up on that edge while the key label stays at the left indent.
		_statsTextPosition.x = _screenHalfWidth - 32;
		body = NGUITools.AddChild(_statsPanel, Resources.Load("Prefabs/StatsText") as GameObject).GetComponent<UILabel>();
		body.pivot = UIWidget.Pivot.Right;
		body.text = value;
		body.transform.localPosition = _statsTextPosition;
		body.transform.localScale = statsBodyFontSize;
		_statsTextPosition.y -= body.transform.localScale.y + 5;
	}
	
	private void CreateAchievements() {
		GameObject achievementProfilePrefab = Resources.Load("Prefabs/AchievementProfile") as GameObject;
		GameObject panel = panels[(int) Tab.achievements].transform.FindChild("Achievements").gameObject;
		
			// Create a AchievementProfile for each Achievement
		foreach(sbAchievement achievement in sbAchievement.achievements.Values) {
			(NGUITools.AddChild(panel, achievementProfilePrefab).GetComponent<sbProfileAchievement>()).Load((int) achievement.type);
		}
		panel.GetComponent<UIGrid>().Reposition();
	}
	
	private void SwitchTab(Tab tabId) {
		for(int i = 0; i < panels.Length; ++i) {
			// Panel indices must follow the Tab order; only the panel at the tab's ordinal stays
			// active and every other panel is turned off.
			panels[i].SetActive((int) tabId == i);
		}
	}
	
	void OnStats() {
		SwitchTab(Tab.stats);
	}
	
	void OnAchievements() {
		SwitchTab(Tab.achievements);
	}
	
	void OnGadgets() {
		SwitchTab(Tab.gadgets);
	}
	
	void OnPowerUps() {
		SwitchTab(Tab.powerUps);
	}
	
	void OnRewards() {
		SwitchTab(Tab.rewards);
	}
	
	void OnBack() {
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Negative_voice"));
		
		SingletonMonoBehaviour<sbMainController>.Instance.LoadMenu("MenuMain",false);
	}
	
	void OnBackPressed() {
		OnBack();
	}
}
