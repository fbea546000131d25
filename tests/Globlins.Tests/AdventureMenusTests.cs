/*
 * Drives the game through scripted clicks, keys and waits to check the adventure's world
 * selection, level map and level intro. Each test seeds PlayerPrefs before the game starts, then
 * reads the scene as a text tree or through its components and checks states, labels and the log.
 * StartInWorldSelection has to run first, and Map and Level only resolve once world 1's map has
 * been opened.
 */
using System;
using UnityEngine;
using Xunit;

/// The adventure's menus: the world selection, a world's level map and the level intro popup.
public class AdventureMenusTests : GameTest
{
	/// <summary>
	/// Path of world 1's level buttons; it contains World1(Clone), so it resolves only while that
	/// world's map is open.
	/// </summary>
	const string Map = "/UI Root/MainController/MenuLevelSelection(Clone)/World1(Clone)/Levels/";

	/// A returning player who has finished world 0 and won world 1's first two levels, on the world selection.
	void StartInWorldSelection(string levelTokens1)
	{
		PlayerPrefs.SetInt("worldComplete0", 1);
		PlayerPrefs.SetString("levelTokens1", levelTokens1);
		PlayerPrefs.SetInt("videoSeen1", 1);
		PlayerPrefs.SetInt("editorTutorial", 1);
		PlayerPrefs.SetInt("facebookTutorial", 1);
		StartReturningPlayer();
		Run("click ButtonPlay", "wait 2");
	}

	/// <summary>
	/// i is the 1-based position in the levelTokens list: with "2,1", Level(2) is the entry worth 1
	/// token, so it shows one bulb on and one off.
	/// </summary>
	sbLevelButton Level(int i) { return Host.Find(Map + "Level" + i + "/LevelButton(Clone)").GetComponent<sbLevelButton>(); }

	[Fact]
	public void WorldSelectionAnimatesTheWorldJustCompletedShowsStatesAndOpensWorlds()
	{
		// worldComplete1 together with worldCompleted 1 marks world 1 as just finished, so the
		// selection plays its completion animation; six token entries cover levels 1 to 6.
		PlayerPrefs.SetInt("worldComplete1", 1);
		PlayerPrefs.SetInt("worldCompleted", 1);
		StartInWorldSelection("2,1,2,2,1,2");
		string start = Run("tree Worlds");
		Assert.Contains("LevelEditor {state=0}", start);
		Assert.Contains("Price \"1,000\"", start);
		Assert.Contains("World0 {state=2}", start);
		Assert.Contains("World2 {state=0}", start);
		// After the animation, world 1 shows finished and world 2 open, and the rate prompt is
		// raised; worldCompleted goes back to -1, so the next visit below is an ordinary one, and
		// answer 1 accepts the prompt.
		Run("wait 6");
		string end = Run("tree MenuWorldSelection(Clone)");
		Assert.Contains("World1 {state=2}", end);
		Assert.Contains("World2 {state=1}", end);
		Assert.Contains("Title \"Bubble Bay\"", end);
		Assert.Contains("Tokens \"0/8\"", end);
		Assert.Contains("ALERT Rate Globlins", Log);
		Assert.Equal(-1, sbGameData.Instance.worldCompleted);
		Run("answer 1");
		Assert.Contains("OpenURL: market://", Log);

		Run("key Escape", "wait 2", "click ButtonPlay", "wait 2");	// an ordinary visit: no animation, world 0 open
		string again = Run("tree Worlds");
		Assert.Contains("World0 {state=2}", again);
		Assert.Contains("World2 {state=1}", again);
		Run("click World1", "wait 3");
		Assert.NotNull(Host.Find(Map + "Level6"));
		Run("key Escape", "wait 3", "click World0", "wait 3");
		Assert.True(sbLevel.Instance is sbLevelSurvival);
		Assert.Equal(0, sbGameData.Instance.currentWorldId);
	}

	[Fact]
	public void LevelMapShowsBulbsAndLocksAndUnlocksTheNextLevelAfterAWin()
	{
		// A saved scroll of -600 lies past the map's bounds; after a click on the background the
		// map settles between -270 and -269.
		PlayerPrefs.SetFloat("levelSelectionOffset1", -600f);
		StartInWorldSelection("2,1");
		Run("click World1", "wait 3");
		Assert.Equal(new[] { "levelBulbOn", "levelBulbOff" }, Array.ConvertAll(Level(2).spriteTokens, s => s.spriteName));
		Assert.Equal("levelBase3", Level(2).spriteBase.spriteName);
		Assert.True(Level(4).spriteLock.gameObject.activeSelf);
		Assert.False(Level(3).spriteLock.gameObject.activeSelf);
		Run("click Background", "wait 1");	// the map springs back within its bounds
		Assert.InRange(Host.Find("World1(Clone)").transform.localPosition.x, -270f, -269f);

		Run("click Level3", "wait 1", "click ButtonPlay", "wait 4");
		// The win is raised straight on the HUD with 2 tokens, which makes level 3 the last
		// completed; after that, level 4 is unlocked with a cloud effect, level 5 stays locked and
		// level 3's second bulb is lit.
		sbHUDController.Instance.OnComplete(2);	// the level's win
		Assert.Equal(3, sbGameData.Instance.lastLevelCompleted);
		Run("wait 2", "click ButtonContinue", "wait 3");
		Assert.False(Level(4).spriteLock.gameObject.activeSelf);
		Assert.NotNull(Host.Find(Map + "Level4/LevelButton(Clone)/FX-Cloud(Clone)"));
		Assert.True(Level(5).spriteLock.gameObject.activeSelf);
		Assert.Equal("levelBulbOn", Level(3).spriteTokens[1].spriteName);
	}

	[Fact]
	public void IntroShowsTheGoalsAndPlayOpensTheRefillOrDrainsTheBank()
	{
		PlayerPrefs.SetInt("dropsInBank", 5);
		PlayerPrefs.SetString("lastDropRechargeTime", DateTime.Now.Ticks.ToString());
		StartInWorldSelection("2,1");
		Run("click World1", "wait 3", "click Level2", "wait 1");
		string intro = Run("tree PopupGameIntro(Clone)");
		foreach (string line in new[] { "Title \"Level 2-2\"", "MainGoal \"Burst all the creatures\"", "BonusGoal \"Finish with 2 drops left\"", "DropCost \"10\"" })
			Assert.Contains(line, intro);
		Animator bulb1 = Host.Find("PopupGameIntro(Clone)/Content/Bulb1").GetComponent<Animator>(), bulb2 = Host.Find("PopupGameIntro(Clone)/Content/Bulb2").GetComponent<Animator>();
		Assert.True(bulb1.enabled && bulb1.GetBool("TurnONBulb"));
		Assert.False(bulb2.enabled);

		Run("key Escape", "click Level3", "wait 1", "click ButtonPlay", "wait 1");
		Assert.NotNull(Host.Find("PopupRefillDropBank(Clone)"));
		Assert.Null(Host.Find("PopupGameIntro(Clone)"));
		Run("key Escape", "wait 1");
		Assert.Contains("MainGoal \"Clear 2 stages\"", Run("tree PopupGameIntro(Clone)"));
		// 5 + 45 gives 50 drops; level 3 is a survival level and leaves 38, so starting it takes
		// 12.
		sbGameData.Instance.UpdateDropBank(45, false);
		Run("click ButtonPlay", "wait 4");
		Assert.True(sbLevel.Instance is sbLevelSurvival);
		Assert.Equal(38, sbGameData.Instance.dropsInBank);
	}
}
