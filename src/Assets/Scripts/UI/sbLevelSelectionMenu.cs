using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Level map for the current world. It loads the world prefab, keeps the horizontal scroll inside
/// fixed bounds after each drag, and zooms the world in once a level starts loading.
/// </summary>
public class sbLevelSelectionMenu : MonoBehaviour {
	public UIDragScrollView dragPanelContents;									// The scroll view for the levels
	public UITexture background;												// Background texture to change based on chapter
	public Color[] backgroundColor;												// Array of back ground colors
			
	private GameObject _sharePopup;												// Store the share popup that is added
	private GameObject _world;													// The world
	private bool _isLevelLoading;
	/// <summary>
	/// Only x and y grow, so the world's depth scale stays the same during the zoom.
	/// </summary>
	private Vector3 _scaleIncrement = new Vector3(0.02f,0.02f,0);				// Increment the scale of the world over time when level is loaded, creates a zoom in effect when leaving the menu
	private float _scaleLimit = 1.75f;											// Max scale a world can zoom in too
	
		// Offset value to apply to set up the default position of the map
	private float mapOffset = -130;
	
		// Deltat value represents the maximum movement on the x axis that the contents of the world can adopt
	private float mapDelta = ((2100 - (float)Screen.width * 1024 / Screen.height) / 2);

	private void Start() {

		// Add the world
		int index = sbGameData.Instance.currentWorldId;
		
		// The prefab path comes from the world id, so id 2 loads "Worlds/World2". The same id
		// indexes backgroundColor, so that array needs an entry for every world id.
		_world = NGUITools.AddChild(gameObject, Resources.Load("Worlds/World" + index) as GameObject);
		
			// Change the scroll view depending on what world we are in
		dragPanelContents.scrollView = _world.GetComponent<UIScrollView>();
		// Hooked up before the saved offset is applied, so later drags of the restored map are
		// clamped by OnDragFinished.
		dragPanelContents.scrollView.onDragFinished = OnDragFinished;
		
			// Reset the position of the contents of the map to what the user has previously chosen
		dragPanelContents.scrollView.MoveRelative(new Vector3(sbGameData.Instance.GetLevelSelectionOffset(sbGameData.Instance.currentWorldId),0f));
		
			// Change the background sprite and color to the proper world
		background.color = backgroundColor[index]; 
		
			// Add the buttons for the levels
		GameObject btnObj = Resources.Load<GameObject>("Worlds/LevelButton");
		// Each child of "Levels" gets one button. The button is parented to that child, so it
		// takes the child's position on the map.
		Transform levelSelection = _world.transform.FindChild("Levels");
		for(int i = 0; i < levelSelection.childCount; ++i) {
			GameObject newButton = NGUITools.AddChild(levelSelection.GetChild(i).gameObject,btnObj);
			sbLevelButton button = newButton.GetComponent<sbLevelButton>();
			
				// Add the draggable panel to it for dragging outside of the island area where the button is placed
			button.draggablePanel = dragPanelContents.scrollView;
		}
		
			// Add the Drop Bank, but ONLY if it's the lite version
		if(sbGameData.Instance.isFreeVersion)
			NGUITools.AddChild(gameObject, Resources.Load("Prefabs/DropBank") as GameObject);
		
		NGUITools.AddChild(gameObject, Resources.Load("Prefabs/CoinsCounter") as GameObject);
		NGUITools.AddChild(gameObject, Resources.Load("Prefabs/FriendsDropListButton") as GameObject);

		//resize the vignette
		transform.FindChild("Vignette").localScale = new Vector3(
			(Screen.width * 1050f / 256f) / Screen.height,
			4.1015625f
			);
		
		//music
		SingletonMonoBehaviour<sbSoundManager>.Instance.PlayMusic("menu", true);
		
		//check for tutorial (facebook/item)
		bool isFBTutorial = CheckForFacebookTutorial();
		// At most one tutorial per visit: the gadget tutorial is only checked when the Facebook
		// one was not shown.
		if( !isFBTutorial )
			CheckForGadgetTutorial();
		
		// Set the selected object for native input
		SingletonMonoBehaviour<sbMainController>.Instance.selectedObject = gameObject;
	}
	
	/// <summary>
	/// Paired with the removal in OnDisable, so each enable holds exactly one subscription.
	/// </summary>
	void OnEnable() {
		SingletonMonoBehaviour<sbMainController>.Instance.onLoadLevel += OnLevelLoad;
	}
	
	/// <summary>
	/// Dragging is switched off first so the map cannot scroll while the world selection menu
	/// loads.
	/// </summary>
	void OnBack() {
		dragPanelContents.enabled = false;
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Negative_voice"));
		SingletonMonoBehaviour<sbMainController>.Instance.LoadMenu("MenuWorldSelection",true);
	}
	
	void OnBackPressed() {
		OnBack();
	}
	
	void OnDisable() {
		// Reset every time the menu is disabled, whether leaving by back or by loading a level.
		sbGameData.Instance.lastLevelCompleted = -1;
		
		// Save the last position when leaving the menu
		sbGameData.Instance.SetLevelSelectionOffset(sbGameData.Instance.currentWorldId,_world.transform.localPosition.x);
		
		SingletonMonoBehaviour<sbMainController>.Instance.onLoadLevel -= OnLevelLoad;
	}

	/// <summary>
	/// Limits are mapOffset ± mapDelta, with mapDelta = (2100 - width*1024/height)/2. On a 1024x768
	/// screen that is (2100 - 1365.3)/2 ≈ 367.3, so x stays within about -497.3 to 237.3.
	/// </summary>
	void OnDragFinished() {
		Vector3 position = _world.transform.localPosition;
		
		if(position.x < mapOffset - mapDelta) {
			position.x = mapOffset - mapDelta;
			// The spring at strength 8 eases the map back to the limit instead of snapping it
			// there.
			SpringPanel.Begin(dragPanelContents.scrollView.gameObject,position,8);
		} else if(position.x > mapOffset + mapDelta) {
			position.x = mapOffset + mapDelta;
			SpringPanel.Begin(dragPanelContents.scrollView.gameObject,position,8);
		}
	}
	
	/// <summary>
	/// Shown only while the gadget tutorial is incomplete and the player can afford the cheapest
	/// gadget.
	/// </summary>
	void CheckForGadgetTutorial() {
		//tutorial for item are ON by default until gadget tut is completed
		if(!sbGameData.Instance.isGadgetTutorialCompleted) {
			
			// Add the item for the main menu tutorial if we havent finished it yet
			// check to see if the player has enough money to unlock a new item, otherwise there is no use in showing the tut (yet)
			// check to see if the player has seen this tutorial yet
			
				// find cheapest item cost
			int cheapestItemCost = -1;
			// -1 means no cost seen yet. The first gadget sets it, and later ones only lower it.
			// An empty gadget list leaves it at -1.
			foreach(KeyValuePair<sbGadget.Type,sbGadget> gadget in sbGadget.gadgets) {
				if(cheapestItemCost < 0)
					cheapestItemCost = gadget.Value.cost;
				
				if(cheapestItemCost > gadget.Value.cost)
					cheapestItemCost = gadget.Value.cost;
			}
			// A cheapest cost of 0 or below, or an empty list, never shows the tutorial.
			if( cheapestItemCost > 0 && sbGameData.Instance.userCoins >= cheapestItemCost ) {
				GameObject menuTutorialGadgetObj = NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Game/TutorialGadget"));
				
				// Get all the elements needed
				GameObject menuTutorialGadgetFrame = menuTutorialGadgetObj.transform.Find("Frame").gameObject;
				GameObject menuTutorialGadgetText = menuTutorialGadgetFrame.transform.Find("Text").gameObject;
				
				// Set the text
				menuTutorialGadgetText.GetComponent<UILabel>().text = Localization.instance.Get("tuto_gadget_01");
				
				// Record that the user has seen the tutorial
				sbGameData.Instance.HasUserSeenGadgetTutorial(true);
			}
		}
	}
	
		/// <summary> Check if any tutorial is active </summary>
		private bool CheckForFacebookTutorial() {
			// True tells Start a tutorial is already on screen, so the gadget one is skipped.
			bool isTutorialActive = false;
			
			//any tutorial is delayed until the user has any token from the first level they will play
			if( sbGameData.Instance.GetLevelTokens(1, 4) != 0 && !sbGameData.Instance.isFacebookTutorialCompleted ) {
				
					// Show the tutorial for the FB button
				GameObject menuTutorialFacebookObj = NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Game/TutorialFacebook"));
				
				// Get all the elements needed
				GameObject menuTutorialFacebookFrame = menuTutorialFacebookObj.transform.Find("Frame").gameObject;
				GameObject menuTutorialFacebookText = menuTutorialFacebookFrame.transform.Find("Text").gameObject;
				
				// Set the text
				menuTutorialFacebookText.GetComponent<UILabel>().text = Localization.instance.Get("tuto_facebookFriendButton_01");
				
				// Record that the user has seen the tutorial
				sbGameData.Instance.HasUserSeenFacebookTutorial(true);
				
				isTutorialActive = true;
			}
			return isTutorialActive;
		}
		
	void OnLevelLoad() {
		// Only set here, and this class never clears it, so the zoom runs until the scale limit.
		_isLevelLoading = true;
	}
	
	/// <summary>
	/// Each fixed step adds 0.02 while x and y are both under 1.75. Starting from a scale of 1,
	/// that takes about 38 steps and ends near 1.76, because the last step can pass the limit.
	/// </summary>
	private void FixedUpdate() {
		// Increment the scale of the world over time when level is loaded, creates a zoom in effect when leaving the menu 
		if(_isLevelLoading) {
			if(_world.transform.localScale.x < _scaleLimit) {
				if(_world.transform.localScale.y < _scaleLimit) {
					Vector3 scale = _world.transform.localScale + _scaleIncrement;
					_world.transform.localScale = scale;
				}
			}
		}
	}
}
