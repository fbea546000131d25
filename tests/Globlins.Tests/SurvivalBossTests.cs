/*
 * Loads survival and boss levels the way the level map does: it sets world and level ids on the
 * game data and calls LoadLevel. Tests then tap cells and check score, drops, stages, power-up
 * prices and gadget effects. Play's optional setup runs after the returning player boots but
 * before LoadLevel. That is where AddLevel appends a custom survival node and points
 * currentLevelId at it, and where gadgets are prepared. Small picks the size-3 cell for whichever
 * variation was dealt.
 */
using System;
using System.Globalization;
using System.Xml;
using UnityEngine;
using Xunit;

/// Survival and boss levels, the undo and transmute power-ups and the gadgets' effects, started as the level map does.
public class SurvivalBossTests : GameTest
{
	/// <summary>
	/// level is zero-based here, while currentLevelName is the one-based number shown.
	/// </summary>
	sbLevel Play(int world, int level, Action setup = null)
	{
		StartReturningPlayer();
		sbGameData data = sbGameData.Instance;
		data.currentWorldId = world;
		data.currentLevelId = level;
		data.currentLevelName = (level + 1).ToString();
		if (setup != null) setup();
		sbMainController.Instance.LoadLevel();
		Run("wait 7");
		return sbLevel.Instance;
	}

	/// A survival level node added to the current world, played instead of the level asked for
	static void AddLevel(string attributesAndStages)
	{
		// Appends to the loaded world's XML node in memory only; nothing is written to disk.
		XmlNode world = sbGameData.Instance.worldInfo[sbGameData.Instance.currentWorldId].xmlNode;
		XmlDocumentFragment node = world.OwnerDocument.CreateDocumentFragment();
		// attributesAndStages must close the level's start tag itself, for example ammo="1">
		// followed by the stage elements.
		node.InnerXml = "<level id=\"9\" type=\"survival\" bonusValue=\"10\" " + attributesAndStages + "</level>";
		world.AppendChild(node);
		// The new node is the world's last child, so its index is Count - 1; this overrides the
		// level id Play set.
		sbGameData.Instance.currentLevelId = world.ChildNodes.Count - 1;
	}

	static sbBubble Cell(string name) { return Host.Find(name).GetComponent<sbBubble>(); }

	static int Coins { get { return sbGameData.Instance.userCoins; } }

	/// World1/Survival03a: the variation's creature of size 3 above the row of five
	static string Small(sbLevelSurvival level) { return level.variationId == "A" ? "01x02" : "01x04"; }

	[Fact]
	public void SurvivalPlaysItsStagesInOrderWithAVariationEachAndWinsTwoBulbsAboveTheBonusScore()
	{
		// Level index 2 of world 1, the third level, which loads the Survival03a stage.
		var level = (sbLevelSurvival)Play(1, 2);
		Assert.Equal("World1/Survival03a", level.levelName);
		string small = Small(level);
		Assert.Equal(3, Cell(small).bubbleSize);
		Run("click 02x01", "wait 4");
		Assert.Equal(2 + 3 + 4 + 5 + 6, level.score);	// (1 + combo) per burst
		Run("click " + small);
		int before = 0;
		// Polls every 0.05 s and keeps the ammo from the step before the transition, so the +1 is
		// the drop granted by the stage change.
		while (!level.isTransitioning) { before = level.ammo; Host.Wait(0.05f); }
		Assert.Equal(before + 1, level.ammo);
		Assert.Equal(2, Run("tree PopupSurvivalProgression(Clone)").Split("PopupSurvivalIcon(Clone)").Length - 1);
		Run("wait 4");
		Assert.Equal(2, level.stageId);
		Assert.Equal("World1/Survival03b", level.levelName);
		Assert.Null(Host.Find("PopupSurvivalProgression(Clone)"));
		Run("click " + (level.variationId == "A" ? "01x01" : "03x01"), "wait 4", "click 02x01", "wait 4");
		Assert.Equal(65, level.score);
		Assert.Contains("Level Complete!", Run("tree PopupGame(Clone)"));
		Assert.Equal(2, sbGameData.Instance.worldInfo[1].levelTokens[2]);
		// Coins earned are measured against the 100 the returning player starts with.
		Assert.Contains("CoinsGained \"" + (Coins - 100) + "\"", Run("wait 3", "tree PopupGame(Clone)"));
	}

	[Fact]
	public void AStageHidesTheTankAndPowerUpsItNamesAndTheLevelIsLostWhenTheDropsRunOut()
	{
		// With ammo 1, the single tap on the small creature empties the tank and brings up the
		// out-of-drops popup.
		var level = (sbLevelSurvival)Play(1, 0, () => AddLevel("ammo=\"1\"><stage file=\"World1/Survival03a\" hideTank=\"1\" hidePowerUps=\"13\" />"));
		Assert.False(sbHUDTank.Instance.gameObject.activeSelf);
		Assert.False(sbPowerUp.undo.obj.activeSelf);
		Assert.True(sbPowerUp.transmute.obj.activeSelf);
		Assert.False(sbPowerUp.extraDrop.obj.activeSelf);
		Run("click " + Small(level), "wait 2");
		Assert.Equal(0, level.ammo);
		Assert.NotNull(Host.Find("PopupGameOutOfDrops(Clone)"));
	}

	[Fact]
	public void TheBossTakesDropsEatsTheCreaturesAroundItFailsWhenNoneAreLeftAndIsBeatenStageByStage()
	{
		var level = (sbLevelBoss)Play(1, 5);
		int regained = 0;
		// Counts event firings so the test can check the boss regained life exactly once.
		level.onBossRegainLife += () => regained++;
		Assert.Equal(2, level.boss.life);
		sbBubble eaten = Cell("02x03");
		Run("click 03x01", "wait 3");	// one splash hits the boss, then it eats its two neighbours back to full life
		Assert.Equal(sbBubble.BubbleState.killedByBoss, eaten.bubbleState);
		Assert.Equal(2, level.monstersEaten);
		Assert.Equal(1, regained);
		Assert.Equal(2, level.boss.life);
		Run("click 01x03", "wait 4");	// its splash crosses the eaten creature's cell into the boss
		Assert.Equal(1, level.boss.life);
		Assert.Contains("The boss got away!", Run("tree PopupGameBossFailed(Clone)"));

		// Restart builds a new level object, so the instance is fetched again before its counters
		// and events are used.
		Run("click ButtonRestart", "wait 8");
		level = sbLevelBoss.Instance;
		Assert.Equal(0, level.monstersEaten);
		Run("click ButtonPause", "wait 1");
		Assert.Contains("Let the boss eat no more than 5 creatures", Run("tree PopupPause(Clone)"));
		Run("click ButtonCancel", "wait 1");
		int next = 0;
		level.onBossNextLevel += () => next++;
		Run("click 02x03");
		while (!level.isTransitioning) Host.Wait(0.05f);
		Assert.Equal(1, next);
		Transform icon = Host.Find("PopupSurvivalIcon(Clone)").transform;
		Assert.True(icon.Find("Done_Boss").gameObject.activeSelf);
		Assert.False(icon.Find("Done").gameObject.activeSelf);
		Run("wait 4", "click 03x02", "wait 5");
		Assert.Equal(2, level.stageId);
		Assert.Contains("Level Complete!", Run("tree PopupGame(Clone)"));
		Assert.Equal(2, sbGameData.Instance.worldInfo[1].levelTokens[5]);
	}

	[Fact]
	public void UndoAndTransmuteAreBoughtOnceATurnFreeOnesStayFreeAndShortCoinsOpenTheStore()
	{
		// The two undos charge 50 once, since the purchase holds for the turn; they restore size
		// 3, the 8 drops and the turn's burst count.
		var level = (sbLevelSurvival)Play(1, 2);
		sbGameData.Instance.UpdateCoins(30);
		string small = Small(level), other = small.Replace("01x", "03x");
		Assert.False(sbPowerUp.undo.isEnabled);
		Run("click " + small, "wait 1", "click Undo", "wait 4", "click Undo", "wait 4");
		Assert.Equal(130 - 50, Coins);
		Assert.Equal(3, Cell(small).bubbleSize);
		Assert.Equal(8, level.ammo);
		Assert.Equal(0, level.currentTurnBurstAmount);

		// Transmute costs 75, so 80 leaves 5, and the creature becomes a multi.
		Run("click Transmute", "click " + small, "wait 2");
		Assert.Equal(80 - 75, Coins);
		Assert.Equal(sbBubble.BubbleType.bubbleMulti, Cell(small).bubbleType);
		Assert.Equal(8, level.ammo);
		sbGameData.Instance.UpdateCoins(100);
		Run("click Transmute", "click " + small, "wait 2");	// refused: not a normal creature
		Assert.Equal(105, Coins);
		Assert.Equal(3, Cell(small).bubbleSize);
		Assert.Equal(8, level.ammo);
		Run("click Transmute");

		// A free undo charges nothing, so coins stay at 105.
		sbPowerUp.undo.SetFree(true);
		Run("click " + other, "wait 1", "click Undo", "wait 4");
		Assert.Equal(105, Coins);
		Assert.Equal(3, Cell(other).bubbleSize);

		// With 5 coins left, transmute can't be paid, so the store opens and the power-up is not
		// left selected.
		sbGameData.Instance.UpdateCoins(-100);
		Run("click Transmute", "wait 1");
		Assert.NotNull(Host.Find("PopupStore(Clone)"));
		Assert.False(sbPowerUp.transmute.isSelected);
	}

	[Fact]
	public void GadgetsChangeTheCreaturesThePricesTheScoreAndTheDrops()
	{
		var level = (sbLevelSurvival)Play(2, 0, () => {
			foreach (sbGadget.Type type in Enum.GetValues(typeof(sbGadget.Type))) sbGameData.Instance.SetGadgetState(type.ToString(), (int)sbGadget.State.enabled);
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");	// a device whose numbers have a decimal comma
			// Init runs under the German culture so gadget values are parsed as on such a device;
			// the culture is restored straight after.
			sbGadget.Init();
			CultureInfo.CurrentCulture = culture;
			sbGadget.gadgets[sbGadget.Type.criticalPoints] = new sbGadget(sbGadget.Type.criticalPoints, 0, 100);
			sbGadget.gadgets[sbGadget.Type.criticalDrops] = new sbGadget(sbGadget.Type.criticalDrops, 0, 100);
			sbGadget.gadgets[sbGadget.Type.creatureInflate] = new sbGadget(sbGadget.Type.creatureInflate, 0, 7);
			AddLevel("ammo=\"5\" maxAmmo=\"15\"><stage file=\"World2/Survival02a\" /><stage file=\"World2/Survival02b\" />");
		});
		sbBubble[] creatures = UnityEngine.Object.FindObjectsOfType<sbBubble>();
		// Gift creatures are turned normal so the counts and sizes below don't depend on which
		// cells were dealt as gifts.
		foreach (sbBubble creature in creatures) if (creature.bubbleType == sbBubble.BubbleType.bubbleGift) creature.bubbleType = sbBubble.BubbleType.bubbleNormal;
		Assert.Single(creatures, c => c.bubbleType == sbBubble.BubbleType.bubbleDouble);	// creatureUpgrade
		Assert.All(creatures, c => Assert.Equal(4, c.bubbleSize));	// creatureInflate: the two of size 3 grew
		Assert.Equal("50", sbPowerUp.transmute.priceLabel.text);	// sale: half of 100
		Run("click 01x01");
		while (!level.isTransitioning) Host.Wait(0.05f);
		Assert.Equal(3 * (2 + 3 + 4 + 5 + 6 + 7 + 8), level.score);	// morePoints ×1.5, criticalPoints ×2 on 7 bursts
		Assert.Equal(5 - 1 + 7 / 3 + 2 + 1 + 2, level.ammo);	// criticalDrops on combos 3 and 6, extraDrops at the transition
	}
}
