using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

/// The player's progress and settings (kept in PlayerPrefs), the worlds read from Xml/worlds, and the game's prices
public class sbGameData
{
	/// A world of the adventure: its node in Xml/worlds and the bulbs won on each of its levels
	public class WorldInfo
	{
		public XmlNode xmlNode;		/// The world node, whose children are the level nodes
		public int[] levelTokens;	/// Bulbs won per level (0, 1 or 2)
		
		public int levelsCompleted
		{
			get
			{
				int count = 0;
				foreach(int tokens in levelTokens)
					if(tokens > 0)
						count++;
				return count;
			}
		}
	}
	
	#region Constants
	
	public static readonly int[] coinPacks = { 500, 1200, 2500, 5500, 12000 };	/// Coins of the store's packs coinPack1..5
	public const int maxDropsInBank = 50;
	public const long dropRechargeTicks = TimeSpan.TicksPerMinute * 3;			/// One drop back in the bank every 3 minutes
	public static readonly int[] continuePrices = { 50, 100, 150 };				/// Per world
	public static readonly int[] powerUpUndoPrices = { 25, 50, 75 };			/// Per world
	public static readonly int[] powerUpTransmutePrices = { 50, 75, 100 };		/// Per world
	public const int scorePerCoin = 10;
	public const float scoreComboMultiplier = 1.0f;
	public const int editorPrice = 1000;
	public const int hoursToRefillFriend = 24;
	public const int priceRefreshFriendsPerDay = 100;
	public const int minimumAge = 13;
	
	#endregion
	
	#region Properties
	
	static sbGameData _instance;
	public static sbGameData Instance
	{
		get
		{
			if(_instance == null)
				_instance = new sbGameData();
			return _instance;
		}
	}
	
	/// This build is the free one: drop bank, refill and continue purchases
	public bool isFreeVersion { get { return true; } }
	
	public WorldInfo[] worldInfo { get; private set; }
	public int currentWorldId;
	public int currentLevelId;
	public string currentLevelName = "1";
	public int lastLevelCompleted = -1;		/// Id of the level just won, for its unlock effect on the map
	public string versionNumber = string.Empty;
	
	/// World just completed (-1 if none), for the unlock animation of the world selection
	public int worldCompleted { get { return PlayerPrefs.GetInt("worldCompleted", -1); } }
	public int userCoins { get { return PlayerPrefs.GetInt("userCoins", 100); } }
	public int dropsInBank { get { return PlayerPrefs.GetInt("dropsInBank", maxDropsInBank); } private set { PlayerPrefs.SetInt("dropsInBank", value); } }
	/// Ticks from which the next drop is counted
	public long lastDropRechargeTime { get { return long.Parse(PlayerPrefs.GetString("lastDropRechargeTime", "0")); } private set { PlayerPrefs.SetString("lastDropRechargeTime", value.ToString()); } }
	
	public int statsTimePlayed { get { return PlayerPrefs.GetInt("statsTimePlayed", 0); } set { PlayerPrefs.SetInt("statsTimePlayed", value); } }
	public int statsMonsterBurst { get { return PlayerPrefs.GetInt("statsMonsterBurst", 0); } set { PlayerPrefs.SetInt("statsMonsterBurst", value); } }
	public int statsRedMonsterBurst { get { return PlayerPrefs.GetInt("statsRedMonsterBurst", 0); } set { PlayerPrefs.SetInt("statsRedMonsterBurst", value); } }
	public int statsGreenMonsterBurst { get { return PlayerPrefs.GetInt("statsGreenMonsterBurst", 0); } set { PlayerPrefs.SetInt("statsGreenMonsterBurst", value); } }
	public int statsBlueMonsterBurst { get { return PlayerPrefs.GetInt("statsBlueMonsterBurst", 0); } set { PlayerPrefs.SetInt("statsBlueMonsterBurst", value); } }
	public int statsDropsUsed { get { return PlayerPrefs.GetInt("statsDropsUsed", 0); } set { PlayerPrefs.SetInt("statsDropsUsed", value); } }
	public int statsBiggestCombo { get { return PlayerPrefs.GetInt("statsBiggestCombo", 0); } set { PlayerPrefs.SetInt("statsBiggestCombo", value); } }
	public int statsHintsUsed { get { return PlayerPrefs.GetInt("statsHintsUsed", 0); } set { PlayerPrefs.SetInt("statsHintsUsed", value); } }
	
	public bool isSoundMuted { get { return PlayerPrefs.GetInt("isSoundMuted", 0) == 1; } }
	public bool isMusicMuted { get { return PlayerPrefs.GetInt("isMusicMuted", 0) == 1; } }
	public string language { get { return PlayerPrefs.GetString("language", "English"); } set { SetString("language", value); } }
	public bool isEditorUnlocked { get { return PlayerPrefs.GetInt("isEditorUnlocked", 0) == 1; } set { SetFlag("isEditorUnlocked", value); } }
	
	public string userFacebookId { get { return PlayerPrefs.GetString("userFacebookId", string.Empty); } }
	public string userDropFriends { get { return PlayerPrefs.GetString("userDropFriends", string.Empty); } }
	public bool showFacebookFriends { get { return PlayerPrefs.GetInt("showFacebookFriends", 1) == 1; } }
	public string userGroup { get { return PlayerPrefs.GetString("userGroup", "A"); } }
	
	public bool isEditorTutorialCompleted { get { return PlayerPrefs.GetInt("editorTutorial", 0) == 1; } }
	public bool isGadgetTutorialCompleted { get { return PlayerPrefs.GetInt("gadgetTutorial", 0) == 1; } }
	public bool isFacebookTutorialCompleted { get { return PlayerPrefs.GetInt("facebookTutorial", 0) == 1; } }
	
	/// All the bulbs won
	public int userTokens
	{
		get
		{
			int count = 0;
			for(int i = 0; i < worldInfo.Length; i++)
				count += GetWorldTokens(i);
			return count;
		}
	}
	
	#endregion
	
	#region Variables
	
	List<int> _videosSeenThisSession = new List<int>();	/// Videos marked as seen for this session only
	
	#endregion
	
	#region Methods
	
	/// Read the worlds and the saved bulbs, and apply the saved settings
	public void LoadData()
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(Resources.Load<TextAsset>("Xml/worlds").text);
		XmlNodeList worlds = doc.DocumentElement.ChildNodes;
		
		worldInfo = new WorldInfo[worlds.Count];
		for(int i = 0; i < worlds.Count; i++)
		{
			worldInfo[i] = new WorldInfo();
			worldInfo[i].xmlNode = worlds.Item(i);
			worldInfo[i].levelTokens = new int[worlds.Item(i).ChildNodes.Count];
			string[] saved = PlayerPrefs.GetString("levelTokens" + i, string.Empty).Split(',');
			for(int j = 0; j < saved.Length && j < worldInfo[i].levelTokens.Length; j++)
				if(saved[j] != string.Empty)
					worldInfo[i].levelTokens[j] = int.Parse(saved[j]);
		}
		
		if(!PlayerPrefs.HasKey("userGroup"))
			PlayerPrefs.SetString("userGroup", UnityEngine.Random.value < 0.5f ? "A" : "B");
		
		_videosSeenThisSession.Clear();
		if(sbSoundManager.Instance != null)
			sbSoundManager.Instance.SetMusicMuting(isMusicMuted);
		Save();
	}
	
	void Save()
	{
		PlayerPrefs.Save();
	}
	
	void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		Save();
	}
	
	void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
		Save();
	}
	
	void SetFlag(string key, bool value)
	{
		SetInt(key, value ? 1 : 0);
	}
	
	public void SaveStats()
	{
		Save();
	}
	
	public void UpdateCoins(int delta)
	{
		SetInt("userCoins", userCoins + delta);
	}
	
	/// Add (or remove) drops; a recharge moves the recharge time forward by the drops it gives and stops at the maximum
	public void UpdateDropBank(int delta, bool isRecharge)
	{
		// The recharge starts counting when the bank stops being full
		if(dropsInBank >= maxDropsInBank && dropsInBank + delta < maxDropsInBank)
			lastDropRechargeTime = DateTime.Now.Ticks;
		else if(isRecharge)
			lastDropRechargeTime += delta * dropRechargeTicks;
		
		dropsInBank = Mathf.Max(0, dropsInBank + delta);
		if(isRecharge)
			dropsInBank = Mathf.Min(dropsInBank, maxDropsInBank);
		Save();
	}
	
	#region Levels and worlds
	
	public int GetLevelTokens(int worldId, int levelId)
	{
		if(worldId >= worldInfo.Length || levelId >= worldInfo[worldId].levelTokens.Length)
			return 0;
		return worldInfo[worldId].levelTokens[levelId];
	}
	
	public int GetWorldTokens(int worldId)
	{
		int count = 0;
		foreach(int tokens in worldInfo[worldId].levelTokens)
			count += tokens;
		return count;
	}
	
	/// Keep the bulbs won on the current level if more than before; completes the world when all its levels are won
	/// <returns>The bulbs gained</returns>
	public int UpdateLevelTokens(int tokens)
	{
		WorldInfo world = worldInfo[currentWorldId];
		int gain = Mathf.Max(0, tokens - world.levelTokens[currentLevelId]);
		if(gain > 0)
		{
			world.levelTokens[currentLevelId] += gain;
			SetString("levelTokens" + currentWorldId, string.Join(",", world.levelTokens));
			UpdateCoins(gain);
			if(world.levelsCompleted == world.levelTokens.Length)
				CompleteWorld(currentWorldId);
		}
		return gain;
	}
	
	public bool IsWorldUnlocked(int worldId)
	{
		return worldId == 0 || IsWorldComplete(worldId - 1);
	}
	
	public bool IsWorldComplete(int worldId)
	{
		return PlayerPrefs.GetInt("worldComplete" + worldId, 0) == 1;
	}
	
	/// Mark the world complete, the first time only, which unlocks the next one
	public void CompleteWorld(int worldId)
	{
		if(!IsWorldComplete(worldId))
		{
			PlayerPrefs.SetInt("worldComplete" + worldId, 1);
			SetInt("worldCompleted", worldId);
		}
	}
	
	/// The world completion has been shown
	public void ResetBossNotification()
	{
		SetInt("worldCompleted", -1);
	}
	
	public int GetNumberOfUnlockedEpisodes()
	{
		int count = 0;
		for(int i = 0; i < worldInfo.Length; i++)
			if(IsWorldUnlocked(i))
				count++;
		return count;
	}
	
	public int GetNumberOfCompletedLevels()
	{
		int count = 0;
		foreach(WorldInfo world in worldInfo)
			count += world.levelsCompleted;
		return count;
	}
	
	/// The keys are the completed worlds, each opening the next
	public int GetNumberOfKeys()
	{
		int count = 0;
		for(int i = 0; i < worldInfo.Length; i++)
			if(IsWorldComplete(i))
				count++;
		return count;
	}
	
	public bool HasSeenVideo(int worldId)
	{
		return _videosSeenThisSession.Contains(worldId) || PlayerPrefs.GetInt("videoSeen" + worldId, 0) == 1;
	}
	
	/// <param name="forThisSessionOnly">Not saved: the video plays again at the next start</param>
	public void SetVideoAsSeen(int worldId, bool forThisSessionOnly)
	{
		if(forThisSessionOnly)
			_videosSeenThisSession.Add(worldId);
		else
			SetFlag("videoSeen" + worldId, true);
	}
	
	#endregion
	
	#region Settings
	
	public void ToggleSoundMuting() { SetFlag("isSoundMuted", !isSoundMuted); }
	
	public void ToggleMusicMuting()
	{
		SetFlag("isMusicMuted", !isMusicMuted);
		sbSoundManager.Instance.SetMusicMuting(isMusicMuted);
	}
	
	public void UpdateUsersAge(int age) { SetInt("userAge", age); }
	public bool isUserOldEnough() { return PlayerPrefs.GetInt("userAge", 0) >= minimumAge; }
	public void UpdateSavedUsersFacebookId(string id) { SetString("userFacebookId", id); }
	public void UpdateSavedDropFriendData(string json) { SetString("userDropFriends", json); }
	public void UpdateShowFacebookFriendsValue(bool show) { SetFlag("showFacebookFriends", show); }
	public bool CanShowRateMyApp() { return PlayerPrefs.GetInt("hideRateMyApp", 0) == 0; }
	public void HideRateMyApp() { SetFlag("hideRateMyApp", true); }
	
	#endregion
	
	#region Tutorials, gadgets, achievements and menus
	
	public void HasUserSeenEditorTutorial(bool seen) { SetFlag("editorTutorial", seen); }
	public void HasUserSeenGadgetTutorial(bool seen) { SetFlag("gadgetTutorial", seen); }
	public void HasUserSeenFacebookTutorial(bool seen) { SetFlag("facebookTutorial", seen); }
	public void HasUserSeenExtraDropTutorial(bool seen) { SetFlag("extraDropTutorial", seen); }
	
	/// <returns>The sbGadget.State of the gadget</returns>
	public int GetGadgetState(string gadget) { return PlayerPrefs.GetInt("gadget_" + gadget, 0); }
	public void SetGadgetState(string gadget, int state) { SetInt("gadget_" + gadget, state); }
	public int GetAchievementValue(string achievement) { return PlayerPrefs.GetInt("achievement_" + achievement, 0); }
	public void SetAchievementValue(string achievement, int value) { SetInt("achievement_" + achievement, value); }
	
	public float GetWorldSelectionOffset()
	{
		return PlayerPrefs.GetFloat("worldSelectionOffset", 0.0f);
	}
	
	public void SetWorldSelectionOffset(float offset)
	{
		PlayerPrefs.SetFloat("worldSelectionOffset", offset);
	}
	
	public float GetLevelSelectionOffset(int worldId)
	{
		return PlayerPrefs.GetFloat("levelSelectionOffset" + worldId, 0.0f);
	}
	
	public void SetLevelSelectionOffset(int worldId, float offset)
	{
		PlayerPrefs.SetFloat("levelSelectionOffset" + worldId, offset);
	}
	
	#endregion
	
	#endregion
}
