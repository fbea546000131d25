/*
 * Walks the profile, settings, CN menu, credits and Blitz screens opened from the main menu. Tests
 * click and press keys, read the scene through tree dumps, and check the game singletons and Log.
 * Main anchors the first click to the main menu; later clicks use short names once their screen is
 * open. Count tallies lines of a tree dump, and Turn plays one Blitz tap and waits until its drops
 * settle.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// The profile, settings, CN menu, credits and Blitz, opened from the main menu.
public class MenusTests : GameTest
{
	/// <summary>
	/// An absolute scene path ending in a slash, so a button name is appended directly.
	/// </summary>
	const string Main = "/UI Root/MainController/MenuMain(Clone)/";

	/// <summary>
	/// Counts lines whose trimmed text starts with the name, so nested entries count too, and so
	/// would any longer name that shares the prefix.
	/// </summary>
	int Count(string tree, string name) { return tree.Split('\n').Count(l => l.Trim().StartsWith(name)); }

	[Fact]
	public void ProfileBuildsTheStatsAndAchievementsSwitchesTabsAndGoesBack()
	{
		StartReturningPlayer();
		// Set after boot so the profile built by the next click shows 42 and 7.
		sbGameData.Instance.statsMonsterBurst = 42;
		sbGameData.Instance.statsBiggestCombo = 7;
		sbGameData.Instance.SetAchievementValue("world1Boss", 1);
		Run("click " + Main + "ButtonProfile", "wait 3");
		string stats = Run("tree TextPanel");
		Assert.Contains("Creatures burst\"\n  StatsText(Clone) \"42\"", stats.Replace("\r", ""));
		Assert.Contains("Biggest combo\"\n  StatsText(Clone) \"7\"", stats.Replace("\r", ""));
		Assert.Contains("StatsTitle(Clone) \"Adventure\"", stats);

		Run("click ButtonAchievements");
		string list = Run("tree Achievements");
		Assert.Equal(16, Count(list, "AchievementProfile(Clone)"));
		Assert.Equal(15, Count(list, "Reward \""));	// a complete one hides its reward
		Assert.Contains("Title \"Boss Buster I\"", list);
		Assert.Null(Host.Find("TextPanel"));
		Run("click ButtonRewards");
		Assert.Contains("Complete achievements to earn coins.", Run("tree Panels"));
		Run("click ButtonStats");
		Assert.NotNull(Host.Find("TextPanel"));

		Run("key Escape", "wait 2");
		Assert.NotNull(Host.Find("MenuMain(Clone)"));
		Assert.Null(Host.Find("MenuProfile(Clone)"));
	}

	/// <summary>
	/// Muting unloads voice clips and mutes the audio source. The language row moves from English
	/// to French and relabels every row. The Facebook row logs in and out, and an age of 10 removes
	/// the row.
	/// </summary>
	[Fact]
	public void SettingsSaveSoundAndMusicCycleTheLanguageLogInAndHideFacebookForAChild()
	{
		StartReturningPlayer();
		Run("click " + Main + "ButtonCN", "wait 2", "click ButtonSettings", "wait 2");
		Assert.Contains("Value \"On\"", Run("tree Sound"));
		Run("click Sound", "click Music");
		Assert.True(sbGameData.Instance.isSoundMuted);
		Assert.Null(sbSoundManager.Instance.GetAudioClip("Select_Positive_voice"));
		Assert.True(sbSoundManager.Instance.GetComponent<AudioSource>().mute);
		Assert.Contains("Value \"Off\"", Run("tree Music"));

		Run("click Language");
		Assert.Equal("French", sbGameData.Instance.language);
		string rows = Run("tree Rows");
		Assert.Contains("Label \"Langue\"", rows);
		Assert.Contains("Value \"Français\"", rows);
		Assert.Contains("Value \"Non\"", rows);

		Run("click Facebook", "wait 1");
		Assert.True(FacebookCombo.isSessionValid());
		Assert.Contains("Value \"Déconnexion\"", Run("tree Facebook"));
		Run("click Facebook");
		Assert.False(FacebookCombo.isSessionValid());

		// Answering 10 to the age question makes the player too young, so the Facebook row
		// disappears.
		Run("click PlayerInfo", "answer 10", "wait 1");
		Assert.Null(Host.Find("Facebook"));
		Run("click ButtonClose", "wait 2");
		Assert.NotNull(Host.Find("MenuCN(Clone)"));
	}

	/// <summary>
	/// Without game services, the achievements button is absent; each link button either opens a
	/// URL or asks for an ad placement, and both are checked in Log.
	/// </summary>
	[Fact]
	public void CNMenuOpensTheLinksHidesAchievementsWithoutGameServicesAndCloses()
	{
		StartReturningPlayer();
		Run("click " + Main + "ButtonCN", "wait 2");
		Assert.Null(Host.Find("ButtonAchievements"));
		Run("click ButtonRate", "click ButtonMoreGames", "click ButtonPrivacyPolicy", "click ButtonTermsOfUse");
		Assert.Contains("OpenURL: market://details", Log);
		Assert.Contains("PlayHaven: no content for game_moregames", Log);
		Assert.Contains("OpenURL: http://www.publisher.example/legal/privacy/mobile.html", Log);
		Assert.Contains("OpenURL: http://www.publisher.example/legal/termsofuse.html", Log);
		Run("click ButtonClose", "wait 2");
		Assert.NotNull(Host.Find("MenuMain(Clone)"));
	}

	/// <summary>
	/// The version label ends with the user group, and the logos come first. About 1.5 seconds
	/// later the names appear with eight titles. Their y position rises by more than 10 units
	/// within one second, proving they scroll.
	/// </summary>
	[Fact]
	public void CreditsShowTheVersionAndLogosThenScrollTheNamesFromTheXml()
	{
		StartReturningPlayer();
		Run("click " + Main + "ButtonCN", "wait 2", "click ButtonCredits", "wait 1");
		Assert.Equal("1.4.0-" + sbGameData.Instance.userGroup, Host.Find("BundleVersion").GetComponent<UILabel>().text);
		Assert.NotNull(Host.Find("Logos"));
		Assert.Null(Host.Find("Names"));
		Run("wait 1.5");
		string names = Run("tree Names");
		Assert.Equal(8, Count(names, "CreditTitle(Clone)"));
		Assert.Contains("CreditName(Clone) \"Julie Tremblay\"", names);
		Assert.Contains("CreditHLogo(Clone)", names);
		float y = Host.Find("Names").transform.localPosition.y;
		Run("wait 1");
		Assert.True(Host.Find("Names").transform.localPosition.y > y + 10);
		Run("key Escape", "wait 2");
		Assert.NotNull(Host.Find("MenuCN(Clone)"));
	}

	/// Taps the biggest creature and waits for its drops to land; tops the tank up first when asked.
	void Turn(sbLevelBlitz blitz, bool topUp)
	{
		// Topping up keeps the tank from running dry while the first board is cleared.
		if (topUp) blitz.ammo = blitz.maxAmmo;
		// Sorting by negative size puts the biggest creature first; First throws if no creature
		// has a size above zero, so callers loop only while targets remain.
		sbBubble pick = blitz.cells.OfType<sbBubble>().Where(b => b.bubbleSize > 0).OrderBy(b => -b.bubbleSize).First();
		Run("click " + Host.PathOf(pick.gameObject));
		// Waits at least once, then keeps waiting while any drop is in flight, so the next turn
		// sees a settled board.
		do Run("wait 0.5"); while (sbDrop.activeDrops.Count > 0);
	}

	/// <summary>
	/// With creatureUpgrade and extraDrops enabled, Blitz deals 28 creatures including one double
	/// of the first part colour and 10 drops. Clearing a board gives 1000 points and three drops
	/// and deals a fresh 28-target board.
	/// </summary>
	[Fact]
	public void BlitzDealsRandomBoardsWithTheGadgetsScoresANewBoardPerClearedOneAndEndsWithoutDrops()
	{
		StartReturningPlayer();
		// Enabled after boot but before Blitz opens, so the first board and its rewards already
		// use both gadgets.
		sbGadget.gadgets[sbGadget.Type.creatureUpgrade].SetState(sbGadget.State.enabled);
		sbGadget.gadgets[sbGadget.Type.extraDrops].SetState(sbGadget.State.enabled);
		Run("click " + Main + "ButtonBlitz", "wait 4");
		sbLevelBlitz blitz = (sbLevelBlitz)sbLevel.Instance;
		sbBubble[] creatures = blitz.cells.OfType<sbBubble>().ToArray();
		Assert.Equal(28, creatures.Length);
		Assert.Equal(28, blitz.numOfTargets);
		sbBubble twin = creatures.Single(b => b.bubbleType == sbBubble.BubbleType.bubbleDouble);
		Assert.Equal(sbBubbleColor.Instance.partColors[0].doubleColor, twin.bubbleParts.parts[0].color);
		Assert.Equal(10, blitz.ammo);

		// A player with drops to spare clears the first board: +1000, one drop and the gadget's two, a new board
		while (blitz.numOfTargets > 0) Turn(blitz, true);
		// Captured once the board is empty; the 1.5-second wait then lets the next board be dealt
		// and the rewards land.
		int ammo = blitz.ammo, score = blitz.score;
		Run("wait 1.5");
		Assert.Equal(1, blitz.level);
		Assert.Equal(score + 1000, blitz.score);
		Assert.Equal(ammo + 3, blitz.ammo);
		Assert.Equal(ammo + 3 + "", sbHUDTank.Instance.dropsLabel.text);
		Assert.Equal(28, blitz.numOfTargets);
		Assert.Equal(28, blitz.maxNumOfTargets);
		// Commas are stripped because the score label shows group separators.
		Assert.Contains(score + 1000 + "", Run("wait 1", "tree HUD-Score(Clone)").Replace(",", ""));

		// The second board is played until the drops run out: then taps do nothing
		while (blitz.ammo > 0 && blitz.numOfTargets > 0) Turn(blitz, false);
		// The second board may be cleared before the drops run out; only when drops hit zero with
		// targets left is the no-effect tap checked.
		if (blitz.ammo == 0 && blitz.numOfTargets > 0)
		{
			int left = blitz.numOfTargets;
			Turn(blitz, false);
			Assert.Equal(left, blitz.numOfTargets);
		}
		Run("click ButtonPause", "wait 1", "click ButtonQuit", "click ButtonQuit", "wait 3");
		Assert.NotNull(Host.Find("MenuMain(Clone)"));
		Assert.DoesNotContain("Exception", Log);
	}
}
