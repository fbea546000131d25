/*
 * Drives the game through its scripted tutorials from start to finish. Each test sets player
 * preferences or loads a level, then feeds click, key and wait commands through Run. It then
 * checks which localized tutorial text shows, whether the pointing hand is present, and the
 * creature sizes, ammo, stage and time scale. The helpers read the live scene by object path, so
 * they depend on the tutorial prefab's hierarchy and on cell names such as 01x03. The waits are
 * fixed numbers of seconds, so each check assumes the animation before it has finished.
 */
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

/// The in-level tutorials of the training world and of the boss level, and the menus' tutorials.
public class TutorialTests : GameTest
{
	/// <summary>
	/// Say gives null when no popup text exists, which lets a test assert that a popup has closed.
	/// </summary>
	static string Say { get { GameObject t = Host.Find("Tutorial(Clone)/PopUp/HeadFrame/Frame/Text"); return t == null ? null : t.GetComponent<UILabel>().text; } }
	/// <summary>
	/// Comparing against the localized string, not literal text, keeps the tests independent of the
	/// language in use.
	/// </summary>
	static void Says(string key) { Assert.Equal(Localization.instance.Get(key), Say); }
	static bool Hand { get { return Host.Find("Tutorial(Clone)/Hand") != null; } }
	/// <summary>
	/// The named cell must exist and carry an sbBubble, or the lookup fails before any size is
	/// read.
	/// </summary>
	static int Size(string cell) { return Host.Find(cell).GetComponent<sbBubble>().bubbleSize; }
	static int Stage { get { return sbLevelSurvival.Instance.stageId; } }

	/// A returning player who starts a level as the level map does, its first stages left out.
	void Play(int world, int level, int skipStages = 0)
	{
		StartReturningPlayer();
		sbGameData data = sbGameData.Instance;
		XmlNode node = data.worldInfo[world].xmlNode.ChildNodes.Item(level);
		// Removes the first child node once per skipped stage before loading, so Play(0, 0, 7)
		// removes seven children and the level opens at what was its eighth.
		for (int i = 0; i < skipStages; i++) node.RemoveChild(node.FirstChild);
		data.currentWorldId = world;
		data.currentLevelId = level;
		// The level name is one-based while the id is zero-based, so level 1 gives "2".
		data.currentLevelName = (level + 1).ToString();
		sbMainController.Instance.LoadLevel();
		// Gives the level time to load before the test reads the scene.
		Run("wait 8");
	}

	[Fact]
	public void TrainingTeachesTappingGrowingTheTankCombosScoreAndCoins()
	{
		PlayerPrefs.SetInt("hasAgeBeenAsked", 1);	// a fresh start: the training level starts at once
		PlayerPrefs.SetInt("userAge", 30);
		Host.Boot();
		Host.Wait(12);
		Says("tuto_first8_01");
		// The tank HUD stays hidden until the tank tutorial, where it is checked as shown.
		Assert.False(sbHUDTank.Instance.gameObject.activeSelf);
		Run("click Tutorial(Clone)", "wait 0.5");
		Says("tuto_first8_02");
		Assert.True(Hand);
		Run("click 01x01", "wait 0.5");	// only the creature under the hand takes taps
		Assert.Equal(4, Size("01x01"));
		Run("click 01x03", "wait 6");

		Assert.Equal(2, Stage);
		Says("tuto_storysetup_01");
		Run("click 01x01", "wait 3");
		Says("tuto_storysetup_02");
		Run("click 01x03", "wait 6");

		Says("tuto_storysetup_03");
		Run("click 01x04", "wait 1");
		Says("tuto_grow_01");
		Run("click 01x04", "click 01x04", "click 01x04", "wait 6");

		Assert.Equal(4, Stage);
		Says("tuto_tank_01");
		Assert.True(sbHUDTank.Instance.gameObject.activeSelf);
		Assert.Equal(7, sbLevel.Instance.ammo);
		Run("click Tutorial(Clone)", "wait 0.5");
		Says("tuto_tank_02");
		Run("click 01x03", "wait 4");
		Says("tuto_combo_01");	// paused on the combo
		// A time scale of zero means play is frozen while the combo popup is up; tapping the popup
		// restores it to 1.
		Assert.Equal(0, Time.timeScale);
		Run("click Tutorial(Clone)", "wait 1");
		Assert.Equal(1, Time.timeScale);
		Run("click 02x02", "wait 6");

		Assert.True(Hand);
		Run("click 03x02", "wait 2");
		Says("tuto_combo_01");
		Run("click Tutorial(Clone)", "wait 3", "click 03x01", "wait 6");

		Says("tuto_score_01");
		Run("click Tutorial(Clone)", "click 01x01", "wait 3", "click 01x03", "wait 3");
		Says("tuto_score_02");
		Run("click Tutorial(Clone)", "wait 6");
		Says("tuto_coins_01");
		Run("click Tutorial(Clone)", "click 01x01", "wait 3", "click 01x03", "wait 3");
		Says("tuto_coins_02");
		Run("click Tutorial(Clone)", "wait 6");
		Assert.Equal(8, Stage);
		Says("tuto_undo_01");
	}

	[Fact]
	public void PowerUpTutorialsMakeThemFreeGuideTheTapsAndTheTrainingEnds()
	{
		Play(0, 0, 7);
		Run("click 03x03", "wait 1");	// the bad move, then the free undo
		Says("tuto_undo_02");
		Assert.True(sbPowerUp.undo.isFree);
		Run("click Undo", "wait 4");
		Assert.Equal(3, Size("03x03"));
		Run("click 03x02", "wait 0.5");	// the wrong creature
		Says("tuto_undo_03");
		Assert.Equal(4, Size("03x02"));
		Run("click 03x01", "wait 6");

		Says("tuto_transmute_01");
		Assert.Equal(1, sbLevel.Instance.ammo);
		Run("click Tutorial(Clone)", "wait 0.5", "click Transmute", "wait 0.5");
		Says("tuto_transmute_03");
		Run("click 04x03", "wait 2");
		Assert.Equal(sbBubble.BubbleType.bubbleMulti, Host.Find("04x03").GetComponent<sbBubble>().bubbleType);
		Run("click 03x02", "wait 0.5", "click 04x03", "wait 6");

		Says("tuto_drop_01");
		Run("click Tutorial(Clone)", "wait 0.5");
		Says("tuto_drop_02");
		Run("click Tutorial(Clone)", "wait 0.5", "click ExtraDrop", "wait 0.5", "click 03x03", "wait 1", "click 01x01", "wait 4");
		Run("click 02x04", "wait 0.5");	// a wrong tap, then the right one
		Says("tuto_undo_03");
		Run("click 03x03", "wait 4");
		Assert.Equal(0, Size("03x03"));
		Assert.Equal(10, sbLevel.Instance.ammo);
		// A stored 1 records that the extra drop tutorial has been seen.
		Assert.Equal(1, PlayerPrefs.GetInt("extraDropTutorial"));
		Run("click 02x04", "wait 6");

		Says("tuto_drop_04");
		Run("click Tutorial(Clone)", "wait 0.5");
		Says("tuto_drop_05");
		Run("click Tutorial(Clone)", "wait 0.5", "click 01x01", "wait 6");

		Run("click 04x03", "wait 3");	// a free move, undone
		Says("tuto_undo_02");
		Run("click Undo", "wait 3", "click 06x04", "wait 1", "click 04x04", "wait 0.5", "click 04x03", "wait 8");

		Run("click 01x03", "wait 0.5");	// the moves the stage names
		Says("tuto_undo_03");
		Run("click 01x01", "wait 3", "click 03x03", "wait 6");
		Says("tuto_training_01");
		Run("click Tutorial(Clone)", "click 01x01", "wait 8");
		Assert.Contains("Level Complete!", Run("tree PopupGame(Clone)"));
	}

	[Fact]
	public void BossTutorialsWaitOnTheBossAndHardLevelsWarns()
	{
		Play(2, 1);
		Says("tuto_hardLevels_01");
		Run("click Tutorial(Clone)", "wait 0.5");
		Assert.Null(Say);

		// Keeps the world Play(2, 1) chose and loads its level 3 directly, so no stages are
		// removed and the player is not restarted.
		sbGameData.Instance.currentLevelId = 3;
		sbMainController.Instance.LoadLevel();
		Run("wait 8");
		Says("tuto_boss_01");
		Run("click Tutorial(Clone)", "wait 0.5", "click 03x05", "wait 4");
		Says("tuto_boss_03");	// the boss ate its neighbour
		Assert.Equal(0, Time.timeScale);
		Run("click Tutorial(Clone)", "wait 1", "click 01x03", "wait 3", "click 03x01", "wait 8");

		Assert.Equal(2, Stage);
		// Each of these cells must be under the hand, in this order, before it is tapped.
		foreach (string cell in new[] { "04x08", "06x07", "05x03", "03x04" })
		{
			Assert.True(Hand);
			Run("click " + cell, "wait 3");
		}
		Run("wait 1");
		Says("tuto_boss_08");
		Run("click Tutorial(Clone)", "wait 6");
		// Dismissing the last boss popup moves the game on to the next boss level.
		Assert.Equal("World2/Boss04a", sbLevel.Instance.levelName);
	}

	[Fact]
	public void MenuTutorialsShowOnceAndClose()
	{
		PlayerPrefs.SetInt("worldComplete0", 1);
		PlayerPrefs.SetString("levelTokens1", "2,2,2,2,2,1");
		PlayerPrefs.SetInt("videoSeen1", 1);
		StartReturningPlayer();
		// The amount is a difference, so the balance ends at the cheapest cost: with 120 coins and
		// a cheapest gadget at 100, it adds -20.
		sbGameData.Instance.UpdateCoins(sbGadget.gadgets.Values.Min(g => g.cost) - sbGameData.Instance.userCoins);	// just the cheapest gadget's price
		Run("click ButtonPlay", "wait 4");
		Assert.Contains("Level Editor", Run("tree TutorialEditor(Clone)"));
		// Reopening Play after closing the editor tutorial checks that it is not shown a second
		// time.
		Run("click TutorialEditor(Clone)", "wait 1", "key Escape", "wait 2", "click ButtonPlay", "wait 4");
		Assert.Null(Host.Find("TutorialEditor(Clone)"));

		Run("click World1", "wait 3");
		Assert.Contains("drops from your friends", Run("tree TutorialFacebook(Clone)"));
		Assert.Null(Host.Find("TutorialGadget(Clone)"));
		// The gadget tutorial comes up on World1 only after the Facebook one has been dismissed,
		// and then it too stays closed.
		Run("click TutorialFacebook(Clone)", "wait 1", "key Escape", "wait 3", "click World1", "wait 3");
		Assert.Null(Host.Find("TutorialFacebook(Clone)"));
		Run("click TutorialGadget(Clone)", "wait 1", "key Escape", "wait 3", "click World1", "wait 3");
		Assert.Null(Host.Find("TutorialGadget(Clone)"));
		Assert.Equal(1, PlayerPrefs.GetInt("gadgetTutorial"));
	}
}
