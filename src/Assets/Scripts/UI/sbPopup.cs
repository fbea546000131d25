using UnityEngine;

/// <summary>
/// Base popup. It adds a frame prefab for its frame type, places the Buttons and Content children,
/// and holds the input selection until it closes.
/// </summary>
public class sbPopup : MonoBehaviour {
	// Amount to move the buttons on the y when the Alert Frame is tiny
	const float _buttonsPositionLargePopup = -385;
	const float _contentPositionLargePopup = -120;
	/// <summary>
	/// The small and no-frame popups share these positions. Only the normal frame uses the large
	/// ones.
	/// </summary>
	const float _buttonsPositionSmallPopup = -256;
	const float _contentPositionSmallPopup = -45;
	
	public enum FrameType { normal, small, noFrame };	// Three different types of popups. 1 is the normal version, 1 is the small version, with a button and not title space, 1 has no frame
	public FrameType frametype;
	public string title;

	protected UILabel _title;							// UILabel of the object that holds the popup title
	protected GameObject _buttons;						// Store a reference to where the buttons go for positioning
	protected GameObject _content;						// Store a reference to where the content goes for positioning
	/// <summary>
	/// Public so sbPopupCloser can point it past a popup it closes.
	/// </summary>
	public GameObject _prevReceiver;
	
	/// <summary>
	/// Runs in Awake, so _prevReceiver is the object selected when the popup was created, before
	/// any Start changes it.
	/// </summary>
	protected virtual void Awake() {
		// Load the proper Popup Frame for the type of popup it is. Uses 1 of 3 prefabs
		GameObject frameObj = null;
		
		switch(frametype) {
			case FrameType.normal:
				frameObj = NGUITools.AddChild(gameObject, Resources.Load("Popups/PrefabFrame") as GameObject);
				// Renaming drops the "(Clone)" suffix Unity gives instantiated objects.
				frameObj.name = "PrefabFrame";
				break;
				
			case FrameType.small:
				frameObj = NGUITools.AddChild(gameObject, Resources.Load("Popups/PrefabFrameSmall") as GameObject);
				frameObj.name = "PrefabFrameSmall";
				break;
				
			case FrameType.noFrame:
				frameObj = NGUITools.AddChild(gameObject, Resources.Load("Popups/PrefabNoFrame") as GameObject);
				frameObj.name = "PrefabNoFrame";
				break;
		}
		
		// Only the normal frame has a title. _title stays null otherwise, and Start touches it
		// only for the normal frame.
		if(frametype == FrameType.normal)
			_title = frameObj.transform.FindChild("Popup/TitleBox/Title").gameObject.GetComponent<UILabel>();
		
		// These children must be on the popup object itself, not on the added frame.
		_buttons = transform.FindChild("Buttons").gameObject;
		_content = transform.FindChild("Content").gameObject;

		// Store the selected object for when we want to go back. So then we can unload the scene
		_prevReceiver = SingletonMonoBehaviour<sbMainController>.Instance.selectedObject;
		
		// Set the selected object to the popup itself
		SingletonMonoBehaviour<sbMainController>.Instance.selectedObject = gameObject;
	}
	
	protected virtual void Start() {
		if(frametype == FrameType.normal) {
			// An empty title key leaves the frame's own title text.
			if(title != string.Empty)
				_title.text = Localization.instance.Get(title);
		}
		
		// Set the position of the popup
		transform.localPosition = new Vector3(0,0,-100);
		
		// Move the buttons downwards depending on the type of frame we are using. They do not share the same button positions
		if(frametype == FrameType.normal) {
			_buttons.transform.localPosition = new Vector3(0,_buttonsPositionLargePopup,0);
			_content.transform.localPosition = new Vector3(0,_contentPositionLargePopup,0);
		} else if(frametype == FrameType.small) {
			_buttons.transform.localPosition = new Vector3(0,_buttonsPositionSmallPopup,0);
			_content.transform.localPosition = new Vector3(0,_contentPositionSmallPopup,0);
		} else if(frametype == FrameType.noFrame) {
			_buttons.transform.localPosition = new Vector3(0,_buttonsPositionSmallPopup,0);
			_content.transform.localPosition = new Vector3(0,_contentPositionSmallPopup,0);	
		}
		
		switch(frametype) {
			case FrameType.normal:
				// At a time scale of zero an Animator in normal update mode does not advance. So
				// while the game is paused, the popup shows without its opening animation.
				if(Time.timeScale > 0) {
					Animator anim = gameObject.AddComponent("Animator") as Animator;
					anim.runtimeAnimatorController = (RuntimeAnimatorController) Resources.Load("Animation/PopupBig",typeof(RuntimeAnimatorController));
				}
				break;
				
			case FrameType.small:
				if(Time.timeScale > 0) {
					Animator anim = gameObject.AddComponent("Animator") as Animator;
					anim.runtimeAnimatorController = (RuntimeAnimatorController) Resources.Load("Animation/PopupPause",typeof(RuntimeAnimatorController));
				}
				break;
				
			case FrameType.noFrame: // do nothing
				break;
		}
	}

	// Called when the object is finally opened. Used by animation to call functions when the pop up is finally open
	public virtual void OnOpen() {}
	
	// Called when this popup is finally closed
	public virtual void OnClose() {
		// Set the selected object back to what it was
		SingletonMonoBehaviour<sbMainController>.Instance.selectedObject = _prevReceiver;
		
		// Destroy takes effect at frame end. Unloading afterwards releases assets loaded through
		// Resources that nothing references any more.
		Destroy(gameObject);
		Resources.UnloadUnusedAssets();
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Negative_voice"));
	}
	
	void OnBackPressed() {
		OnClose();
	}
}
