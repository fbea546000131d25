/*
 * Fills one slot of the level editor list. Load takes a list index, fills the labels from
 * sbEditorData, picks either the saved screenshot or the default icon, and fetches the creator's
 * profile picture; RefreshState then picks which widgets show. RefreshState has three layouts: the
 * create-a-level slot, an untested level and a tested level. isIconDefaultImage carries the
 * screenshot choice from Load into RefreshState, and _tmpPuzzleCreatorId carries the creator id
 * into the asynchronous image callback. Load must run before RefreshState gives a meaningful
 * layout, since _index starts at 0.
 */
using UnityEngine;

/// <summary>
/// Level editor references panel
/// </summary>
public class sbPopupLevelEditorButton : MonoBehaviour
{
	public UILabel CreateDescription;
	
	public UILabel DescriptionComplete1;
	public UILabel DescriptionComplete2;
	public UILabel DescriptionIncomplete1;
	public UILabel DescriptionIncomplete2;
	
	public UISprite levelItemBackground;
	public UITexture screenShot;
	public UISprite defaultEditorIcon;
	public UITexture profilePic;
	public UISprite profilePicFrame;
	
	/// <summary>
	/// Load sets this for index 0 and up. RefreshState reads it to show the screenshot when false
	/// and the default icon when true; it stays false until such a Load.
	/// </summary>
	private bool isIconDefaultImage = false;
	
	// editor state colors
	public Color lockedColor;
	public Color enabledColor_1;
	public Color enabledColor_2;
	public Color disabledColor;

	/// <summary>
	/// Holds the id whose picture is being fetched. completionTexture reads it when the fetch
	/// finishes and saves the image under it, so it must still hold the id that was passed to that
	/// fetch.
	/// </summary>
	private string _tmpPuzzleCreatorId;
	
	/// <summary>
	/// List index set by Load. Load treats negative values as having no level data.
	/// </summary>
	private int _index;
	
	// getter
	public int getLevelIndex()  {
		return _index;
	}
	
	public string GetLevelName() {
		// The localized prefix is a format string whose first placeholder receives the editor map
		// id for this index, not the index itself.
		return string.Format(Localization.instance.Get("editor_level_name_prefix"), sbEditorData.Instance.GetEditorMapIdByIndex(_index).ToString());
	}
	
	void Start()
	{
		// Runs on the first active frame, apart from Load, so the create text is set even on level
		// slots where RefreshState hides it.
		CreateDescription.text = Localization.instance.Get("editor_create_a_puzzle");
	}
	
	/// <summary>
	/// Load the specified level at index
	/// </summary>
	/// <param name='index'>
	/// Index
	/// </param>
	public void Load(int index)
	{
		_index = index;
		
		// A negative index gets no labels, picture or screenshot, and only the profile picture is
		// hidden before RefreshState.
		if (_index >= 0) {
			int editorId = sbEditorData.Instance.GetEditorMapIdByIndex(_index);
			DescriptionComplete1.text = string.Format(Localization.instance.Get("editor_tank_size"), sbEditorData.Instance.GetTankAmmoById(editorId));
			DescriptionComplete2.text = string.Format(Localization.instance.Get("editor_best_score"), sbEditorData.Instance.GetBestScoreById(editorId));
			DescriptionIncomplete1.text = Localization.instance.Get("editor_incomplete_message");
			DescriptionIncomplete2.text = Localization.instance.Get("editor_win_to_complete");
			
            // Exactly one of screenshot and default icon is turned on here, and the flag records
            // which one so RefreshState can repeat the choice.
            if (sbEditorData.Instance.DoesLevelScreenShotExistById(editorId))
            {
                screenShot.gameObject.SetActive(true);
                screenShot.mainTexture = sbEditorData.Instance.GetLevelScreenShotById(editorId);
                defaultEditorIcon.gameObject.SetActive (false);
				isIconDefaultImage = false;
            }
            else
            {
                screenShot.gameObject.SetActive (false);
                defaultEditorIcon.gameObject.SetActive(true);
				isIconDefaultImage = true;	
            }
			
			// retrieve puzzle creator's image
			if (sbEditorData.Instance.GetFacebookIdByIndex(_index).Length > 0) {
				// retrieve opponent data
				_tmpPuzzleCreatorId = sbEditorData.Instance.GetFacebookIdByIndex(_index);
				
				// check if we have previously saved image in device
				if(! sbFacebookManager.Instance.doesFriendHaveSavedImage(_tmpPuzzleCreatorId) ){
					// The creator id comes from the level first, then from the player's own id.
					// With neither, sbFacebookManager is asked for the user id and no picture is
					// set. When no image is saved, the fetch is asynchronous and completionTexture
					// fills the picture later.
					Facebook.instance.fetchProfileImageForUserId(_tmpPuzzleCreatorId, completionTexture);
					EnableProfilePic(true);
				}else {
					// A saved image is used directly, and this branch does not change whether the
					// picture and frame are active.
					profilePic.mainTexture = sbFacebookManager.Instance.GetSavedFacebookImageFromDevice(_tmpPuzzleCreatorId);
				}
				
			}else if (sbGameData.Instance.userFacebookId.Length > 0) {
				// Reached only when the level has no creator id, so the player's own picture is
				// shown instead.
				_tmpPuzzleCreatorId = sbGameData.Instance.userFacebookId;
				
				// check if we have previously saved image in device
				if(! sbFacebookManager.Instance.doesFriendHaveSavedImage(_tmpPuzzleCreatorId) ){
					Facebook.instance.fetchProfileImageForUserId(_tmpPuzzleCreatorId, completionTexture);
					EnableProfilePic(true);
				}else {
					profilePic.mainTexture = sbFacebookManager.Instance.GetSavedFacebookImageFromDevice(_tmpPuzzleCreatorId);
				}
			}else {
				//If we have no facebook user data, fetch
				sbFacebookManager.Instance.GetUserId();
			}
			
			
		} else {
			// Hides picture and frame so no picture from an earlier Load stays visible on this
			// slot.
			EnableProfilePic(false);
		}
		
		// Runs for every index, so the layout is chosen only after the data is in place.
		RefreshState();
	}
	
	// add our delegate to handle the completion events
	void completionTexture( Texture2D tex ) {
		// Fetch callback. It shows the texture, stores it on the device under the creator id so
		// the next Load takes the saved-image branch, and turns the picture on.
		profilePic.mainTexture = tex;
		sbFacebookManager.Instance.SaveFacebookImageToDevice(tex, _tmpPuzzleCreatorId);
		EnableProfilePic(true);
	}
	
	private void EnableProfilePic(bool value) {
		profilePic.gameObject.SetActive(value);
		profilePicFrame.gameObject.SetActive(value);
	}
	
	/// <summary>
	/// Refreshs the state.
	/// </summary>
	public void RefreshState()
	{
		// The create slot is checked first, so HasLevelBeenTestedByIndex is never asked about that
		// id.
		if (_index == sbPopupLevelEditor.FAKE_ID_FOR_CREATE_LEVEL_ITEM) // Create a level
		{
			CreateDescription.gameObject.SetActive(true);
			
			DescriptionComplete1.gameObject.SetActive(false);
			DescriptionComplete2.gameObject.SetActive(false);
			DescriptionIncomplete1.gameObject.SetActive(false);
			DescriptionIncomplete2.gameObject.SetActive(false);
			levelItemBackground.gameObject.SetActive(false);
			screenShot.gameObject.SetActive(false);
			defaultEditorIcon.gameObject.SetActive(false);
		}
		else if (! sbEditorData.Instance.HasLevelBeenTestedByIndex(_index))
		{
			CreateDescription.gameObject.SetActive(false);
			
			DescriptionComplete1.gameObject.SetActive(false);
			DescriptionComplete2.gameObject.SetActive(false);
			DescriptionIncomplete1.gameObject.SetActive(true);
			DescriptionIncomplete2.gameObject.SetActive(true);
			levelItemBackground.gameObject.SetActive(true);
			// Screenshot and icon follow the flag that Load set, and exactly one of them is shown.
			screenShot.gameObject.SetActive (isIconDefaultImage ? false : true);
			defaultEditorIcon.gameObject.SetActive (isIconDefaultImage ? true : false);
		}
		else if (sbEditorData.Instance.HasLevelBeenTestedByIndex(_index))
		{
			CreateDescription.gameObject.SetActive(false);
			
			DescriptionComplete1.gameObject.SetActive(true);
			DescriptionComplete2.gameObject.SetActive(true);
			DescriptionIncomplete1.gameObject.SetActive(false);
			DescriptionIncomplete2.gameObject.SetActive(false);
			levelItemBackground.gameObject.SetActive(true);
			screenShot.gameObject.SetActive (isIconDefaultImage ? false : true);
			defaultEditorIcon.gameObject.SetActive (isIconDefaultImage ? true : false);
		}
	}
}
