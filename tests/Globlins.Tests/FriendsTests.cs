/*
 * Drives the game's Facebook, sharing, Google+ and app-pause paths. Each test seeds the local
 * graph file and PlayerPrefs, boots a returning player, sends UI commands through Run, then checks
 * the captured Log, the scene and the game singletons. Graph writes facebook.json, Resting stores
 * the helper list, and StartPastWorld1 sets progress prefs; each must run before the boot it
 * shapes. Offline turns the connection off for one action only and turns it back on even when an
 * assertion inside throws.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using AssemblyCSharp;

/// Facebook and sharing: the login button, friend drops, a friend's drop in a level, sharing and importing maps,
/// Google+, achievements shown in the profile, and the app going to the background.
public class FriendsTests : GameTest
{
	/// <summary>
	/// Both are scene paths given to click and Find; List ends with a slash so a button name can be
	/// appended to it.
	/// </summary>
	const string FbButton = "FacebookButton(Clone)/Anchor/Button", List = "PopupLevelEditor(Clone)/Buttons/";
	/// <summary>
	/// Files the tests write or read sit directly under Application.persistentDataPath, joined with
	/// a forward slash.
	/// </summary>
	static string Data(string file) { return Application.persistentDataPath + "/" + file; }

	/// The local graph: user 1000 signed in, with these friends
	static void Graph(string friends)
	{
		// A fresh test may not have this folder yet, and File.WriteAllText does not create missing
		// folders.
		Directory.CreateDirectory(Application.persistentDataPath);
		// The friends argument is spliced raw into the JSON array, so it must be a comma-separated
		// list of friend objects or an empty string; empty gives user 1000 no friends at all.
		File.WriteAllText(Data("facebook.json"), "{\"session\":true,\"next\":1100,\"me\":\"1000\",\"objects\":{\"1000\":{\"id\":\"1000\",\"installed\":true,\"friends\":{\"data\":[" + friends + "]}}}}");
	}

	/// The built-in friends named here rest since 12 hours, saved as the game saves them
	static void Resting(params string[] names)
	{
		// Each name becomes an id of the form fake<Name>ID, the form Friend looks up later; for
		// example Zee gives fakeZeeID. timeOfHelp is twelve hours before now in round-trip format,
		// and lastInviteTime is the default DateTime.
		PlayerPrefs.SetString("userDropFriends", "{\"data\": [" + string.Join(",", names.Select(n => "{\"id\": \"fake" + n + "ID\", \"name\": \"" + n + "\", \"profilePicURL\": \"\", \"timesHelped\": \"0\", \"timesAsHelper\": \"1\", \"timeOfHelp\": \"" + DateTime.Now.AddHours(-12).ToString("o") + "\", \"lastInviteTime\": \"" + new DateTime().ToString("o") + "\"}")) + "]}");
	}

	/// A returning player past world 1's fifth level (the friends button shows)
	void StartPastWorld1()
	{
		// These prefs are set before StartReturningPlayer, whose LoadData reads them, so the boot
		// starts with this progress.
		PlayerPrefs.SetInt("worldComplete0", 1);
		PlayerPrefs.SetString("levelTokens1", "1,1,1,1,1");
		PlayerPrefs.SetInt("videoSeen1", 1);
		PlayerPrefs.SetInt("facebookTutorial", 1);
		StartReturningPlayer();
	}

	/// <summary>
	/// Opens world 1's third level from the main menu; the waits let each screen finish loading
	/// before the next click.
	/// </summary>
	void PlaySurvivalLevel() { Run("click ButtonPlay", "wait 2", "click World1", "wait 3", "click Level3", "wait 1", "click ButtonPlay", "wait 5"); }

	/// <summary>
	/// List.Find returns the default value when no signed-in visible friend has the id, so a wrong
	/// id shows up as a failure on the next field access.
	/// </summary>
	sbFacebookFriend Friend(string id) { return sbFacebookManager.Instance.visibleFriendListThatAreLoggedIn.Find(f => f.id == id); }

	/// Runs without an internet connection
	static void Offline(Action run)
	{
		// The finally puts LAN reachability back even if run throws, so later steps and tests are
		// online again.
		Application.internetReachability = NetworkReachability.NotReachable;
		try { run(); } finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
	}

	/// <summary>
	/// The login button answers with an alert, stores id 1000, saves the picture and swaps the
	/// sprite; a second press reports the existing login. Logging out in settings clears the id but
	/// keeps the two built-in friends, and logging in offline fails with an alert.
	/// </summary>
	[Fact]
	public void TheFacebookButtonLogsInShowsThePictureAndTheSettingsLogOutOrFailOffline()
	{
		StartReturningPlayer();
		Run("click " + FbButton, "wait 1", "answer 0");
		Assert.Contains("Facebook: signed in as user 1000", Log);
		Assert.Contains("ALERT Logged In", Log);
		Assert.Equal("1000", sbGameData.Instance.userFacebookId);
		Assert.Equal("fbButtonLoggedIn", Host.Find(FbButton).GetComponent<UI2DSprite>().sprite2D.name);
		Assert.True(File.Exists(Data("FriendImages/1000.png")));
		Assert.Null(Host.Find("FacebookButton(Clone)/Anchor/LoadingCircle"));
		Run("click " + FbButton, "answer 0");
		Assert.Contains("You are already logged in", Log);

		// After logout through the settings row, the visible list falls back to the built-in
		// fakeZee and fakeSonia entries.
		Run("click ButtonCN", "wait 2", "click ButtonSettings", "wait 2", "click Rows/Facebook");
		Assert.False(FacebookCombo.isSessionValid());
		Assert.Equal("", sbGameData.Instance.userFacebookId);
		Assert.Equal(new[] { "fakeZeeID", "fakeSoniaID" }, sbFacebookManager.Instance.visibleFriendListThatAreLoggedIn.Select(f => f.id));
		// The Facebook row now logs in again, so running it offline produces the failed-login
		// alert.
		Offline(() => Run("click Rows/Facebook", "wait 0.1"));
		Assert.Contains("ALERT Login Failed: No internet connection.", Log);
	}

	/// <summary>
	/// With an empty graph and no connection, the boot's request fails, yet the loading circle is
	/// removed and no user id is stored.
	/// </summary>
	[Fact]
	public void AGraphErrorOnTheUserIdStopsTheLoadingWithoutAskingAgain()
	{
		Graph("");
		// StartReturningPlayer is passed as the Action so the whole boot, not just one click, runs
		// offline.
		Offline(StartReturningPlayer);
		Assert.Null(Host.Find("FacebookButton(Clone)/Anchor/LoadingCircle"));
		Assert.Equal("fbButtonLoggedIn", Host.Find(FbButton).GetComponent<UI2DSprite>().sprite2D.name);
		Assert.Equal("", sbGameData.Instance.userFacebookId);
	}

	[Fact]
	public void TheFriendListShowsTheRestingTimerRefreshesWithCoinsInvitesAndKeepsTheFriendsAcrossRestarts()
	{
		// The escaped quotes in Jo "Ace" check that names survive JSON parsing and display; only
		// 1001 is marked installed, so 1002 is the non-user.
		Graph("{\"id\":\"1001\",\"name\":\"Jo \\\"Ace\\\"\",\"installed\":true},{\"id\":\"1002\",\"name\":\"Al\"}");
		Resting("Zee");
		StartPastWorld1();
		Run("click ButtonPlay", "wait 2");
		// Zee is still resting here; after the paid refresh below the same count reads 3.
		Assert.Contains("DropCount \"2\"", Run("tree FriendsDropListButton(Clone)"));
		Run("click FriendsDropListButton(Clone)/Button", "wait 1.5");
		string grid = Run("tree Grid");
		Assert.Equal(3, grid.Split("PopupFriendDropButton(Clone)").Length - 1);
		// Zee's help was stamped 12 hours back by Resting, so the timer shows just under 12:00:00,
		// with the last digit left open for the seconds the boot and waits take. Carriage returns
		// are stripped so the newline in the pattern matches.
		Assert.Matches("Timer \"11:59:5\\d\"\n *Description \"Resting. Refresh now for 50 coins.\"", grid.Replace("\r", ""));
		Assert.Contains("Title \"Jo \"Ace\"\"", Run("tree TitleBox"));

		// Opens Zee's entry, whose refresh is priced at 50 coins.
		Run("click PopupFriendDropButton(Clone)#2", "wait 0.5");
		Assert.Contains("Title \"Zee\"", Run("tree TitleBox"));
		Assert.Contains("Label \"50\"", Run("tree ButtonSelect"));
		// Paying takes 50 coins, leaving 50. It also resets Zee's timeOfHelp to the default
		// DateTime, so the button turns to Info and the drop count rises.
		Run("click ButtonSelect", "wait 1");
		Assert.Equal(50, sbGameData.Instance.userCoins);
		Assert.Equal(new DateTime(), Friend("fakeZeeID").timeOfHelp);
		Assert.Contains("Label \"Info\"", Run("tree ButtonSelect"));
		Assert.Contains("DropCount \"3\"", Run("tree FriendsDropListButton(Clone)"));

		// answer 0 closes the alert; the logged request carries the invite message with the
		// app_non_users filter.
		Run("click ButtonInvite", "wait 0.1", "answer 0");
		Assert.NotNull(Host.Find("PopupInviteFriends(Clone)"));
		Assert.Contains("Come and play Globlins with me!\",\"filters\":\"app_non_users\"}", Log);

		// Rebooting without clearing prefs or files checks that the friends, Zee's reset time and
		// the escaped name are read back from storage.
		Host.Boot();
		Host.Wait(12);
		Run("resume", "wait 0.5");
		Assert.Equal("Jo \"Ace\"", Friend("1001").name);
		Assert.Equal(new DateTime(), Friend("fakeZeeID").timeOfHelp);
		Assert.Equal(new[] { "1002" }, sbFacebookManager.Instance.clientFriendList.Select(f => f.id));	// the installed friend is no non-user
	}

	/// <summary>
	/// With Zee resting, the extra drop uses Sonia: her helper count and a fresh timeOfHelp are
	/// saved into userDropFriends, and the power-up counts as used. Running out of drops then
	/// offers adding friends, which ends in a could-not-add alert.
	/// </summary>
	[Fact]
	public void AFriendsDropInALevelMarksThemUsedAndWithoutFriendsOffersToAddSome()
	{
		Resting("Zee");
		StartPastWorld1();
		PlaySurvivalLevel();
		Run("click ExtraDrop", "click 02x01", "wait 3");
		sbFacebookFriend sonia = Friend("fakeSoniaID");
		Assert.Equal(1, sonia.timesAsHelper);
		Assert.InRange((DateTime.Now - sonia.timeOfHelp).TotalSeconds, 0, 10);
		// Round-trip format is the same one Resting writes, so the exact timestamp string must
		// appear in the saved list.
		Assert.Contains(sonia.timeOfHelp.ToString("o"), sbGameData.Instance.userDropFriends);
		Assert.True(sbPowerUpManager.Instance.isExtraDropUsed);
		Assert.NotNull(Host.Find("ExtraDrop/AddFriendsButton"));

		// Calls the out-of-drops handler directly instead of spending every drop, so the friend
		// offer appears at once.
		sbHUDController.Instance.OnOutOfDrops();
		Run("wait 1", "click ExtraDropFriend/AddFriendsButton", "answer 0", "wait 0.1");
		Assert.Contains("ALERT Add Friends", Log);
		Assert.Contains("Your friends could not be added", Log);
	}

	/// <summary>
	/// Out of drops, tapping the friend closes the popup, adds one drop, and raises the selected
	/// helper's count to 1.
	/// </summary>
	[Fact]
	public void TheLastChanceFriendGivesOneMoreDrop()
	{
		StartPastWorld1();
		PlaySurvivalLevel();
		// Read before the handler so the single added drop can be measured.
		int ammo = sbLevel.Instance.ammo;
		sbHUDController.Instance.OnOutOfDrops();
		Run("wait 1", "click ExtraDropFriend", "wait 0.5");
		Assert.Null(Host.Find("PopupGameOutOfDrops(Clone)"));
		Assert.Equal(ammo + 1, sbLevel.Instance.ammo);
		Assert.Equal(1, Friend(sbFacebookManager.Instance.currentlySelectedHelper.id).timesAsHelper);
		Assert.True(sbPowerUpManager.Instance.isExtraDropUsed);
	}

	/// <summary>
	/// A saved one-bubble map is shared. Offline the share alerts and the button stays; after
	/// LoginUser the share goes to friend 1001 and the map XML is written into facebook.json.
	/// Booting with a launch URL carrying puzzleId 1001 imports and plays it as a second map; a
	/// later URL with request 1002 adds nothing.
	/// </summary>
	[Fact]
	public void AMapSharedFromTheListIsImportedByItsLaunchUrlAtStartAndOnResume()
	{
		// The cells are four boundaries, the bubble, then four boundaries: nine cells around the
		// single playable one.
		string ring = string.Concat(Enumerable.Repeat("<cell type=\"boundary\" />", 4));
		// bonusValue 30 is the marker later searched for in facebook.json to show the map was
		// uploaded.
		File.WriteAllText(Data("SavedMap01.xml"), "<level gridWidth=\"1\" gridHeight=\"1\"><info ammo=\"7\" maxAmmo=\"10\" bonusValue=\"30\" /><cells>" + ring + "<cell type=\"bubble\" bubbleType=\"bubbleNormal\" bubbleSize=\"1\" />" + ring + "</cells></level>");
		PlayerPrefs.SetInt("isEditorUnlocked", 1);
		StartReturningPlayer();
		Run("click ButtonPlay", "wait 3", "click LevelEditor", "wait 1", "click PopupLevelEditorButton(Clone)#1", "wait 1", "click " + List + "ButtonShare", "wait 0.1");
		Assert.Contains("ALERT Oops!: No internet connection.", Log);
		Assert.NotNull(Host.Find(List + "ButtonShare"));

		// Logging in directly lets the next share press reach the dialog and its answers.
		sbFacebookManager.Instance.LoginUser(false);
		Run("wait 0.1", "click " + List + "ButtonShare");
		Assert.Contains("Status \"Connecting...\"", Run("tree PopupLevelEditor(Clone)/Loading"));
		Assert.Null(Host.Find(List + "ShareAirDrop"));
		Run("answer 1", "wait 0.1", "answer 0");
		Assert.Contains("Facebook dialog apprequests: {\"message\":\"Try the puzzle I made in Globlins!\",\"data\":\"1001\"}", Log);
		Assert.Contains("ALERT Puzzle Shared", Log);
		Assert.Null(Host.Find("PopupLevelEditor(Clone)/Loading"));
		// The quotes appear backslash-escaped because the level XML is stored as a JSON string
		// value.
		Assert.Contains("bonusValue=\\\"30\\\"", File.ReadAllText(Data("facebook.json")));
		File.WriteAllText(Data("facebook.json"), File.ReadAllText(Data("facebook.json")).Replace("\"from\":\"1000\"", "\"from\":{\"id\":\"1000\",\"name\":\"Local User\"}"));	// the creator as the graph gives it

		// Set before Boot so the start sees the puzzle link.
		FacebookCombo.launchUrl = "https://apps.facebook.com/globlins/?puzzleId=1001";
		Host.Boot();
		Host.Wait(14);
		Assert.True(sbLevel.Instance is sbLevelEditorPlayMode);
		Assert.Equal(2, sbEditorData.Instance.GetMapCount());
		// SavedMap02 is the imported copy beside SavedMap01. It carries puzzle id 1001 and the
		// creator id taken from the rewritten from field.
		Assert.Equal("1001", sbEditorData.Instance.GetPuzzleIdFromRawLevelData(File.ReadAllText(Data("SavedMap02.xml"))));
		Assert.Contains("facebookId=\"1000\"", File.ReadAllText(Data("SavedMap02.xml")));
		// The second link arrives while the pause popup is open; the map count must stay at two
		// and the popup must close.
		Run("click ButtonPause", "url https://www.facebook.com/appcenter/globlins?fb_source=notification&request_ids=1002", "wait 3");
		Assert.Equal(2, sbEditorData.Instance.GetMapCount());
		Assert.DoesNotContain("\"1002\"", File.ReadAllText(Data("facebook.json")));
		Assert.Null(Host.Find("PopupEditorPause(Clone)"));
	}

	/// <summary>
	/// Google+ sign-in fails with an alert. A burst in a survival level raises killMonsters, and
	/// after a reboot the profile lists the Exterminator achievement as complete.
	/// </summary>
	[Fact]
	public void GooglePlusRefusesTheSignInAndBurstsAdvanceTheProfilesAchievement()
	{
		// Seeded at 999, one short of the 1,000 bursts the description asks for, so one burst in
		// the level completes it.
		PlayerPrefs.SetInt("achievement_monsterElimination", 999);
		StartPastWorld1();
		Run("click GooglePlusButton(Clone)/Anchor/Button", "answer 0");
		Assert.Contains("ALERT Login Failed: Could not sign in to Google+", Log);
		PlaySurvivalLevel();
		Run("click 02x01", "wait 3");
		Assert.True(sbGameData.Instance.GetAchievementValue("killMonsters") > 0);
		Host.Boot();
		Host.Wait(12);
		Run("click ButtonProfile", "wait 3", "click ButtonAchievements");
		Assert.Equal("achievementComplete", Host.Find("AchievementProfile(Clone)#14/Icon").GetComponent<UISprite>().spriteName);
		Assert.Contains("Title \"Exterminator\"\n    Description \"Burst 1,000 creatures.\"\n  AchievementProfile", Run("tree Achievements").Replace("\r", ""));
	}

	/// <summary>
	/// Pausing and resuming the app leaves the level paused, logs the drop-bank-full notification
	/// and the two-day and seven-day reminders, and asks for resume content.
	/// </summary>
	[Fact]
	public void PausingTheAppPausesTheLevelAndSchedulesTheNotifications()
	{
		StartPastWorld1();
		PlaySurvivalLevel();
		// Taking 30 drops out of the bank leaves it below full, so a refill notification gets
		// scheduled on pause.
		sbGameData.Instance.UpdateDropBank(-30, false);
		Run("pause", "resume", "wait 1");
		Assert.True(sbHUDController.Instance.isPaused);
		Assert.Contains(": Your drop bank is full again!", Log);
		Assert.Contains("NOTIFICATION in 2.00:00:00: The Globlins miss you!", Log);
		Assert.Contains("NOTIFICATION in 7.00:00:00: It's been a while!", Log);
		Assert.Contains("PlayHaven: no content for game_resume", Log);
	}
}
