/*
 * Builds string dictionaries of analytics fields and passes each one, with a comma-separated list
 * of event names, to ADBMobile.TrackCustomEvent. Every sender starts from the game-wide fields of
 * SetMainData, and most then add level fields through SetLevelData. Each sender then sets its own
 * keys, which overwrite any earlier key of the same name. A static flag links the restart and
 * start senders, so a restart report suppresses the next level-start report. Page names come
 * either from the main controller's current page or from fixed strings.
 */
using System.Collections.Generic;
using UnityEngine;

public class sbTracking
{
	/// <summary>
	/// Set by SendLevelRestartEvent and cleared by the next SendLevelStartEvent, which then sends
	/// nothing; until a start call arrives, the flag stays set.
	/// </summary>
	private static bool _isRestarting = false;
	
	/// <summary>
	/// Writes through the indexer, so keys already present are overwritten rather than throwing.
	/// </summary>
	private static void SetMainData(Dictionary<string, string> data)
	{
		data["gameTitle"] = "globlins";
		data ["appName"] = "app:globlins - google";
		data["businessUnit"] = "briretec";
		data ["orientation"] = "landscape";
		
		data["gameTestGroup"] = sbGameData.Instance.userGroup;
		data["gameProgression"] = "bulb:" + sbGameData.Instance.userTokens;
		data["gameCurrency"] = "coins:" + sbGameData.Instance.userCoins;
		data["gameTimeSpent"] = (sbGameData.Instance.statsTimePlayed / 60).ToString();
	}
	
    /// <summary>
    /// With a level, gameDetail joins the bank drops and four level counters, e.g.
    /// "drops:10:5:3:2:1"; without one it keeps the same five-slot shape with empty slots,
    /// "drops:10::::".
    /// </summary>
    private static void SetLevelData(Dictionary<string, string> data)
    {
        if (sbLevel.Instance)
        {
			data["gameDetail"] = "drops:" + sbGameData.Instance.dropsInBank + ":" + sbLevel.Instance.dropsStart + ":" + sbLevel.Instance.ammo + ":" + sbLevel.Instance.dropsGained + ":" + sbLevel.Instance.dropsPlaced;
            // Ids are shown one-based: world 0 and level 2 become "1:3".
            data["gameLevel"] = (sbGameData.Instance.currentWorldId + 1) + ":" + (sbGameData.Instance.currentLevelId + 1);
            data["gameScore"] = sbLevel.Instance.score.ToString();
            data["gameDetailLevel2"] = sbPowerUpManager.Instance ? "power ups:" + sbPowerUpManager.Instance.numOfPowerUpsUsedInLevel : "power ups not set";
        }
        else
        {
			data["gameDetail"] = "drops:" + sbGameData.Instance.dropsInBank + "::::";
            data["gameLevel"] = "level not set";
            data["gameScore"] = "score not set";
            data["gameDetailLevel2"] = "power ups not set";
        }
    }
	
	/// <summary>
	/// Matches prefixes of the lower-cased page name, so a page such as MenuWorld2 counts as world
	/// selection; any unmatched page is reported as in game.
	/// </summary>
	private static string GetPageName()
	{
		string page = sbMainController.Instance.currentPage.ToLower();
		if (page.StartsWith ("menuworld"))
		{
			return "briretec:globlins:world selection";
		}
		if (page.StartsWith ("menulevel"))
		{
			return "briretec:globlins:level selection";
		}
		if (page.StartsWith ("menumain"))
		{
			return "briretec:globlins:main menu";
		}
		return "briretec:globlins:in game";
	}

	public static void SendLevelStartEvent()
	{
		// The first start call after a restart clears the flag and sends nothing; later start
		// calls report normally.
		if (_isRestarting)
		{
			_isRestarting = false;
			return;
		}
		
		Dictionary<string, string> data = new Dictionary<string, string>();
		SetMainData (data);
		data ["contentType"] = "adbp:game start";
		// Only the world number goes in here, e.g. "game:2:start", and the level goes into
		// gameLevel; SetLevelData is not called, so the level detail keys are absent.
		data ["contentTypeLevel2"] = "game:" + (sbGameData.Instance.currentWorldId + 1) + ":start";
		data ["gameLevel"] = (sbGameData.Instance.currentWorldId + 1) + ":" + (sbGameData.Instance.currentLevelId + 1);
		data ["EventGameAction"] = "1";
		ADBMobile.TrackCustomEvent("event46", data);
	}
	
	public static void SendLevelWinEvent()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		SetMainData (data);
		SetLevelData (data);
		data ["contentType"] = "adbp:game start";
		// The win, lose and quit senders differ from each other only in this suffix.
		data ["contentTypeLevel2"] = "game:" + (sbGameData.Instance.currentWorldId + 1) + ":win";
		data ["EventGameAction"] = "1";
		ADBMobile.TrackCustomEvent("event46", data);
	}
	
	public static void SendLevelLoseEvent()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		SetMainData (data);
		SetLevelData (data);
		data ["contentType"] = "adbp:game start";
		data ["contentTypeLevel2"] = "game:" + (sbGameData.Instance.currentWorldId + 1) + ":lose";
		data ["EventGameAction"] = "1";
		ADBMobile.TrackCustomEvent("event46", data);
	}
	
	public static void SendLevelQuitEvent()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		SetMainData (data);
		SetLevelData (data);
		data ["contentType"] = "adbp:game start";
		data ["contentTypeLevel2"] = "game:" + (sbGameData.Instance.currentWorldId + 1) + ":quit";
		data ["EventGameAction"] = "1";
		ADBMobile.TrackCustomEvent("event46", data);
	}
	
	public static void SendLevelRestartEvent(string page)
	{
		// Set before sending so that the level start following this restart is not reported.
		_isRestarting = true;
		
		Dictionary<string, string> data = new Dictionary<string, string>();
		SetMainData (data);
		SetLevelData (data);
		// Overrides the score SetLevelData just wrote, so a restart always reports 0.
		data ["gameScore"] = "0";
		data ["contentType"] = "adbp:game start";
		data ["contentTypeLevel2"] = "game:" + (sbGameData.Instance.currentWorldId + 1) + ":restart";
		data ["page"] = page;
		data ["EventGameAction"] = "1";
		ADBMobile.TrackCustomEvent("event46", data);
	}
	
	public static void SendEditorStartEvent()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		SetMainData (data);
		data ["contentType"] = "adbp:game start";
		data ["contentTypeLevel2"] = "game:-1:start";
		// The editor reports fixed level values instead of values built from the current ids.
		data ["gameLevel"] = "-1:0";
		data ["EventGameAction"] = "1";
		ADBMobile.TrackCustomEvent("event46", data);
	}
	
	public static void SendStorePopupOpenedEvent()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		SetMainData (data);
		SetLevelData (data);
		data ["purchaseStep"] = "purchase:step 1:open store click";
		data ["interaction"] = "globlins:hard purchase:open store click";
		data ["page"] = GetPageName();
		data ["EventInteraction"] = "1";
		ADBMobile.TrackCustomEvent("event22", data);
	}
	
	public static void SendStorePackClickedEvent(string productId, string price)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		SetMainData (data);
		SetLevelData (data);
		// A semicolon-separated entry with an empty first field, the lower-cased id, quantity 1,
		// the price and two empty trailing fields; id "Pack1" with price "0.99" gives
		// ";pack1;1;0.99;;".
		data ["Products"] = ";" + productId.ToLower() + ";1;" + price + ";;";
		data ["purchaseStep"] = "purchase:step 2:select coins";
		data ["interaction"] = "globlins:hard purchase:select coins click:" + productId.ToLower();
		data ["page"] = GetPageName();
		data ["EventInteraction"] = "1";
		data ["EventSCAdd"] = "1";
		// Two events are named in the list, and each one has its own flag key in data.
		ADBMobile.TrackCustomEvent("scAdd,event22", data);
	}
	
	public static void SendStorePackBuyEvent(string productId, string price)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		SetMainData (data);
		SetLevelData (data);
		data ["Products"] = ";" + productId.ToLower() + ";1;" + price + ";;";
		data ["purchaseStep"] = "purchase:step 3:purchase complete";
		data ["interaction"] = "globlins:hard purchase:purchase complete:" + productId.ToLower();
		data ["page"] = GetPageName();
		data ["EventInteraction"] = "1";
		data ["EventPurchase"] = "1";
		ADBMobile.TrackCustomEvent("purchase,event22", data);
	}

	/// <summary>
	/// The gadget, power-up and continue senders use fixed page names instead of GetPageName.
	/// </summary>
	public static void SendGadgetsPopupOpenedEvent()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		SetMainData (data);
		SetLevelData (data);
		data ["interaction"] = "globlins:soft purchase:open store";
		data ["page"] = "briretec:globlins:gadget store";
		data ["EventInteraction"] = "1";
		ADBMobile.TrackCustomEvent("event22", data);
	}
	
	/// <summary>
	/// The name is lower-cased before use, so a null gadgetName throws before anything is sent.
	/// </summary>
	public static void SendGadgetsBuyEvent(string gadgetName)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		SetMainData (data);
		SetLevelData (data);
		data ["interaction"] = "globlins:soft purchase:select gadget click:" + gadgetName.ToLower();
		data ["page"] = "briretec:globlins:gadget store";
		data ["EventInteraction"] = "1";
		ADBMobile.TrackCustomEvent("event22", data);
	}
	
	public static void SendPowerUpBuyEvent(string powerUpName)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		SetMainData (data);
		SetLevelData (data);
		data ["interaction"] = "globlins:soft purchase:select power up click:" + powerUpName.ToLower();
		data ["page"] = "briretec:globlins:in game";
		data ["EventInteraction"] = "1";
		ADBMobile.TrackCustomEvent("event22", data);
	}

	public static void SendContinueBuyEvent()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		SetMainData (data);
		SetLevelData (data);
		data ["interaction"] = "globlins:soft purchase:select continue click";
		data ["page"] = "briretec:globlins:in game";
		data ["EventInteraction"] = "1";
		ADBMobile.TrackCustomEvent("event22", data);
	}
}
