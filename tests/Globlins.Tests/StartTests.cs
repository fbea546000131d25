/*
 * Boots the game from fresh and returning states. A first start rejects ages until a valid one is
 * given, then plays the intro movie and builds world 0's first level without the menu. Later
 * starts show the main menu and its handlers, and Escape asks before quitting. The drop bank is
 * credited per elapsed recharge period.
 */
using System;
using UnityEngine;
using Xunit;

/// The start sequence, the first launch, the main menu, the back key and the drop bank's recharge.
public class StartTests : GameTest
{
	[Fact]
	public void FirstStartAsksTheAgeUntilValidThenPlaysTheMovieAndBuildsTheFirstLevel()
	{
		Host.Boot();
		Run("wait 5");
		Assert.Contains("ALERT Please enter your age", Log);
		// Both abc and 0 are rejected, so the invalid-age message appears twice.
		Run("answer abc", "answer 0");
		Assert.Equal(2, Log.Split("Please enter a valid age").Length - 1);
		Run("answer 30", "wait 10");
		Assert.Equal(1, PlayerPrefs.GetInt("hasAgeBeenAsked"));
		Assert.True(sbGameData.Instance.isUserOldEnough());
		Assert.Contains("Movie: World0IntroFinalFX.mp4", Log);
		Assert.NotNull(sbLevel.Instance);
		Assert.Equal(0, sbGameData.Instance.currentWorldId);
		Assert.Equal("1", sbGameData.Instance.currentLevelName);
		Assert.Null(Host.Find("MenuMain(Clone)"));
	}

	[Fact]
	public void LaterStartsShowTheMainMenuWhoseBackKeyAsksToQuit()
	{
		// An unknown language in prefs falls back to English on load.
		PlayerPrefs.SetString("language", "Klingon");
		StartReturningPlayer();
		Assert.Equal("English", sbGameData.Instance.language);
		Assert.Equal("1.4.0", sbGameData.Instance.versionNumber);
		Assert.InRange(sbGameData.Instance.statsTimePlayed, 5, 12);
		string tree = Run("tree MenuMain(Clone)");
		foreach (string handler in new[] { "OnWorldMenu", "OnBlitz", "OnProfile", "OnMenuCN", "OnMoreCN", "OnPrivacyPolicy", "OnFacebookLoginClicked", "OnGoogleLoginClicked" })
			Assert.Contains(handler + "]", tree);
		Run("click ButtonPrivacyPolicy");
		Assert.Contains("OpenURL: http", Log);

		// answer 1 declines the quit prompt; answer 0 on the second press sets Host.quit.
		Run("key Escape", "answer 1");
		Assert.Contains("ALERT : Do you really want to quit Globlins?", Log);
		Assert.False(Host.quit);
		Run("key Escape", "answer 0");
		Assert.True(Host.quit);
	}

	[Fact]
	public void TheDropBankGainsADropPerRechargePeriodWhileTheGameRuns()
	{
		StartReturningPlayer();
		sbGameData data = sbGameData.Instance;
		data.UpdateDropBank(-10, false);
		// The last recharge is put two and a half periods back. Two whole drops are credited, so
		// taking 10 leaves max minus 8. The stored time moves forward by exactly two periods,
		// keeping the half period pending.
		long clock = DateTime.Now.Ticks - sbGameData.dropRechargeTicks * 5 / 2;
		PlayerPrefs.SetString("lastDropRechargeTime", clock.ToString());
		Run("wait 0.1");
		Assert.Equal(sbGameData.maxDropsInBank - 8, data.dropsInBank);
		Assert.Equal(clock + 2 * sbGameData.dropRechargeTicks, data.lastDropRechargeTime);
	}
}
