using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// Puzzle levels: the elements' rules, combos and the one-tap clear, the win and out-of-drops popups, the pause menu.
public class PuzzleTests : GameTest
{
	/// <summary>
	/// The out-of-drops popup's buttons, kept apart from the same-named buttons of other popups.
	/// </summary>
	const string Lose = "PopupGameOutOfDrops(Clone)/Buttons/";
	sbGameData data { get { return sbGameData.Instance; } }
	/// <summary>
	/// Only the first Play boots the game; later ones load the next level over it.
	/// </summary>
	bool started;

	/// Starts world W's level N as the intro popup's Play does; a fixed random sequence makes no creature a gift.
	void Play(int world, int level)
	{
		if (!started) StartReturningPlayer();
		started = true;
		data.currentWorldId = world;
		// The level id starts at 0 and the level name at 1; SurvivalBossTests passes the id
		// directly.
		data.currentLevelId = level - 1;
		data.currentLevelName = level.ToString();
		sbMainController.Instance.LoadLevel();
		Run("wait 4");
	}
	/// <summary>
	/// 2.5 s lets a tap's drops land before the next tap.
	/// </summary>
	void Tap(params string[] cells) { foreach (string cell in cells) Run("click " + cell, "wait 2.5"); }
	int Size(string cell) { return Host.Find(cell).GetComponent<sbBubble>().bubbleSize; }
	/// <summary>
	/// Polls the blinking wall every 0.1 s until it reaches the wanted state.
	/// </summary>
	void WaitWall(bool on) { while (Host.Find("02x05").GetComponent<sbElement>().animator.GetBool("isOn") != on) Run("wait 0.1"); }
	/// <summary>
	/// Gives the bulb animation 2 s to settle before reading it.
	/// </summary>
	bool Bulb(string goal) { Host.Wait(2); return Host.Find("PopupGame(Clone)/Content/" + goal + "/LightBulb").GetComponent<Animator>().GetBool("TurnONBulb"); }

	[Fact]
	public void EachElementStopsTurnsBouncesOrCarriesTheDrops()
	{
		Play(1, 1);
		Tap("01x03");
		Assert.Equal(3, Size("01x01"));	// its left drop splashed on the block
		Play(1, 2);
		Tap("01x01");
		Assert.Equal((3, 4), (Size("01x03"), Size("03x01")));	// one-way 0 stops a drop across, not along
		Tap("03x01", "03x03");
		Assert.Equal((3, 4), (Size("01x03"), Size("03x05")));	// one-way 1 lets one across (03x03 burst), not along
		WaitWall(true);
		Tap("03x05");
		Assert.Equal(3, Size("01x05"));	// the blinking wall, on
		Play(1, 4);
		Tap("01x01");	// each detour carries a pair of the double creature's drops to the size 2 one
		Assert.Equal(0, sbLevel.Instance.numOfTargets);
		Play(1, 4);
		sbDrop.SetDrop(Host.Find("01x01").GetComponent<sbBubble>(), 89.99f, 0);	// an angle the engine reports just under a right angle
		Run("wait 2.5");
		Assert.Equal(3, Size("03x03"));	// the detour still turns it
		Play(2, 1);
		Tap("01x01");	// armoured at the start: the drop is lost
		Assert.Equal(2, Size("01x01"));
		Assert.Equal(5, sbLevel.Instance.ammo);
		Tap("01x01");
		Assert.Equal(3, Size("01x01"));	// open the next turn
		Tap("02x02");
		Assert.Equal((4, 4), (Size("02x01"), Size("01x02")));	// a drop each, and one each bouncer sent back
		Play(2, 3);
		Tap("01x01", "03x04");	// red and blue portals; a target creature takes no tap
		Assert.Equal((4, 4), (Size("03x04"), Size("05x03")));
		Assert.Equal(7, sbLevel.Instance.ammo);
	}

	[Fact]
	public void OneTapChainClearsTheBoardInSlowMotionWithComboDropsAndSurplusCoins()
	{
		Play(1, 5);
		Run("click 02x02");	// the multi creature's drops, turned by both changers, burst all 7
		float slowest = 1;
		// Samples timeScale for 2 s, 100 steps of 0.02 s.
		for (int i = 0; i < 100; i++) { Host.Wait(0.02f); slowest = Mathf.Min(slowest, Time.timeScale); }
		Assert.InRange(slowest, 0f, 0.001f);
		Assert.Equal(1f, Time.timeScale);
		Run("wait 3");
		Assert.Equal(103, data.userCoins);	// 8 - 1 + 7 / 3 drops: one over the tank, and a coin a bulb
		Assert.Contains("Text \"G\"", Run("tree HUD(Clone)"));
		Assert.True(Bulb("BonusGoal"));	// combo 7 >= 3
	}

	[Fact]
	public void WinLightsBulbsByTheBonusGoalKeepsTokensAndDropsThenRestartsAndContinues()
	{
		Play(1, 1);
		Tap("01x03", "03x01", "01x01");
		// Only 0.2 s, to catch the tank's last-drop pulse while it plays.
		Run("click 03x03", "wait 0.2");
		Assert.True(Host.Find("HUD-Tank(Clone)").GetComponent<Animator>().GetBool("LastDrop"));
		Assert.True(sbTileManager.Instance.special.enabled);
		Run("wait 4");
		Assert.True(Bulb("MainGoal") && Bulb("BonusGoal"));	// clearAll
		Assert.False(sbTileManager.Instance.special.enabled);	// the level is over: no last-drop pulse
		// World 1's tokens, one entry per level; level 1 earned 2.
		Assert.Equal("2,0,0,0,0,0", PlayerPrefs.GetString("levelTokens1"));
		Assert.Equal(102, data.userCoins);	// a coin a bulb
		Assert.Equal(41, data.dropsInBank);	// 50 - 10 + the drop left
		// The win is reported exactly once.
		Assert.Single(Regex.Matches(Log, "game:2:win"));

		Play(1, 2);
		Tap("01x01", "03x01", "03x03");
		WaitWall(true);
		Tap("03x05", "01x03", "01x03", "01x05");
		Assert.False(Bulb("BonusGoal"));	// 1 drop left, 2 wanted
		Assert.Equal("2,1,0,0,0,0", PlayerPrefs.GetString("levelTokens1"));
		// Restart1 shows the warning and Restart2 confirms it.
		Run("click ButtonRestart1", "click ButtonRestart2", "wait 4");
		Tap("01x01", "03x01", "03x03");
		WaitWall(false);
		Tap("03x05", "01x03", "01x03");
		Assert.True(Bulb("BonusGoal"));
		Assert.Equal("2,2,0,0,0,0", PlayerPrefs.GetString("levelTokens1"));
		Assert.Equal(104, data.userCoins);	// just the bulb gained on the replay
		Assert.Equal(2, data.lastLevelCompleted);
		Run("click ButtonContinue", "wait 3");
		Assert.NotNull(Host.Find("MenuLevelSelection(Clone)"));
	}

	[Fact]
	public void OutOfDropsCountsDownContinuesForCoinsOrTheRefusedPurchaseThenSkipReplayAndHome()
	{
		// Six taps use up the 6 starting drops.
		string[] waste = { "01x01", "01x01", "01x01", "02x01", "02x01", "01x02" };	// the armour took one
		Play(2, 1);
		Tap(waste);
		Assert.Matches("ContinueText \"Continue\\?  [1-4]\"", Run("tree PopupGameOutOfDrops(Clone)"));
		// 100 coins is under the price of 150, so Continue opens the store.
		Run("click " + Lose + "ButtonContinue", "click PopupStore(Clone)/Buttons/ButtonClose", "wait 1");	// 100 coins: the store
		Assert.Contains("Price \"150\"", Run("tree " + Lose + "ButtonContinue"));
		// 100 + 100 = 200, and the continue then leaves 200 - 150 = 50.
		data.UpdateCoins(100);
		Run("click " + Lose + "ButtonContinue", "wait 1");
		Assert.Equal(50, data.userCoins);
		Assert.Equal(12, sbLevel.Instance.ammo);
		Assert.Null(Host.Find("PopupGameOutOfDrops(Clone)"));

		// The statics reset between tests puts fields back, not array elements, so this entry is
		// restored by hand.
		sbGameData.continuePrices[2] = 0;	// a world whose continue is bought with money
		try
		{
			Play(2, 1);
			Tap(waste);
			Assert.Contains("IAPWarning \"Continuing is bought with real money.\"", Run("tree PopupGameOutOfDrops(Clone)"));
			Run("click " + Lose + "ButtonContinue", "wait 1");
			Assert.Contains("The purchase could not be completed.", Log);
		}
		finally { sbGameData.continuePrices[2] = 150; }
		Run("answer 0", "wait 6");	// the countdown runs out
		Assert.Null(Host.Find(Lose + "ButtonContinue"));
		Assert.Contains("game:3:lose", Log);
		Run("click " + Lose + "ButtonReplay", "wait 4");
		// Replay starts again with the level's 6 drops.
		Assert.Equal(6, sbLevel.Instance.ammo);
		Tap(waste);
		Run("click " + Lose + "ButtonSkip", "click " + Lose + "ButtonHome", "wait 3");
		Assert.NotNull(Host.Find("MenuLevelSelection(Clone)"));
	}

	[Fact]
	public void PauseTogglesSoundResumesRestartsWithEnoughDropsAndQuitsToTheMap()
	{
		Play(1, 1);
		Run("key Escape", "wait 0.1");
		Assert.Equal(0f, Time.timeScale);
		// World id 1 is shown as world 2.
		Assert.Contains("LevelName \"Level 2-1\"", Run("tree PopupPause(Clone)"));
		Run("click PauseSoundOn", "click PauseMusicOn");
		Assert.True(data.isSoundMuted && data.isMusicMuted);
		Run("click ButtonCancel");
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(Host.Find("PopupPause(Clone)"));

		Run("click ButtonPause", "click ButtonRestart1");
		Assert.NotNull(Host.Find("PopupPause(Clone)/Content/Warning"));
		// The bank is 50 - 10 = 40 after the start; 40 - 35 = 5 is too few to pay for a restart,
		// so the refill popup opens.
		data.UpdateDropBank(-35, false);
		Run("click ButtonRestart2", "wait 1");
		Assert.NotNull(Host.Find("PopupRefillDropBank(Clone)"));
		Run("click PopupRefillDropBank(Clone)/Buttons/ButtonHome");
		data.UpdateDropBank(35, false);
		Run("click ButtonRestart2", "wait 4");
		// (5 + 35) - 10 for the restart = 30.
		Assert.Equal(30, data.dropsInBank);
		Assert.Equal(1f, Time.timeScale);

		Run("click ButtonPause");
		sbLevel.Instance.OnLevelFailed();	// the level ends under the pause menu
		Run("click " + Lose + "ButtonContinue", "wait 1", "click ButtonPause");
		// Pressing pause after the continue must pause again, not resume.
		Assert.Equal(0f, Time.timeScale);	// a pause, not a resume
		Run("click ButtonQuit", "click ButtonQuit", "wait 3");
		Assert.NotNull(Host.Find("MenuLevelSelection(Clone)"));
	}
}
