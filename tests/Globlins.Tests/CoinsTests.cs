/*
 * Checks the coin economy end to end: the coin store and its purchases, the drop bank refill,
 * gadgets, the coins counter, the drop bank display and ad rewards. Purchases are refused unless
 * Paid sets the static Billing flag around one click, so every test sees both the refused and the
 * paid path. Results are read from sbGameData, PlayerPrefs, the log and the text trees of popups,
 * and Count tallies buttons in those trees.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// The coin store, the drop bank refill, the gadgets, the coins counter, the drop bank and the ad rewards.
public class CoinsTests : GameTest
{
	sbGameData Data { get { return sbGameData.Instance; } }

	/// <summary>
	/// Counts tree lines whose trimmed text starts with name, so nested copies count as well, and
	/// so would any longer name with the same prefix.
	/// </summary>
	int Count(string tree, string name) { return tree.Split('\n').Count(l => l.Trim().StartsWith(name)); }

	/// Only a test may make the store approve a purchase
	void Paid(string click)
	{
		// The flag is static, so the finally clears it even if the click throws, and approval
		// never carries into later steps or tests.
		Billing.approvePurchasesForTests = true;
		try { Run(click, "wait 1"); } finally { Billing.approvePurchasesForTests = false; }
	}

	/// A new player: the start ends in the first level, with 300 coins
	void StartFirstLevel()
	{
		PlayerPrefs.SetInt("hasAgeBeenAsked", 1);
		PlayerPrefs.SetInt("userAge", 30);
		// LoadData sets the starting coins, and adding 200 gives the 300 the HUD shows; waiting 16
		// lets the start run through into the first level.
		Data.LoadData();
		Data.UpdateCoins(200);
		Host.Boot();
		Host.Wait(16);
	}

	[Fact]
	public void TheCounterOpensTheStoreOverAPausedLevelWhereARefusedPackGivesNothingAndAPaidOneItsCoins()
	{
		StartFirstLevel();
		Assert.Contains("OpenCoinStore]\n    Label \"300\"", Run("tree HUD(Clone)").Replace("\r", ""));
		Run("click CoinsCounter(Clone)", "wait 1");
		Assert.True(sbHUDController.Instance.isPaused);
		string store = Run("tree PopupStore(Clone)").Replace("\r", "");
		Assert.Equal(5, Count(store, "PopupStoreButton(Clone)"));
		Assert.Contains("Title \"1,200\\ncoins\"\n          Price \"$1.99\"", store);
		Assert.Contains("Title \"Coin Store\"", store);

		// Without approval, the second pack fails and the coins stay at 300; the first pack, paid
		// for, adds its 1,200 coins: 300 + 1,200 = 1,500.
		Run("click PopupStoreButton(Clone)#2", "wait 1", "answer OK");
		Assert.Contains("Store: purchase of coinPack3 unpaid", Log);
		Assert.Contains("ALERT Store: The purchase could not be completed.", Log);
		Assert.Equal(300, Data.userCoins);
		Paid("click PopupStoreButton(Clone)#1");
		Assert.Contains("ALERT Store: Thank you! Your purchase was successful.", Log);
		Assert.Equal(1500, Data.userCoins);
		Assert.Contains(";coinpack2;1;$1.99;;", Log);	// the purchase is tracked with its price

		Run("answer OK", "key Escape", "key Escape", "wait 1");	// close the store, then resume the level
		Assert.Null(Host.Find("PopupStore(Clone)"));
		Assert.False(sbHUDController.Instance.isPaused);
		Assert.Contains("Label \"1,500\"", Run("tree CoinsCounter(Clone)"));

		bool closed = false;
		// The callback given to OpenStorePopup runs when the store is closed with its close
		// button.
		sbMainController.Instance.OpenStorePopup(() => closed = true);
		Run("wait 1", "click ButtonClose", "wait 1");
		Assert.True(closed);
	}

	[Fact]
	public void RestartWithTooFewDropsOffersTheRefillRefusedThenPaidFillingTheBank()
	{
		StartFirstLevel();
		// UpdateDropBank takes a change, not a total: from a full bank this leaves 3 drops, too
		// few for the restart.
		Data.UpdateDropBank(3 - sbGameData.maxDropsInBank, false);
		Run("click ButtonPause", "click ButtonRestart1", "click ButtonRestart2", "wait 1");
		string refill = Run("tree PopupRefillDropBank(Clone)");
		Assert.Contains("Price \"$0.99\"", refill);
		Assert.Contains("Title \"Drop Bank\"", refill);

		Run("click ButtonRefill", "wait 1", "answer OK");
		Assert.Contains("Store: purchase of refillBank unpaid", Log);
		Assert.Equal(3, Data.dropsInBank);
		Paid("click ButtonRefill");
		Assert.Equal(sbGameData.maxDropsInBank, Data.dropsInBank);
		Assert.Null(Host.Find("PopupRefillDropBank(Clone)"));
		Assert.Same(Host.Find("PopupPause(Clone)"), sbMainController.Instance.selectedObject);	// the back key works again
	}

	[Fact]
	public void TheIntroWithTooFewDropsOffersTheRefillAndComesBackOnCloseThenALevelDrainsTheBank()
	{
		// A token on world 0's level 0 opens world 1; the bank is cut to 3 drops before the
		// intro's play button is pressed.
		StartReturningPlayer();
		Data.currentWorldId = 0;
		Data.currentLevelId = 0;
		Data.UpdateLevelTokens(1);	// world 1 open
		Data.UpdateDropBank(3 - sbGameData.maxDropsInBank, false);
		Run("click ButtonPlay", "wait 3", "click World1", "wait 4", "click Level1/LevelButton(Clone)", "wait 2");
		Run("click PopupGameIntro(Clone)/Buttons/ButtonPlay", "wait 1");
		// The intro is hidden, not destroyed, while the refill popup is shown, so closing the
		// refill brings the same intro back.
		Assert.False(sbMainController.Instance.transform.Find("PopupGameIntro(Clone)").gameObject.activeSelf);
		Assert.Contains("Drop Bank", Run("tree PopupRefillDropBank(Clone)"));
		Run("click ButtonHome", "wait 1");
		Assert.Null(Host.Find("PopupRefillDropBank(Clone)"));
		Assert.NotNull(Host.Find("PopupGameIntro(Clone)"));

		Data.UpdateDropBank(sbGameData.maxDropsInBank, true);
		Run("click PopupGameIntro(Clone)/Buttons/ButtonPlay", "wait 3");
		// A full bank pays the level's maxAmmo, and the bank then shows what is left along with a
		// countdown that starts with 02 or 03.
		int left = sbGameData.maxDropsInBank - sbLevel.Instance.maxAmmo;
		Assert.Equal(left, Data.dropsInBank);
		string bank = Run("tree DropBank(Clone)");
		Assert.Contains("Drops \"" + left + "\"", bank);
		Assert.Matches("Time \"0[23]:\\d\\d\"", bank);
		Run("wait 4");
		Assert.Null(Host.Find("DropBank(Clone)"));	// drained and slid away
	}

	[Fact]
	public void GadgetsAreBoughtToggledAndSavedAndAShortPurchaseOpensTheStore()
	{
		StartReturningPlayer();
		// A returning player starts with 100 coins, so 600 more gives 700. Score Booster costs 500
		// and leaves 200; a second click on it toggles its state rather than buying it again.
		Data.UpdateCoins(600);
		Run("click ButtonProfile", "wait 2", "click Tabs/ButtonGadgets", "wait 2");
		string popup = Run("tree PopupGadgets(Clone)");
		Assert.Equal(7, Count(popup, "PopupGadgetsButton(Clone)"));
		Assert.Contains("Description \"Power-ups cost half the price.\"", popup);
		Assert.Contains("Title \"Score Booster\"", popup);
		Assert.Contains("Label \"500\"", popup);

		Run("click ButtonPurchase", "wait 1");
		Assert.Equal(200, Data.userCoins);
		Assert.Contains("Label \"Enabled\"", Run("tree ButtonPurchase"));
		Run("click ButtonPurchase", "wait 1");
		Assert.Contains("Label \"Disabled\"", Run("tree ButtonPurchase"));
		Assert.Equal((int)sbGadget.State.disabled, PlayerPrefs.GetInt("gadget_morePoints"));

		// The second gadget costs more than the 200 coins left, so its purchase swaps the gadgets
		// popup for the store and takes no coins.
		Run("click PopupGadgetsButton(Clone)#1", "wait 2");
		Assert.Contains("Title \"Creature Upgrade\"", Run("tree PopupGadgets(Clone)"));
		Run("click ButtonPurchase", "wait 1");
		Assert.Null(Host.Find("PopupGadgets(Clone)"));
		Assert.NotNull(Host.Find("PopupStore(Clone)"));
		Assert.Equal(200, Data.userCoins);
		Run("key Escape", "wait 1");	// closes the store back to the profile
		Assert.Null(Host.Find("PopupStore(Clone)"));
		Assert.NotNull(Host.Find("MenuProfile(Clone)"));

		Run("click Tabs/ButtonGadgets", "wait 2");
		sbMainController.Instance.OpenStorePopup();
		UnityEngine.Object.FindObjectOfType<sbPopupStore>().gameObject.AddComponent<sbPopupCloser>();	// a store that closes the other popups
		Run("wait 1");
		Assert.Null(Host.Find("PopupGadgets(Clone)"));
		Run("key Escape", "wait 1");	// the back button closes the store, then leaves the profile
		Assert.Null(Host.Find("PopupStore(Clone)"));
		Assert.NotNull(Host.Find("MenuProfile(Clone)"));
		Run("key Escape", "wait 2");
		Assert.NotNull(Host.Find("MenuMain(Clone)"));
	}

	[Fact]
	public void TheWorldMenuCounterAndBankFollowTheValues()
	{
		StartReturningPlayer();
		// The test starts from 20 drops and 100 coins; adding 1,150 coins and 30 drops gives 1,250
		// and 50, and the countdown is no longer shown.
		Data.UpdateDropBank(20 - sbGameData.maxDropsInBank, false);
		Run("click ButtonPlay", "wait 3");
		string bank = Run("tree DropBank(Clone)");
		Assert.Contains("Drops \"20\"", bank);
		Assert.Matches("Time \"0[23]:\\d\\d\"", bank);
		Assert.Contains("Label \"100\"", Run("tree CoinsCounter(Clone)"));

		Data.UpdateCoins(1150);
		Data.UpdateDropBank(30, true);
		Run("wait 1");
		Assert.Contains("Label \"1,250\"", Run("tree CoinsCounter(Clone)"));
		bank = Run("tree DropBank(Clone)");
		Assert.Contains("Drops \"50\"", bank);
		Assert.DoesNotContain("Time", bank);
		Run("click CoinsCounter(Clone)", "wait 1");
		Assert.NotNull(Host.Find("PopupStore(Clone)"));
	}

	[Fact]
	public void ACoinsRewardFromAnAdAddsItsCoins()
	{
		StartReturningPlayer();
		// The reward event is a private field, read by reflection so the test can raise it
		// directly; only the coins reward changes the count: 100 + 250 = 350.
		var raise = (PlayHaven.RewardTriggerHandler)typeof(PlayHavenManager).GetField("OnRewardGiven", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(PlayHavenManager.Instance);
		raise(1, new PlayHaven.Reward { name = "coins", quantity = 250 });
		raise(2, new PlayHaven.Reward { name = "drops", quantity = 10 });
		Assert.Equal(350, Data.userCoins);
	}
}
