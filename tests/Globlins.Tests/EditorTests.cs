/*
 * Tests the level editor through its menus: buying it, the maps list, placing cells, testing and
 * saving a map, the end and pause popups, and a damaged import. SaveMap writes map files straight
 * into the data folder before the game starts, and OpenMapsList unlocks the editor and opens the
 * list. Pick and Put then build a map cell by cell. Checks read the saved XML and PNG files, the
 * cells' components and the text trees of the popups.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// The level editor: unlocking it, the maps list, editing, saving and play-testing, the pause menus, a corrupt import.
public class EditorTests : GameTest
{
	const string List = "PopupLevelEditor(Clone)/Buttons/", End = "PopupEditorEndGame(Clone)/Buttons/", Menu = "PopupEditorMenu(Clone)/";
	static string Data(string file) { return Application.persistentDataPath + "/" + file; }

	/// A saved map of one cell inside the ring
	static void SaveMap(int id, int ammo, int best, string cell)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		// Four boundary cells before and four after the one cell make nine, a 3 by 3 grid for a 1
		// by 1 level with its ring. ammo becomes the tank size and bonusValue the best score shown
		// in the list.
		string ring = string.Concat(Enumerable.Repeat("<cell type=\"boundary\" />", 4));
		File.WriteAllText(Data("SavedMap0" + id + ".xml"), "<level gridWidth=\"1\" gridHeight=\"1\"><info ammo=\"" + ammo + "\" maxAmmo=\"10\" bonusValue=\"" + best + "\" /><cells>" + ring + cell + ring + "</cells></level>");
	}
	const string Bubble1 = "<cell type=\"bubble\" bubbleType=\"bubbleNormal\" bubbleSize=\"1\" />";

	/// From the main menu to the maps list, the editor bought
	void OpenMapsList()
	{
		// With isEditorUnlocked set beforehand there is no purchase step, so clicking LevelEditor
		// opens the maps list.
		PlayerPrefs.SetInt("isEditorUnlocked", 1);
		StartReturningPlayer();
		Run("click ButtonPlay", "wait 3", "click LevelEditor", "wait 1");
	}

	void Pick(string palette, int item, int parameter)
	{
		// Opens a palette, selects its item, then selects the parameter item; Put then places that
		// choice on each named cell.
		Run("click " + palette + "/Frame", "click " + palette + "/Selections/SelectionItem" + item, "click Parameter/Selections/SelectionItem" + parameter);
	}

	void Put(params string[] cells) { foreach (string cell in cells) Run("click " + cell + "/Background"); }

	T Cell<T>(string name) where T : sbCell { return Host.Find("LevelEditor(Clone)/" + name).GetComponent<T>(); }

	[Fact]
	public void TheEditorIsBoughtWithCoinsOrOpensTheStoreThenOpensTheMapsList()
	{
		StartReturningPlayer();
		Run("click ButtonPlay", "wait 3", "click LevelEditor");
		Assert.Contains("Price \"1,000\"", Run("tree LevelEditor"));
		Run("click Purchase", "wait 1");
		Assert.NotNull(Host.Find("PopupStore(Clone)"));
		Assert.False(sbGameData.Instance.isEditorUnlocked);
		sbGameData.Instance.UpdateCoins(1400);
		// 1,400 + 100 coins covers the 1,000 price and leaves 500; the same click with too few
		// coins had opened the store instead.
		Run("click Purchase", "click LevelEditor", "wait 1");
		Assert.True(sbGameData.Instance.isEditorUnlocked);
		Assert.Equal(500, sbGameData.Instance.userCoins);
		Assert.Null(Host.Find("Purchase"));
		Assert.Contains("Label \"Create\"", Run("tree PopupLevelEditor(Clone)"));
	}

	[Fact]
	public void TheMapsListShowsNewestFirstWithTheirGoalsAndDeletesAfterConfirming()
	{
		SaveMap(1, 7, 30, Bubble1);
		SaveMap(2, 10, 0, Bubble1);
		// Only map 1 gets a screenshot, so map 2, with best score 0, should show the default icon
		// and the not-won text.
		File.WriteAllBytes(Data("SavedMap01.png"), new Texture2D(128, 128).EncodeToPNG());
		OpenMapsList();
		string grid = Run("tree Grid").Replace("\r", "");
		// The list runs newest first: Create, then map 2 unwon, then map 1 with its screenshot,
		// tank 7 and best score 30.
		Assert.Matches("Create a new puzzle!\"\n.*\n.*Background\n *DefaultEditorIcon\n *DescriptionIncomplete1 \"This puzzle has not been won yet.\"\n.*\n.*\n *Background\n *ScreenShot\n *DescriptionComplete1 \"Tank size: 7\"\n *DescriptionComplete2 \"Best score: 30\"", grid);

		Run("click PopupLevelEditorButton(Clone)#2", "wait 1");
		Assert.Contains("Title \"Puzzle 1\"", Run("tree PopupLevelEditor(Clone)"));
		Assert.Contains("Label \"Play\"", Run("tree " + List + "ButtonPlay"));
		Run("click " + List + "ButtonDelete", "wait 1", "click PopupEditorDeleteConfirmation(Clone)/Buttons/ButtonCancel", "wait 1");
		Assert.True(File.Exists(Data("SavedMap01.xml")));
		Run("click PopupLevelEditorButton(Clone)#2", "wait 1", "click " + List + "ButtonDelete", "wait 1", "click PopupEditorDeleteConfirmation(Clone)/Buttons/ButtonDelete", "wait 1");
		Assert.False(File.Exists(Data("SavedMap01.xml")) || File.Exists(Data("SavedMap01.png")));
		// Splitting on the name and subtracting one counts its occurrences; Create and map 2
		// remain.
		Assert.Equal(2, Run("tree Grid").Split("PopupLevelEditorButton").Length - 1);
		Run("click PopupLevelEditor(Clone)/ButtonClose", "wait 1");
		Assert.Null(Host.Find("PopupLevelEditor(Clone)"));
		Assert.NotNull(Host.Find("MenuWorldSelection(Clone)"));
	}

	[Fact]
	public void TheEditorPlacesEachKindWithItsParameterErasesAndKeepsTheOuterRing()
	{
		OpenMapsList();
		Run("click " + List + "ButtonPlay", "wait 3");
		// A new map has 63 cells, its boundary ring included.
		Assert.Equal(63, sbLevel.Instance.cells.Length);
		string[] bubbles = { "01x01", "01x02", "01x03", "01x04" };
		// Bubble items 1 to 4 go into row 01 with sizes 4 down to 1; the builder then erases
		// 01x04, so only the first three are checked.
		for (int i = 0; i < 4; i++) { Pick("Bubble", i + 1, 4 - i); Put(bubbles[i]); }
		int[] parameters = { 1, 2, 3, 4, 1, 2, 5 };
		// Element items 1 to 7 go into row 03, and item 1 leaves a boundary. The last choice, item
		// 7 with parameter 5, is also put on the ring cell 00x03, which stays boundary, and on
		// 05x07.
		for (int i = 0; i < 7; i++) { Pick("Element", i + 1, parameters[i]); Put("03x0" + (i + 1)); }
		Put("00x03", "05x07");
		Run("click Builder/Frame");
		Put("01x04");

		for (int i = 0; i < 3; i++)
		{
			sbBubbleEditor bubble = Cell<sbBubbleEditor>(bubbles[i]);
			Assert.Equal((sbBubble.BubbleType)i, bubble.bubbleType);
			Assert.Equal(4 - i, bubble.bubbleSize);
			// Substring(6) drops the first six letters of the type name, so bubbleDouble at size 3
			// would give editorBubbleIconDouble3.
			Assert.Equal("editorBubbleIcon" + bubble.bubbleType.ToString().Substring(6) + (4 - i), bubble.bubbleParts.transform.Find("bubble_bodyIn").GetComponent<SpriteRenderer>().sprite.name);
		}
		Assert.Equal(sbCell.Type.empty, Cell<sbCell>("01x04").type);
		Assert.Equal(sbCell.Type.boundary, Cell<sbCell>("03x01").type);
		Assert.Equal(sbCell.Type.boundary, Cell<sbCell>("00x03").type);
		int[] states = { 1, 3, 3, 0, 1, 4 };	// orientation 0-1, blink seconds 1-5, direction 0-3, colour 0-4
		for (int i = 2; i <= 7; i++)
		{
			sbElement element = Cell<sbElement>("03x0" + i);
			Assert.Equal((sbElement.ElementType)(i - 1), element.elementType);
			Assert.Equal(states[i - 2], element.elementState);
		}
		Assert.Equal(4, Cell<sbElement>("05x07").elementState);
	}

	[Fact]
	public void ATestSavesTheMapAndItsScreenshotAWinKeepsTheBestScoreAndTheSavedMapReloads()
	{
		OpenMapsList();
		Run("click " + List + "ButtonPlay", "wait 3");
		Pick("Bubble", 2, 4);
		Put("02x03");
		// Saving from the pause menu writes StoredMap.xml and StoredScreen.png and starts play
		// mode on the map.
		Run("click ButtonPause", "wait 1", "click " + Menu + "Buttons/ButtonBack", "wait 1", "click ButtonSave", "wait 3");	// the pause's save keeps the map to test
		Assert.Contains("bubbleType=\"bubbleDouble\" bubbleSize=\"4\"", File.ReadAllText(Data("StoredMap.xml")));
		byte[] png = File.ReadAllBytes(Data("StoredScreen.png"));
		// Bytes 19 and 23 are the low bytes of the PNG header's width and height, both 128 here.
		Assert.Equal(128, png[19]);
		Assert.Equal(128, png[23]);
		Assert.NotNull(sbLevelEditorPlayMode.Instance);

		// A click on the bubble wins. Quitting with save keeps the best score for map 1 and
		// removes the stored test map.
		Run("click 02x03", "wait 4");
		string end = Run("tree PopupEditorEndGame(Clone)");
		Assert.Contains("LevelName \"Level Complete!\"", end);
		Assert.Contains("BonusGoal \"Best score: " + sbLevel.Instance.score + "\"", end);
		Run("click " + End + "ButtonQuit", "click " + End + "ButtonSaveYes", "wait 4");
		Assert.Contains("DescriptionComplete2 \"Best score: " + sbEditorData.Instance.GetBestScoreById(1) + "\"", Run("tree Grid"));
		Assert.False(File.Exists(Data("StoredMap.xml")));

		Run("click PopupLevelEditorButton(Clone)#1", "wait 1", "click " + List + "ButtonEdit", "wait 3");
		// Every type attribute in the saved file, in order, must match the loaded cells' types, so
		// the reload keeps the layout.
		var types = System.Text.RegularExpressions.Regex.Matches(File.ReadAllText(Data("SavedMap01.xml")), " type=\"(\\w+)").Select(m => m.Groups[1].Value);
		Assert.Equal(types, sbLevel.Instance.cells.Select(c => c.type.ToString()));
		Assert.Equal(sbBubble.BubbleType.bubbleDouble, Cell<sbBubbleEditor>("02x03").bubbleType);
		Run("click ButtonPause", "wait 1");
		Assert.Contains("BonusGoal \"Best score: ", Run("tree " + Menu));
		Run("click " + Menu + "Buttons/ButtonBack", "wait 1");
		// Changing a map that has been won puts its pause goal back to the unwon text.
		Pick("Bubble", 1, 1);
		Put("02x04");
		Run("click ButtonPause", "wait 1");
		Assert.Contains("BonusGoal \"Win it to complete it!\"", Run("tree " + Menu));
	}

	[Fact]
	public void ALossShowsTheFailStateAndTheEndPopupRestartsGoesBackToTheEditorAndQuits()
	{
		// With ammo 1, a single shot at 01x01 ends the test in a loss, and restarting gives that
		// one shot back.
		SaveMap(1, 1, 5, Bubble1);
		OpenMapsList();
		Run("click PopupLevelEditorButton(Clone)#1", "wait 1", "click " + List + "ButtonPlay", "wait 3", "click 01x01", "wait 3");
		Assert.Contains("LevelName \"Level Failed\"", Run("tree PopupEditorEndGame(Clone)"));
		Run("click " + End + "ButtonRestart", "wait 3");
		Assert.Null(Host.Find("PopupEditorEndGame(Clone)"));
		Assert.Equal(1, sbLevel.Instance.ammo);
		Run("click 01x01", "wait 3", "click " + End + "ButtonBuilder", "wait 3");
		Assert.NotNull(sbLevelEditor.Instance);
		Pick("Bubble", 1, 4);
		Put("01x01");
		// Quitting without saving leaves the file's best score of 5 and bubble size 1, even though
		// a size 4 bubble had been tested.
		Run("click ButtonSave", "wait 3", "click 01x01", "wait 4", "click " + End + "ButtonQuit", "click " + End + "ButtonSaveNo", "wait 4");
		Assert.Matches("bonusValue=\"5\".*bubbleSize=\"1\"", File.ReadAllText(Data("SavedMap01.xml")));
		Assert.NotNull(Host.Find("PopupLevelEditor(Clone)"));
	}

	[Fact]
	public void PausingTheEditorSavesAndItsMenusResumeRestartGoBackAndQuit()
	{
		OpenMapsList();
		Run("click " + List + "ButtonPlay", "wait 3");
		Pick("Bubble", 1, 4);
		Put("02x03");
		Run("click ButtonPause", "wait 1");
		// Pausing the editor writes the map in progress to StoredMap.xml; cancelling the quit
		// confirmation keeps the pause menu open.
		Assert.Contains("bubbleSize=\"4\"", File.ReadAllText(Data("StoredMap.xml")));
		Assert.Contains("MainGoal \"This puzzle has not been won yet.\"", Run("tree " + Menu));
		Run("click " + Menu + "Buttons/ButtonBack", "wait 1", "click ButtonPause", "wait 1");
		Run("click " + Menu + "Buttons/ButtonQuit", "click " + Menu + "Buttons/ButtonCancel");
		Assert.NotNull(Host.Find(Menu + "Content/LevelName"));
		Run("click " + Menu + "Buttons/ButtonQuit", "click " + Menu + "Buttons/ButtonSaveYes", "wait 4");
		Assert.Contains("bubbleSize=\"4\"", File.ReadAllText(Data("SavedMap01.xml")));

		const string Pause = "PopupEditorPause(Clone)/Buttons/";
		Run("click PopupLevelEditorButton(Clone)#1", "wait 1", "click " + List + "ButtonPlay", "wait 3", "click ButtonPause", "wait 1");
		Assert.Contains("LevelName \"Puzzle 01\"", Run("tree PopupEditorPause(Clone)"));
		Run("click " + Pause + "ButtonBack", "wait 1");
		Assert.False(sbLevel.Instance.isPaused);
		Run("click 02x03", "click ButtonPause", "click " + Pause + "ButtonRestart", "wait 3");
		// After one shot, restarting in play mode brings the ammo back to the full 10.
		Assert.Equal(10, sbLevel.Instance.ammo);
		Run("click ButtonPause", "click " + Pause + "ButtonBuilder", "wait 3");
		Assert.NotNull(sbLevelEditor.Instance);
		Run("click ButtonSave", "wait 3", "click ButtonPause", "click " + Pause + "ButtonQuit", "wait 4");
		Assert.NotNull(Host.Find("PopupLevelEditor(Clone)"));
	}

	[Fact]
	public void ACorruptImportShowsTheDamagedPuzzlePopupAndIsCleared()
	{
		// A cut-off XML string left as the pending import must show the damaged-file popup at the
		// start and be cleared to empty.
		PlayerPrefs.SetString("importedData", "<level gridWidth=");
		StartReturningPlayer();
		Assert.Contains("Text \"This puzzle file is damaged and cannot be opened.\"", Run("tree PopupFileCorruption(Clone)"));
		Assert.Equal("", PlayerPrefs.GetString("importedData"));
		Run("click ButtonOk", "wait 1");
		Assert.Null(Host.Find("PopupFileCorruption(Clone)"));
		Assert.NotNull(Host.Find("MenuMain(Clone)"));
	}
}
