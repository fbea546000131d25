using System;
using System.IO;
using System.Xml;
using System.Text;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class sbMainController : SingletonMonoBehaviour<sbMainController>
{
	enum ImportedLevelOutcome
	{
		None,
		Created,
		Corrupted
	}
	
	#region Properties
	
	/// The loading state of the game
	public bool isLoading { get; private set; }
	
	/// The name of the prefab of the current open object
	public string currentPage 
	{
		get
		{
			// Empty while no menu or scene is open, for example before the first menu is created
			// or during a scene switch.
			if(_currentObject != null)
				return _currentObject.name;
			return string.Empty;
		}
	}
	
	/// The selected object
	public GameObject selectedObject { get; set; }
	
	#endregion
	
	#region Variables
		
	GameObject _currentObject;				/// The object instantiated by the controller
	public Action onLoadLevel;				/// Action triggered when the level is to be loaded
	public Action<string> onTextAssetLoaded;/// Action triggered once the saved level is loaded
	public Action onAgeGateCallBack;
	bool _gameServiceLoggedIn;
	bool _hasAgeGateBeenAsked = false;
	#endregion
	
	#region Methods
	
	#region MonoBehaviour Methods
	void Awake()
	{
		StartCoroutine("LoadGame");
	}
	
	IEnumerator LoadGame()
	{
		// Add the Fade prefab
		NGUITools.AddChild(gameObject, Resources.Load("Prefabs/Fade") as GameObject);
		yield return null;
				
		// Load the game data and editor data
		sbGameData.Instance.LoadData();
		sbEditorData.Instance.LoadData();
		
		// Set Version Number
		GameObject menuCredits = Resources.Load("Menus/MenuCredits") as GameObject;
		// The version shown in the credits menu prefab is used as the game's version number.
		sbGameData.Instance.versionNumber = menuCredits.transform.FindChild("Version").FindChild("BundleVersion").GetComponent<UILabel>().text;
		
		// Display Lorrorio logo
		GameObject splashScreen = NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Prefabs/LorrorioLogo"));
		
		SingletonMonoBehaviour<CameraFade>.Instance.Fade(true, 0.5f);

		while(SingletonMonoBehaviour<CameraFade>.Instance.isFading)
			yield return null;
		
		// Wait a while
		float time = Time.time;
		
		// Change the current localization if it's different
		string currentLanguage = sbGameData.Instance.language;
		// An unknown or missing saved language falls back to English, both in the save data and in
		// Localization.
		bool doesLanguageExist = false;
		for(int i = 0; i < Localization.instance.languages.Length; i++)
		{
			if(currentLanguage == Localization.instance.languages[i].name)
			{
				doesLanguageExist = true;
				Localization.instance.currentLanguage = currentLanguage;
				break;
			}
		}
		if(!doesLanguageExist)
		{
			sbGameData.Instance.language = "English";
			Localization.instance.currentLanguage = "English";
		}
		
		// add facebook manager as 1st object and play sound 
		// when initialized, will be connected and available to Unity
		Instantiate( Resources.Load<GameObject>( "Prefabs/FacebookGloblins" ));
		
		Shader.WarmupAllShaders();
		
		// initialize game share functionality
		sbGadget.Init();
		
		// Preload the blitz boards of every world
		XmlDocument blitzXml = new XmlDocument();
		blitzXml.LoadXml(sbTools.LoadTextAsset("Xml/blitz"));
		sbLevelBlitz.Preload(blitzXml.SelectSingleNode("/blitz"));
		
		while(Time.time - time < 1.0f)
			yield return null;
	
		SingletonMonoBehaviour<CameraFade>.Instance.Fade(false, 0.5f);
		
		while(SingletonMonoBehaviour<CameraFade>.Instance.isFading)
			yield return null;
		
		time = Time.time;
		
		DestroyImmediate(splashScreen);
		yield return null;
		
		// Display title screen
		splashScreen = NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Prefabs/TitleScreen"));
		yield return null;
		
		SingletonMonoBehaviour<CameraFade>.Instance.Fade(true, 0.5f);
		
		while(SingletonMonoBehaviour<CameraFade>.Instance.isFading)
			yield return null;
		
		// The age gate is asked only once per install. The coroutine waits until the callback gets
		// a valid age and sets both this PlayerPrefs flag and _hasAgeGateBeenAsked.
		if(PlayerPrefs.GetInt("hasAgeBeenAsked", 0) == 0)
		{
			PromptAgeGate();
			while(!_hasAgeGateBeenAsked)
			{
				yield return null;
			}
		}
		
		// Controller to enable ingame advertising
		Instantiate(Resources.Load("Prefabs/PlayHaven"));
		
		// Controller to enable ingame purchases
		StoreManager.purchaseSuccessfulEvent += OnPurchaseSuccessful;
		StoreManager.purchaseFailedEvent += OnPurchaseFailed;
		StoreManager.Init(((TextAsset)Resources.Load("Xml/products")).text);
		
		yield return new WaitForSeconds(1.0f);
		
		// if the user used the share feature from facebook to jump start the current game session
		// get the url and parse it based on facebook docs
		SingletonMonoBehaviour<sbFacebookManager>.Instance.ParseLaunchUrl();
		
		// The launch URL has to be parsed before HasImportedLevel runs, since the imported level
		// is read from PlayerPrefs.
		while(!SingletonMonoBehaviour<sbFacebookManager>.Instance.launchUrlParsed)
			yield return null;
		
		// Check for an imported level
		ImportedLevelOutcome hasImportedLevel = HasImportedLevel();
		
		// If there's a level, load it
		if(hasImportedLevel == ImportedLevelOutcome.Created)
			CreateEditorPlayMode(null);
		else if(sbGameData.Instance.HasSeenVideo(0))
			_currentObject = NGUITools.AddChild(gameObject, Resources.Load("Menus/MenuMain") as GameObject);
		
		// Say that all videos have been seen for now to not have them pop each time a new world is launched
		for(int i = 1; i < sbGameData.Instance.worldInfo.Length; i ++)
			sbGameData.Instance.SetVideoAsSeen(i, true);
		
		while(Time.time - time < 1.0f)
			yield return null;
				
		SingletonMonoBehaviour<CameraFade>.Instance.Fade(false, 0.5f);
		
		while(SingletonMonoBehaviour<CameraFade>.Instance.isFading)
			yield return null;
		
		DestroyImmediate(splashScreen);
		splashScreen = null;
		yield return null;
			
		// Launch first level
		if(hasImportedLevel != ImportedLevelOutcome.Created && !sbGameData.Instance.HasSeenVideo(0))
		{
			// Play intro video
			Handheld.PlayFullScreenMovie("World0IntroFinalFX.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFit);
			yield return new WaitForSeconds(2.0f);
			
			// Show video
			sbGameData.Instance.SetVideoAsSeen(0, false);
			yield return null;
			SingletonMonoBehaviour<CameraFade>.Instance.ShowLoading();
			
			// Create first level
			yield return null;
			sbGameData.Instance.currentWorldId = 0;
			sbGameData.Instance.currentLevelId = 0;
			sbGameData.Instance.currentLevelName = "1";
			CreateLevel("firstLaunch");
			
			yield return new WaitForSeconds(0.75f);
			
			// Hide video and unlock UI
			SingletonMonoBehaviour<CameraFade>.Instance.HideLoading();
		}
		
		SingletonMonoBehaviour<CameraFade>.Instance.Fade(true, 0.5f);
		while(SingletonMonoBehaviour<CameraFade>.Instance.isFading)
			yield return null;
		
		Achievement.loadAchievement += sbGameData.Instance.GetAchievementValue;
		Achievement.saveAchievement += sbGameData.Instance.SetAchievementValue;
		
		GameServiceManager.gameServiceAvailableEvent += OnGameServiceAvailable;
		// Game services get the final flag on iPhone, or elsewhere only if the user is old enough.
		GameServiceManager.Init( false, true,false, (Application.platform == RuntimePlatform.IPhonePlayer || sbGameData.Instance.isUserOldEnough()) );
		
		// Letting PlayHaven know when to push advertising to users
		PlayHavenManager.Instance.OnRewardGiven += RewardTriggerHandler;
		PlayHavenManager.Instance.ContentRequest("game_launch");
		
		// Time played
		InvokeRepeating("OnTimeUpdate", 0.0f, 1.0f);
	}
	
	public void OnGameServiceAvailable( bool isGameServiceAvailable )
	{
		_gameServiceLoggedIn = isGameServiceAvailable;
	}
	
	public void PromptAgeGate()
	{
		_hasAgeGateBeenAsked = false;
		NativeBridge.ShowAlert(Localization.instance.Get("age_gating_popup_title"), string.Empty, Localization.instance.Get("menu_ok"), string.Empty, string.Empty, name, "CallBackToConfirmThatTheUserPassesTheAgeGate", false, 2,4);
	}
	
	void CallBackToConfirmThatTheUserPassesTheAgeGate(string message)
	{
		int userAge;
		// Only ages from 1 to 149 are accepted. Anything else, including text that isn't a number,
		// asks again with the same callback, and this repeats until a valid age is entered.
		if(int.TryParse(message, out userAge) && userAge > 0 && userAge < 150)
		{
			_hasAgeGateBeenAsked = true;
			sbGameData.Instance.UpdateUsersAge(userAge);
			PlayerPrefs.SetInt("hasAgeBeenAsked", 1);
			
			if(onAgeGateCallBack != null)
				onAgeGateCallBack();
		}
		else
			NativeBridge.ShowAlert(Localization.instance.Get("age_gating_popup_reasking"), string.Empty, Localization.instance.Get("menu_ok"), string.Empty, string.Empty, name, "CallBackToConfirmThatTheUserPassesTheAgeGate", false, 2,4);
	}
	
	public void OpenStorePopup(Action closeCallback = null)
	{
		GameObject _storePopup = NGUITools.AddChild(gameObject, Resources.Load("Popups/PopupStore") as GameObject);
		// Every popup here is placed at z -200, in front of the current scene.
		_storePopup.transform.localPosition = new Vector3(0.0f, 0.0f, -200.0f);
		
		if ( closeCallback != null )
		{
			_storePopup.GetComponent<sbPopupStore>().closeCallback += closeCallback;
		}
	}
	
	public void OpenRefillPopup()
	{
		GameObject _refillPopup = NGUITools.AddChild(gameObject, Resources.Load("Popups/PopupRefillDropBank")as GameObject);
		_refillPopup.transform.localPosition = new Vector3(0.0f, 0.0f, -200.0f);
	}

	void OnPurchaseSuccessful(string productId, string orderId)
	{
		if(productId.StartsWith("coinPack"))
		{
			int coins = 0;
			int s = sbGameData.coinPacks.Length;
			int n = 0;
			// Maps a "coinPackN" product id to a coinPacks entry. Numbers with no registered
			// product are skipped, so the i-th registered pack gets coinPacks[i]. For example,
			// with coinPack1 and coinPack3 registered, coinPack3 pays coinPacks[1]. The inner
			// search only stops on a registered number, so products must hold at least
			// coinPacks.Length coinPack entries.
			for(int i = 0; i < s; i ++)
			{
				n ++;
				while(!StoreManager.products.ContainsKey("coinPack" + n.ToString()))
					n ++;
					
				// Substring(8) drops the eight-character "coinPack" prefix and leaves only the
				// number.
				if(n == int.Parse(productId.Substring(8)))
				{
					coins = sbGameData.coinPacks[i];
					sbGameData.Instance.UpdateCoins(coins);
					
					sbTracking.SendStorePackBuyEvent(productId, StoreManager.products[productId].price);
				}
			}
		}
		else if(productId == "refillBank")
		{
			// Adds exactly the missing amount, so the bank ends at maxDropsInBank whatever it held
			// before.
			sbGameData.Instance.UpdateDropBank(sbGameData.maxDropsInBank - sbGameData.Instance.dropsInBank, true);
		}
	}
	 
	void OnPurchaseFailed()
	{
	}
	
	#endregion
	
	#region Scenes Methods
		
	public void LoadMenu(string prefabName, bool showLoading = false)
	{
		if(!isLoading)
		{
			isLoading = true;
			
			if(prefabName == "MenuLevelSelection" && !sbGameData.Instance.HasSeenVideo(sbGameData.Instance.currentWorldId))
				StartCoroutine(ShowVideo(prefabName));
			else
				StartCoroutine(LoadScene(CreateMenu, prefabName, showLoading));
		}
	}
	
	void CreateMenu(string prefabName)
	{
		_currentObject = NGUITools.AddChild(gameObject, Resources.Load("Menus/" + prefabName) as GameObject);
	}
	
	public void LoadLevel()
	{		
		if(!isLoading)
		{
			isLoading = true;
			 
			if(sbGameData.Instance.currentWorldId == 0 && !sbGameData.Instance.HasSeenVideo(0))
				StartCoroutine(ShowVideo());
			else
				StartCoroutine(LoadScene(CreateLevel, null, true));
				
			// onLoadLevel fires right away, before the coroutine has faded out or created the
			// level.
			if(onLoadLevel != null)
				onLoadLevel();
		}
	}
	
	IEnumerator ShowVideo(string prefabName = "")
	{
		// Stop music
		SingletonMonoBehaviour<sbSoundManager>.Instance.StopMusic();
		 
		// Fade to black
		SingletonMonoBehaviour<CameraFade>.Instance.Fade(false, 0.333f);
		// Waits twice the fade duration so the screen is fully black before the movie starts.
		yield return new WaitForSeconds(0.666f);

		// Play the video
		string videoName = "World" + sbGameData.Instance.currentWorldId.ToString() + "IntroFinalFX.mp4";
		Handheld.PlayFullScreenMovie(videoName, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
		
		// Wait for the movie to have loaded
		sbGameData.Instance.SetVideoAsSeen(sbGameData.Instance.currentWorldId, false);
		
		// Load the level
		if(sbGameData.Instance.currentWorldId == 0)
			StartCoroutine(LoadScene(CreateLevel, null, true));
		else if(prefabName != string.Empty)
			StartCoroutine(LoadScene(CreateMenu, prefabName, true));
	}
		
	void CreateLevel(string message)
	{
		// Create scene
		_currentObject = NGUITools.AddChild(gameObject);
		_currentObject.name = "Game";
		
		// Create Color Manager
		NGUITools.AddChild(_currentObject, Resources.Load("Game/HUD") as GameObject);
		NGUITools.AddChild(_currentObject, Resources.Load("Game/ColorManager") as GameObject);
		
		// Get the xmlNode of the current level
		XmlNode currLevelNode = sbGameData.Instance.worldInfo[sbGameData.Instance.currentWorldId].xmlNode.ChildNodes.Item(sbGameData.Instance.currentLevelId);
		string type = currLevelNode.Attributes.GetNamedItem("type").Value;
		// Only "survival", "puzzle" and "boss" add a level object. Any other type leaves a scene
		// with only the HUD and ColorManager.
		if(type == "survival")
		{
			NGUITools.AddChild(_currentObject, Resources.Load("Game/LevelSurvival") as GameObject);
			sbLevelSurvival.Instance.LoadFromXml(currLevelNode);

			SingletonMonoBehaviour<sbSoundManager>.Instance.PlayMusic("world" + sbGameData.Instance.currentWorldId, true);
		}
		else if(type == "puzzle")
		{
			NGUITools.AddChild(_currentObject, Resources.Load("Game/LevelPuzzle") as GameObject);
			sbLevelPuzzle.Instance.LoadFromXml(currLevelNode);
			
			SingletonMonoBehaviour<sbSoundManager>.Instance.PlayMusic("world" + sbGameData.Instance.currentWorldId, true);
		}
		else if(type == "boss")
		{
			NGUITools.AddChild(_currentObject, Resources.Load("Game/LevelBoss") as GameObject);
			sbLevelBoss.Instance.LoadFromXml(currLevelNode);
			
			SingletonMonoBehaviour<sbSoundManager>.Instance.PlayMusic("boss", true);
		}
		
		// Starting score should be 0
		sbDrop.Init();
	}
	
		
	public void LoadBlitz()
	{		
		if(!isLoading)
		{
			isLoading = true;
			
			StartCoroutine(LoadScene(CreateBlitz, null, true));
		}
	}
	
	void CreateBlitz(string levelName)
	{
		// Create scene
		_currentObject = NGUITools.AddChild(gameObject);
		_currentObject.name = "Game";
		
		// Create Color Manager
		NGUITools.AddChild(_currentObject, Resources.Load("Game/HUD") as GameObject);
		NGUITools.AddChild(_currentObject, Resources.Load("Game/ColorManager") as GameObject);
		sbLevelBlitz blitz = NGUITools.AddChild(_currentObject, Resources.Load("Game/LevelBlitz") as GameObject).GetComponent<sbLevelBlitz>();
		blitz.SetupBlitz();
		blitz.LoadBlitzLevel();
		
		SingletonMonoBehaviour<sbSoundManager>.Instance.PlayMusic("world" + sbGameData.Instance.currentWorldId, true);
		
		// Starting score should be 0
		sbDrop.Init();
	}
			
	public void LoadLevelEditor()
	{		
		if(!isLoading)
		{
			isLoading = true;
			
			StartCoroutine(LoadScene(CreateLevelEditor, null, true));
		}
	}
	
	void CreateLevelEditor(string levelName)
	{
		// Create scene
		_currentObject = NGUITools.AddChild(gameObject);
		_currentObject.name = "Game";
		
		// Create Color Manager
		NGUITools.AddChild(_currentObject, Resources.Load("Game/HUD-Editor") as GameObject);
		NGUITools.AddChild(_currentObject, Resources.Load("Game/ColorManager") as GameObject);
		NGUITools.AddChild(_currentObject, Resources.Load("Game/LevelEditor") as GameObject);
		
		// Play music
		SingletonMonoBehaviour<sbSoundManager>.Instance.PlayMusic("menu", true);
	}
	
	/// <summary>
	/// Show Level Editor Popup
	/// </summary>
	public void ShowLevelEditorPopup()
	{
		StartCoroutine("StarShowingLevelEditorPopup");
	}
	
	IEnumerator StarShowingLevelEditorPopup()
	{
		while(SingletonMonoBehaviour<CameraFade>.Instance.isFading)
			yield return null;
		
		GameObject levelEditorPopup = NGUITools.AddChild(gameObject, Resources.Load("Popups/PopupLevelEditor") as GameObject);
		levelEditorPopup.transform.localPosition = new Vector3(0.0f, 0.0f, -200.0f);
	}

	/// <summary>
	/// Show the delete confirmation popup
	/// </summary>
	public void ShowDeleteConfirmationPopup()
	{
		StartCoroutine("StartShowingDeleteConfirmationPopup");
	}
	
	IEnumerator StartShowingDeleteConfirmationPopup()
	{
		while(SingletonMonoBehaviour<CameraFade>.Instance.isFading)
			yield return null;
		
		GameObject deleteMapPopup = NGUITools.AddChild(gameObject, Resources.Load("Popups/PopupEditorDeleteConfirmation") as GameObject);
		deleteMapPopup.transform.localPosition = new Vector3(0.0f, 0.0f, -200.0f);
	}
	
	/// <summary>
	/// Show the file corruption popup
	/// </summary>
	public void ShowFileCorruptionPopup()
	{
		StartCoroutine("StartShowingFileCorruptionPopup");
	}
	
	IEnumerator StartShowingFileCorruptionPopup()
	{
		while(SingletonMonoBehaviour<CameraFade>.Instance.isFading)
			yield return null;
		
		GameObject fileCorruptionPopup = NGUITools.AddChild(gameObject, Resources.Load("Popups/PopupFileCorruption") as GameObject);
		fileCorruptionPopup.transform.localPosition = new Vector3(0.0f, 0.0f, -200.0f);
	}
	
	public void LoadEditorPlayMode()
	{		
		if(!isLoading)
		{
			isLoading = true;
			
			StartCoroutine(LoadScene(CreateEditorPlayMode, null, true));
		}
	}
	
	void CreateEditorPlayMode(string levelName)
	{
		// Close all popups
		sbPopup[] popups = FindObjectsOfType(typeof(sbPopup)) as sbPopup[];
		// Popups on this controller's own object are not closed; only popups on other objects are.
		foreach(sbPopup popup in popups)
			if(popup.gameObject != gameObject)
				popup.OnClose();
		
		// Create scene
		_currentObject = NGUITools.AddChild(gameObject);
		_currentObject.name = "Game";

		// Create Color Manager
		NGUITools.AddChild(_currentObject, Resources.Load("Game/HUD-EditorPlayMode") as GameObject);
		NGUITools.AddChild(_currentObject, Resources.Load("Game/ColorManager") as GameObject);
		NGUITools.AddChild(_currentObject, Resources.Load("Game/LevelEditorPlayMode") as GameObject);
		// load the speed from the xml
		XmlNode currMapNode = sbEditorData.Instance.GetCurrentXmlNode();
		sbLevelEditorPlayMode.Instance.LoadFromXml(currMapNode);
		
		// Starting score should be 0
		sbDrop.Init();
		
		// Play music
		SingletonMonoBehaviour<sbSoundManager>.Instance.PlayMusic("world0", true);
	}
	
	public void LoadSavedTextAsset(string fileName)
	{
		StartCoroutine(StartTextAssetLoading(fileName));
	}
	
	IEnumerator StartTextAssetLoading(string fileName)
	{
		string filePath = Application.persistentDataPath + "/" + fileName;
		if(File.Exists(filePath))
		{
			WWW www = new WWW("file://" + filePath);
			yield return www;
			
			// On a read error the callback is not invoked at all. A missing file gives it an empty
			// string.
			if(www.isDone && www.error == null)
			{
				if(onTextAssetLoaded != null)
					onTextAssetLoaded(www.text);	
			}
		}
		else
		{
			if(onTextAssetLoaded != null)
				onTextAssetLoaded(string.Empty);	
		}
	}
	
	/// <summary>
	/// Shared scene switch. It fades out, destroys the current scene, frees memory, builds the new
	/// one through actionCreate and fades back in. isLoading stays true for the whole sequence, and
	/// the Load* entry points refuse to start another one until it is cleared at the end.
	/// </summary>
	IEnumerator LoadScene(Action<string> actionCreate, string prefabName, bool showLoading)
	{	
		// Unselect the current selected object
		selectedObject = null;
		
		// Fade to black
		SingletonMonoBehaviour<CameraFade>.Instance.Fade(false, 0.333f);
		while(SingletonMonoBehaviour<CameraFade>.Instance.isFading)
			yield return null;
		
		// Show loading screen
		if(showLoading)
			SingletonMonoBehaviour<CameraFade>.Instance.ShowLoading();
		yield return null;
			
		// Destroy current scene and lock the UI
		if(_currentObject != null)
		{
			// The drops are cleaned up before the scene that holds them is destroyed.
			sbDrop.CleanUp();
			DestroyImmediate(_currentObject);
			_currentObject = null;
		}

		// Load the game scene or menu
		yield return null;
		yield return null;
		// Unused assets are unloaded and the GC is run only once the old scene is gone, so its
		// assets are no longer referenced. The spare frames let the destruction settle before and
		// after.
		Resources.UnloadUnusedAssets();
		yield return null;
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		yield return null;
		yield return null;
		actionCreate(prefabName);
		yield return null;
		
		// If level hide the loading screen
		yield return new WaitForSeconds(0.75f);
		if(showLoading)
			SingletonMonoBehaviour<CameraFade>.Instance.HideLoading();
		
		// Fade game
		yield return null;
		yield return null;
		// A second pass frees whatever the new scene's setup loaded and then let go of.
		Resources.UnloadUnusedAssets();
		yield return null;
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		yield return null;
		yield return null;
		SingletonMonoBehaviour<CameraFade>.Instance.Fade(true, 0.333f);
		while(SingletonMonoBehaviour<CameraFade>.Instance.isFading)
			yield return null;
			
		// Unlock UI
		isLoading = false;
	}
	
	#endregion
	
	#region OnTrigger Methods
	
	void OnTimeUpdate()
	{
		sbGameData.Instance.statsTimePlayed++;
	}
	
	void Update()
	{
		// If the drop bank isn't full
		if(sbGameData.Instance.dropsInBank < sbGameData.maxDropsInBank && sbGameData.dropRechargeTicks > 0)
		{
			// If it's been more than a drop to refill
			if(DateTime.Now.Ticks - sbGameData.Instance.lastDropRechargeTime >= sbGameData.dropRechargeTicks)
				sbGameData.Instance.UpdateDropBank((int)((DateTime.Now.Ticks - sbGameData.Instance.lastDropRechargeTime)/sbGameData.dropRechargeTicks), true);
		}
		
		if(sbFBServerManager.Instance.GetShareProcessStarted())
		{
			// A share process still running after 5 seconds is treated as having no connection.
			if(new System.TimeSpan(System.DateTime.Now.Ticks - sbFBServerManager.Instance.currentProcessTimer).TotalSeconds >= 5.0f)
				sbFBServerManager.Instance.ShareProcessNoConnection();	
		}
		
		// Implement back button
		if(!isLoading && Input.GetKeyDown(KeyCode.Escape) && selectedObject != null)
			selectedObject.SendMessage("OnBackPressed", SendMessageOptions.DontRequireReceiver);
	}
				
	void OnGadgets()
	{
		GameObject _gadgetsPopup = NGUITools.AddChild(gameObject, Resources.Load("Popups/PopupGadgets") as GameObject);
		_gadgetsPopup.transform.localPosition = new Vector3(0.0f, 0.0f, -200.0f);
	}
	
	/// Display the Invite Friends Popup
	void OnInviteFriends()
	{
		GameObject inviteFriendsPopup = 
			NGUITools.AddChild(gameObject, Resources.Load("Popups/PopupInviteFriends") as GameObject);
		inviteFriendsPopup.transform.localPosition = new Vector3(0.0f, 0.0f, -200.0f);
	}	
	
	/// Display the friend drop list
	public void OnFriendDrop()
	{
		GameObject friendDropListPopup = 
			NGUITools.AddChild(gameObject, Resources.Load("Popups/PopupFriendDropList") as GameObject);
		friendDropListPopup.transform.localPosition = new Vector3(0.0f, 0.0f, -200.0f);
	}
	
	/// Log the user into facebook, or tell them they're already logged in
	void OnFacebookLoginClicked()
	{
		if (!FacebookCombo.isSessionValid())
		{
			SingletonMonoBehaviour<sbFacebookManager>.Instance.LoginUser( true );
		}
		else
		{
			sbFacebookLoginButton FBButtonScript = FindObjectOfType(typeof(sbFacebookLoginButton)) as sbFacebookLoginButton;
			FBButtonScript.GetUsersFacebookProfilePic();
			
			NativeBridge.ShowAlert(Localization.instance.Get("facebook_already_logged_in_title"), 
				Localization.instance.Get("facebook_already_logged_in"), Localization.instance.Get("menu_ok"), 
				string.Empty, string.Empty, "Camera", "PopupCallback", true, 0, 0);
		}
	}
	
	/// Display the friends explanation popup
	public void OnPopupExplanationPopup()
	{
		GameObject friendDropExplanationPopup = 
			NGUITools.AddChild(gameObject, Resources.Load("Popups/PopupFriendDropExplanation") as GameObject);
		friendDropExplanationPopup.transform.localPosition = new Vector3(0.0f, 0.0f, -200.0f);
	}
	
	#endregion
	
	#region Handle Level Imports
	
	/// Check if there's a level to import
	/// <returns>Did the import happen</returns>
	ImportedLevelOutcome HasImportedLevel()
	{
		// If altert display or imported
		string importedData = PlayerPrefs.GetString("importedData", string.Empty);
		// The XML is parsed only to check it. The raw string is what gets imported.
		if(importedData != string.Empty)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(importedData);
			}
			catch (Exception e)
			{
				Debug.LogWarning(e.ToString());
				
				SingletonMonoBehaviour<sbMainController>.Instance.ShowFileCorruptionPopup();
				// Corrupted data is cleared, so the corruption popup is shown only once and not at
				// every launch.
				PlayerPrefs.SetString("importedData", string.Empty);
				
				return ImportedLevelOutcome.Corrupted;
			}			
			
			// Fix the raw import data and save it within the MapInfo
			int index = ImportLevel(importedData);
			
			sbEditorData.Instance.SetCurrentLevelIdFromIndex(index);
			 // Delete it after assigning the new map index, otherwise the pause menu will get that index
			PlayerPrefs.SetString("importedData", string.Empty);
			return ImportedLevelOutcome.Created;
		}
		
		return ImportedLevelOutcome.None;
	}
	
	/// Converts data and imports it as a level
	/// <param name="levelInfo">The raw level data</param>
	/// <returns>The level's index</returns>
	public int ImportLevel(string levelInfo)
	{
		string puzzleId = sbEditorData.Instance.GetPuzzleIdFromRawLevelData(levelInfo);
		
		int index = sbEditorData.Instance.GetMapIndexByPuzzleId(puzzleId);
		
		// -1 means no map has this puzzle id. A new map is appended and takes the last index;
		// otherwise the existing map is replaced in place.
		if(index == -1)
		{
			sbEditorData.Instance.AddNewEditorMap(levelInfo);
			index = sbEditorData.Instance.GetMapCount() - 1;
		}
		else
			sbEditorData.Instance.OverwriteEditorMap(levelInfo, index);
		
		return index;
	}
	
	#endregion
	
	void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus)
		{
			NativeBridge.ClearNotifications();
			
			// Pause the game
			if(!isLoading && SingletonMonoBehaviour<sbHUDController>.Instance != null && !SingletonMonoBehaviour<sbHUDController>.Instance.isPaused)
				SingletonMonoBehaviour<sbHUDController>.Instance.OnPauseButtonPressed();
			
			// The refill notification is only scheduled while the bank is under half full.
			if(sbGameData.Instance.dropsInBank < sbGameData.maxDropsInBank / 2)
			{
				// Ticks until the bank is full: what is left of the current recharge period, plus
				// one full period for each other missing drop. For example, with a max of 10, 3
				// drops, a 10-minute period and 4 minutes elapsed, that is 6 + 6 × 10 = 66
				// minutes.
				long delayTime = sbGameData.dropRechargeTicks - (DateTime.Now.Ticks - sbGameData.Instance.lastDropRechargeTime) + (sbGameData.maxDropsInBank - sbGameData.Instance.dropsInBank - 1) * sbGameData.dropRechargeTicks;
				NativeBridge.ScheduleNotification(Localization.instance.Get("localNotification_dropBank"), delayTime);
			}
			
			// Delays are passed in ticks, like the drop delay above, so TicksPerDay × 2 means two
			// days.
			NativeBridge.ScheduleNotification(Localization.instance.Get("localNotification_short_term"), (TimeSpan.TicksPerDay * 2));
			
			// long term 7 days
			NativeBridge.ScheduleNotification(Localization.instance.Get("localNotification_long_term"), (TimeSpan.TicksPerDay * 7));
		}
		else
		{
			// then try to reconnect to Play GameServices API
			if ( _gameServiceLoggedIn && !PlayGameServices.isSignedIn() && Application.internetReachability != NetworkReachability.NotReachable ) 
			{
				PlayGameServices.attemptSilentAuthentication();
			}
		 	
			// Let PlayHaven know the game resumed
			if(_currentObject != null)
				PlayHavenManager.Instance.ContentRequest("game_resume");
			
			// During a scene switch the import check is skipped, since LoadEditorPlayMode would be
			// refused while isLoading is true.
			if(!isLoading)
				StartCoroutine("CheckForImportedLevels");
		}
	}
	
	IEnumerator CheckForImportedLevels()
	{
		// if the user used the share feature from facebook to jump start the current game session
		// get the url and parse it based on facebook docs
		SingletonMonoBehaviour<sbFacebookManager>.Instance.ParseLaunchUrl();
		
		while(!SingletonMonoBehaviour<sbFacebookManager>.Instance.launchUrlParsed)
			yield return null;
		 	
		// Check for an imported level
		ImportedLevelOutcome hasImportedLevel = HasImportedLevel();
		if(hasImportedLevel != ImportedLevelOutcome.None)
		{
			// Close pause menu
			if(SingletonMonoBehaviour<sbHUDController>.Instance != null && SingletonMonoBehaviour<sbHUDController>.Instance.isPaused && !SingletonMonoBehaviour<sbHUDController>.Instance.isTransitioning)
				SingletonMonoBehaviour<sbHUDController>.Instance.OnPauseButtonPressed();
			
			// Load level
			if(hasImportedLevel == ImportedLevelOutcome.Created)
				LoadEditorPlayMode();
		}
		yield return null;
	}
	
	/// Rewards the user for watching a video through playhaven
	/// <param name="requestId">The playhaven request id</param>
	/// <param name="reward">The reward to give</param>
	void RewardTriggerHandler(int requestId, PlayHaven.Reward reward)
	{
		if(reward.name == "coins")
			sbGameData.Instance.UpdateCoins(reward.quantity);
	}
    
    void OnEnable()
    {
		// Store and game service events are registered for as long as this object is enabled and
		// unregistered when it is disabled.
		StoreManager.RegisterToEvents();
		GameServiceManager.RegisterToEvents();
    }
	
    void OnDisable()
    {
		StoreManager.UnregisterFromEvents();
		GameServiceManager.UnregisterFromEvents();
    }
	
	#endregion
}
