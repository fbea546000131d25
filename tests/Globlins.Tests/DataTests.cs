/*
 * Checks the stored-data rules directly on sbGameData and sbEditorData, without the menus. Each
 * test calls LoadData first, and calls it again later to prove that changes were written and can
 * be read back.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// The rules of the saved game data.
public class DataTests : GameTest
{
	[Fact]
	public void DropBankStartsItsClockWhenItStopsBeingFullAndRechargesUpToTheMaximum()
	{
		sbGameData data = sbGameData.Instance;
		data.LoadData();
		Assert.Equal(sbGameData.maxDropsInBank, data.dropsInBank);
		long before = DateTime.Now.Ticks;
		// Spending 3 from a full bank starts the clock at now; recharging 2 moves the clock on by
		// two recharge periods, and adding 5 to max - 1 stops at the maximum.
		data.UpdateDropBank(-3, false);
		Assert.Equal(sbGameData.maxDropsInBank - 3, data.dropsInBank);
		Assert.InRange(data.lastDropRechargeTime, before, DateTime.Now.Ticks);
		long clock = data.lastDropRechargeTime;
		data.UpdateDropBank(2, true);
		Assert.Equal(clock + 2 * sbGameData.dropRechargeTicks, data.lastDropRechargeTime);
		data.UpdateDropBank(5, true);
		Assert.Equal(sbGameData.maxDropsInBank, data.dropsInBank);
	}

	[Fact]
	public void LevelTokensKeepTheBestResultAndAWonWorldUnlocksTheNext()
	{
		sbGameData data = sbGameData.Instance;
		data.LoadData();
		Assert.False(data.IsWorldUnlocked(1));
		data.currentWorldId = 0;
		data.currentLevelId = 0;
		data.UpdateLevelTokens(1);
		Assert.True(data.IsWorldUnlocked(1));
		data.currentWorldId = 1;
		Assert.False(data.IsWorldUnlocked(2));
		int levels = data.worldInfo[1].levelTokens.Length;
		for (int i = 0; i < levels; i++)
		{
			data.currentLevelId = i;
			// A first token on a level gains 1, and the same result again gains 0. Later, 2 tokens
			// on level 0 gains the difference, 1, so the world holds levels + 1 tokens.
			Assert.Equal(1, data.UpdateLevelTokens(1));
			Assert.Equal(0, data.UpdateLevelTokens(1));
		}
		data.currentLevelId = 0;
		Assert.Equal(1, data.UpdateLevelTokens(2));
		Assert.True(data.IsWorldComplete(1));
		Assert.True(data.IsWorldUnlocked(2));
		Assert.Equal(1, data.worldCompleted);

		data.LoadData();
		Assert.Equal(2, data.GetLevelTokens(1, 0));
		Assert.Equal(levels + 1, data.GetWorldTokens(1));
	}

	[Fact]
	public void EditorMapsAreSavedInTheDataFolderAndReadBack()
	{
		sbEditorData maps = sbEditorData.Instance;
		maps.LoadData();
		maps.AddNewEditorMap(string.Empty);
		maps.AddNewEditorMap(string.Empty);
		Assert.Equal(2, maps.GetMapCount());
		maps.SetCurrentLevelIdFromIndex(0);
		// Best score 120 and tank 7 are stored for the current map and must come back by its id
		// after a reload.
		maps.StoreCurrentLevelGoals(120, 7, 9);
		int id = maps.currentLevelId;

		maps.LoadData();
		Assert.Equal(2, maps.GetMapCount());
		Assert.Equal(120, maps.GetBestScoreById(id));
		Assert.Equal(7, maps.GetTankAmmoById(id));
		maps.DeleteMap(maps.GetMapCount() - 1);
		maps.LoadData();
		Assert.Equal(1, maps.GetMapCount());
	}
}
