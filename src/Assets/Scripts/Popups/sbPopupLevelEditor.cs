/*
 * Lets the player browse editor levels in a centred scroll list and create, test, play, edit,
 * delete or share them. Start fills the grid with one create-new-level item carrying the id -99,
 * then one button per saved map, and centres on the current map. Each frame, Update follows
 * whichever child is centred and updates the title, the hovered index and, through RefreshState,
 * which action buttons show. The button handlers act on _currentIndex, then either close the popup
 * or hand over to the Facebook share process, whose events drive the loading view.
 */
using UnityEngine;

public class sbPopupLevelEditor : sbPopup 
{
    /// <summary>
    /// Index of the create item. Saved maps use indices 0 to count minus one, so handlers test
    /// against this value first.
    /// </summary>
    public const int FAKE_ID_FOR_CREATE_LEVEL_ITEM = -99;
	public UICenterOnChild centerOnChild;
	public UIGrid levelGrid;
	public GameObject arrowRight;
	public GameObject arrowLeft;
	public UILabel purchaseButtonLabel;
	public UISprite purchaseButton;
    public UISprite editButton;
    public UISprite deleteButton;
    public UISprite shareButton;
    public UISprite shareButton_facebook;
    public UISprite shareButton_airdrop;
    public UISprite shareStructure;
	public GameObject loading;
	public UILabel loadingStatus;
	public Color selectButtonEnabledTint;
	public Color selectButtonDisabledTint;
	
	private GameObject _centeredObject;
	/// <summary>
	/// Stays on the create item until Start finds the current map.
	/// </summary>
	private int _currentIndex = FAKE_ID_FOR_CREATE_LEVEL_ITEM;

	protected override void Start()
    {
    	base.Start();
        shareButton.spriteName = "popUpButtonShare";
		_title.text = string.Empty;
		GameObject templateObject = Resources.Load("Popups/PopupLevelEditorButton") as GameObject;
        GameObject result = NGUITools.AddChild(levelGrid.gameObject, templateObject);
        // If no saved map matches the current map index, the popup centres on the create item.
        GameObject targetCenter = result;
        result.GetComponent<sbPopupLevelEditorButton>().Load(FAKE_ID_FOR_CREATE_LEVEL_ITEM);
        // Maps are added after the create item from the last index down to 0, e.g. three maps give
        // create, 2, 1, 0.
        for(int i = sbEditorData.Instance.GetMapCount()-1; i >= 0; --i)
        {
	        result = NGUITools.AddChild(levelGrid.gameObject, templateObject);
	        result.GetComponent<sbPopupLevelEditorButton>().Load(i);
	        if(result.GetComponent<sbPopupLevelEditorButton>().getLevelIndex() == sbEditorData.Instance.GetCurrenMapIndex())
	        {
	        	targetCenter = result;
	        }
        }
    	levelGrid.Reposition();
		
        GameObject grid = transform.FindChild("Content/Levels").gameObject;
        // Restores the saved horizontal scroll offset of the level list.
        grid.GetComponent<UIScrollView>().MoveRelative(new Vector3(sbEditorData.Instance.GetLevelSelectionOffset(),0));
        if((targetCenter.GetComponent("sbPopupLevelEditorButton") as sbPopupLevelEditorButton) != null)
        {
        	sbPopupLevelEditorButton button = targetCenter.GetComponent("sbPopupLevelEditorButton") as sbPopupLevelEditorButton;
        	if(button.getLevelIndex() == FAKE_ID_FOR_CREATE_LEVEL_ITEM)
        	{
        		_title.text = Localization.instance.Get("editor_title");
        	}
        	else
        	{
        		_title.text = button.GetLevelName();
        	}
        	_centeredObject = targetCenter;
        	_currentIndex = button.getLevelIndex();
			sbEditorData.Instance.currentHoveredIndex = _currentIndex;
        }
		RefreshState(_currentIndex);
    }

	void Update()
	{
		// Keeps this popup as the selected object every frame while it is active.
		if(gameObject.activeSelf && sbMainController.Instance.selectedObject != gameObject)
		{
			sbMainController.Instance.selectedObject = gameObject;
		}
		if(centerOnChild.centeredObject != null)
		{
			GameObject availableObject = centerOnChild.centeredObject;
			if((availableObject.GetComponent("sbPopupLevelEditorButton") as sbPopupLevelEditorButton) != null)
			{
				// Title, hovered index and share options change only when a different child
				// becomes centred; the buttons are refreshed every frame.
				if(centerOnChild.centeredObject != _centeredObject)
				{
					ShowShareOptions(false);
					
					sbPopupLevelEditorButton button = availableObject.GetComponent("sbPopupLevelEditorButton") as sbPopupLevelEditorButton;
					if(button.getLevelIndex() == FAKE_ID_FOR_CREATE_LEVEL_ITEM)
					{
						_title.text = Localization.instance.Get("editor_title");
					}
					else
					{
						_title.text = button.GetLevelName();
					}
					_centeredObject = centerOnChild.centeredObject;
					_currentIndex = button.getLevelIndex();
					sbEditorData.Instance.currentHoveredIndex = _currentIndex;
					
				}
				RefreshState(_currentIndex);
			}
		}
	}

	void RefreshState(int currentLevelIndex)
	{
		// allowsRemove gates only the edit button. It is true for a saved level whose owner
		// Facebook id is the user's or empty, while delete stays visible for every saved level.
		bool allowsRemove = (_currentIndex == FAKE_ID_FOR_CREATE_LEVEL_ITEM)? false:
							sbEditorData.Instance.GetFacebookIdByIndex(_currentIndex) == sbGameData.Instance.userFacebookId ||
							sbEditorData.Instance.GetFacebookIdByIndex(_currentIndex) == string.Empty;
		
		// Create item: only the main button applies. Untested levels show test and can't be
		// shared. Tested levels show play and can be shared only if the user passes the age check.
		if(_currentIndex == FAKE_ID_FOR_CREATE_LEVEL_ITEM)
		{
			purchaseButtonLabel.text = Localization.instance.Get("editor_create");
			editButton.gameObject.SetActive(false);
			deleteButton.gameObject.SetActive(false);
			shareButton.gameObject.SetActive(false);
		}
		else if(!sbEditorData.Instance.HasLevelBeenTestedByIndex(_currentIndex))
		{
			purchaseButtonLabel.text = Localization.instance.Get("editor_test");
			editButton.gameObject.SetActive(allowsRemove);
			deleteButton.gameObject.SetActive(true);
			shareButton.gameObject.SetActive(false);
		}
		else if(sbEditorData.Instance.HasLevelBeenTestedByIndex(_currentIndex))
		{
			purchaseButtonLabel.text = Localization.instance.Get("editor_play");
			editButton.gameObject.SetActive(allowsRemove);
			deleteButton.gameObject.SetActive(true);
			shareButton.gameObject.SetActive(sbGameData.Instance.isUserOldEnough());
		}
	}

	//
	// ButtonEvents
	//
	void OnClickEditableLevel()
	{
		// Check if user is beginning a new level
		if(_currentIndex == FAKE_ID_FOR_CREATE_LEVEL_ITEM)
		{
			// Create a brand new level and use it in editor
			sbEditorData.Instance.AddNewEditorMap(string.Empty);
			// Set the new level as current and load it
			sbEditorData.Instance.SetCurrentLevelIdFromIndex((sbEditorData.Instance.GetMapCount()-1));
			// The new map is made current through the index count minus one, which relies on it
			// being the last map after AddNewEditorMap.
			sbMainController.Instance.LoadLevelEditor();
		}
		else
		{
			// Override standard levels
			sbEditorData.Instance.SetCurrentLevelIdFromIndex(_currentIndex);
			// Saved levels open in editor play mode, whether or not they have been tested.
			sbMainController.Instance.LoadEditorPlayMode();
		}
		
		// Close current popup
		OnClose();
	}

	void OnModifyEditableLevelClicked()
	{
		sbEditorData.Instance.SetCurrentLevelIdFromIndex(_currentIndex);
		sbMainController.Instance.LoadLevelEditor();
		OnClose();
    }


    /// <summary>
    /// With AirDrop, the button toggles the Facebook and AirDrop choices; without it, Facebook
    /// sharing starts at once.
    /// </summary>
    void OnSharePuzzleClicked()
    {
        if (AirDropManager.IsAirDropAvailable())
        {
            shareButton_facebook.gameObject.SetActive(!shareButton_facebook.gameObject.activeSelf);
            shareButton_airdrop.gameObject.SetActive(!shareButton_airdrop.gameObject.activeSelf);
            shareStructure.gameObject.SetActive(!shareStructure.gameObject.activeSelf);
        }
        else
        {
            ShareViaFacebookButton();
        }
    }

    void UpdateSharingProcess()
    {
        // The enum name of the current process step serves as the localization key for the status
        // text.
        loadingStatus.text = Localization.instance.Get(sbFBServerManager.Instance.GetCurrentProcessStep().ToString());
        if(sbFBServerManager.Instance.GetCurrentProcessStep() == sbFBServerManager.ProcessStep.Done)
        {
            HideShareLoading();
        }
	}
	
	public void ShowShareLoading()
	{
		loading.SetActive(true);
		_content.SetActive(false);
		_buttons.SetActive(false);
	}
	
	/// <summary>
	/// Both handlers are removed here, so this works as the ProcessEnded handler and for the Done
	/// step in UpdateSharingProcess; removing an already removed handler does nothing.
	/// </summary>
	void HideShareLoading()
	{
		sbFBServerManager.ProcessEnded -= HideShareLoading;
		sbFBServerManager.ShareStatusUpdated -= UpdateSharingProcess;
		loading.SetActive(false);
		_content.SetActive(true);
		_buttons.SetActive(true);
	}

	void ShowShareOptions(bool value)
	{
        shareButton_facebook.gameObject.SetActive(value);
        shareButton_airdrop.gameObject.SetActive(value);
        shareStructure.gameObject.SetActive(value);
	}

    void ShareViaAirDropButton()
    {
        if (AirDropManager.IsAirDropAvailable())
        {
            // The file name is "SavedMap" plus the map id padded to at least two digits, e.g. id 3
            // gives SavedMap03.
            AirDropManager.AirDropShare("SavedMap" + sbEditorData.Instance.GetEditorMapIdByIndex(_currentIndex).ToString("D2"), "xml", "Globlins Puzzle", "glb");
        }
    }

	/// <summary>
	/// Unsubscribes in case the popup is destroyed while sharing is still running.
	/// </summary>
	void OnDestroy()
	{
		sbFBServerManager.ProcessEnded -= HideShareLoading;
		sbFBServerManager.ShareStatusUpdated -= UpdateSharingProcess;
	}

    void ShareViaFacebookButton()
    {
        // Handlers are attached before InitializeShareProcess, so no status or end event it raises
        // is missed.
        ShowShareLoading();
        sbFBServerManager.ProcessEnded += HideShareLoading;
        sbFBServerManager.ShareStatusUpdated += UpdateSharingProcess;
        sbFBServerManager.Instance.InitializeShareProcess();
    }
	
	/// <summary>
	/// Delete only records the map id as currentLevelId and opens a confirmation popup. The create
	/// item can't be deleted.
	/// </summary>
	void OnDelete()
	{
		if(_currentIndex != FAKE_ID_FOR_CREATE_LEVEL_ITEM)
		{
			sbEditorData.Instance.currentLevelId = sbEditorData.Instance.GetEditorMapIdByIndex(_currentIndex);
			OnClose();
			sbMainController.Instance.ShowDeleteConfirmationPopup();
		}
	}

	void OnBackPressed()
	{
		OnClose();
	}
	
	void OnMailSent(string message)
	{
		Debug.Log(message);
	}
}
