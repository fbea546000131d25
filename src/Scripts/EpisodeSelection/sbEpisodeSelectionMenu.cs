/*
 * Builds the world-selection carousel in Start: a level-editor button as child 0, then one button
 * per world as children 1..n, all wired to this menu's shared title, tokens label and bulb. After
 * a world completion, a coroutine stops scrolling, centres and animates the completed and next
 * worlds, may offer a rating prompt, then restores scrolling. A similar coroutine introduces the
 * editor. The carousel's horizontal offset is saved in OnDisable and applied again in the next
 * Start.
 */
using System.Collections;
using System.Xml;
using UnityEngine;

public class sbEpisodeSelectionMenu : MonoBehaviour 
{

	#region Variables

	public static XmlNode	worldsNode;
	
	public UILabel title;
	public UILabel tokens;
	public UISprite lightBulbSprite;

	private UICenterOnChild _centerOnChild;
	private GameObject 		_centeredObject;
	private GameObject 		_buttonsPanel;
	/// <summary>
	/// Holds -1 until Start copies the game data's value; a negative value means there is no
	/// completion to animate.
	/// </summary>
	private int 			_worldCompleted = -1;
	#endregion

	#region Public methods

	/// <summary>
	/// Set before either coroutine starts and cleared at its end.
	/// </summary>
	public bool isAnimating {get; private set;}

	#endregion
	
	#region Private methods
	
	void Start () 
	{
		_buttonsPanel = transform.FindChild("Worlds").gameObject;

		_centerOnChild = _buttonsPanel.GetComponent<UICenterOnChild>();

		_worldCompleted = sbGameData.Instance.worldCompleted;
		
		if(_worldCompleted >= 0)
		{
			sbGameData.Instance.ResetBossNotification();
		}

		GameObject worldPrefab;
		sbEpisodeButton worldButton;
		XmlNode worldNode;

		// first level editor
		{
			// Added first so it becomes child 0; both coroutines rely on world i sitting at child
			// i + 1.
			worldPrefab = (GameObject)Resources.Load("Worlds/WorldLevelEditorButton");
			worldButton = NGUITools.AddChild(_buttonsPanel,worldPrefab).GetComponent<sbEpisodeButtonLevelEditor>();

			worldButton.name = "LevelEditor";
			worldButton.nameLabel = title;
			worldButton.tokensLabel = tokens;
			worldButton.draggablePanel = _buttonsPanel.GetComponent<UIScrollView>();

			// -1 keeps the editor apart from the world ids 0..n-1.
			worldButton.worldId = -1;
			worldButton.worldName = Localization.instance.Get("menu_episode_levelEditor");
			worldButton.tokenLightBulb = lightBulbSprite;
			
			worldButton.Refresh();
		}

		for(int i=0;i<sbGameData.Instance.worldInfo.Length;++i)
		{
			// Prefabs are looked up by index, e.g. "Worlds/World2Button" for world 2, so one must
			// exist for each worldInfo entry.
			worldPrefab = (GameObject)Resources.Load("Worlds/World" + i + "Button");
			worldNode = sbGameData.Instance.worldInfo[i].xmlNode;

			worldButton = NGUITools.AddChild(_buttonsPanel,worldPrefab).GetComponent<sbEpisodeButton>();

			worldButton.name = "World" + i;
			worldButton.nameLabel = title;
			worldButton.tokensLabel = tokens;
			worldButton.draggablePanel = _buttonsPanel.GetComponent<UIScrollView>();

			worldButton.worldId = i;
			// Uses a two-digit key, so world 3 reads "menu_episode03".
			worldButton.worldName = Localization.instance.Get("menu_episode" + i.ToString("D2"));

			// Each child of the world's XML node counts as one level.
			worldButton.nbOfLevels = worldNode.ChildNodes.Count;
			worldButton.tokenLightBulb = lightBulbSprite;

			worldButton.Refresh();

			if(_worldCompleted == i)
			{
				// Shown as state 1 here so OnCompleteWorld can animate it to state 2.
				isAnimating = true;
				worldButton.animator.SetInteger("state",1);
				StartCoroutine("OnCompleteWorld");
			}
			else if (_worldCompleted >= 0 && _worldCompleted+1 == i)
			{
				// The world after the completed one is held at state 0 so the coroutine can
				// animate it to 1.
				worldButton.animator.SetInteger("state",0);
			}
			else
			{
				// editor tutorial
				if (sbGameData.Instance.GetLevelTokens(1,5) != 0 && sbGameData.Instance.isEditorTutorialCompleted == false)
				{
					// Reached for each world that is neither the completed one nor the next, once
					// world 1 level 5 has a token and the editor tutorial is not marked completed.
					isAnimating = true;
					StartCoroutine("OnEditorTutorial");
					sbGameData.Instance.HasUserSeenEditorTutorial(true);
				}
			}
		}
	
		// Lays out the buttons just created, then shifts the panel by the offset that OnDisable
		// saved.
		_buttonsPanel.GetComponent<UIGrid>().Reposition();

		_buttonsPanel.GetComponent<UIScrollView>().MoveRelative(new Vector3(sbGameData.Instance.GetWorldSelectionOffset(),0));

		if(sbGameData.Instance.isFreeVersion)
		{
			NGUITools.AddChild(gameObject, Resources.Load("Prefabs/DropBank") as GameObject);
		}

		NGUITools.AddChild(gameObject, Resources.Load("Prefabs/CoinsCounter") as GameObject);

		NGUITools.AddChild(gameObject, Resources.Load("Prefabs/FriendsDropListButton") as GameObject);

		// y is 1050/256 = 4.1015625, and x is that value times the screen aspect, so 1920×1080
		// gives about 7.29.
		transform.FindChild("Vignette").localScale = new Vector3((float)Screen.width*1050f/256f/Screen.height,4.1015625f);//A vignette sprite is 256*1050 size

		sbSoundManager.Instance.PlayMusic("menu",true);
		sbMainController.Instance.selectedObject = gameObject;
	}

	void Update()
	{
		// Plays the carousel sound once each time a different button becomes centred.
		if(_centerOnChild.centeredObject != _centeredObject)
		{
			_centeredObject = _centerOnChild.centeredObject;
			NGUITools.PlaySound(sbSoundManager.Instance.GetAudioClip("Caroussel_move"));
		}
	}

	IEnumerator OnCompleteWorld ()
	{
		_buttonsPanel.GetComponent<UIScrollView>().enabled = false;
		// The coroutine's first part runs inside Start. Waiting one frame lets Start finish its
		// layout and offset move before the children are looked up.
		yield return null;

		// Child 0 is the editor, so completing world 0 centres child 1 and unlocks child 2.
		int completedButtonId = _worldCompleted + 1;

		sbEpisodeButton completedWorld = _buttonsPanel.transform.GetChild(completedButtonId).GetComponent<sbEpisodeButton>();
		// Null when the completed world is the last one, which skips the unlock step.
		sbEpisodeButton unlockedWorld = (_worldCompleted < sbGameData.Instance.worldInfo.Length - 1) ? _buttonsPanel.transform.GetChild(completedButtonId+1).GetComponent<sbEpisodeButton>() : null;
		
		_buttonsPanel.GetComponent<UICenterOnChild>().CenterOn(completedWorld.transform);
		
		yield return new WaitForSeconds(1.0f);
		
		completedWorld.animator.SetInteger("state",2);
		
		yield return new WaitForSeconds(1.5f);
		
		if(unlockedWorld != null)
		{
			_buttonsPanel.GetComponent<UICenterOnChild>().CenterOn(unlockedWorld.transform);
			
			yield return new WaitForSeconds(1.0f);
			
			unlockedWorld.animator.SetInteger("state",1);
			
			yield return new WaitForSeconds(1.5f);
		}
		
		// Never offered after world 0. The alert finds its answer handler by the method name
		// "RateMyAppCallback" on this object's name.
		if(sbGameData.Instance.CanShowRateMyApp() && _worldCompleted > 0)
		{
			NativeBridge.ShowAlert(Localization.Localize("rate_title"),Localization.Localize("rate_body"),Localization.Localize("rate_cancel"),Localization.Localize("rate_yes"),Localization.Localize("rate_remind"),this.name,"RateMyAppCallback",true,0,0);
		}
		
		_buttonsPanel.GetComponent<UIScrollView>().enabled = true;

		isAnimating = false;

		PlayHavenManager.Instance.ContentRequest("game_worldunlock");
	}

	IEnumerator OnEditorTutorial ()
	{
		_buttonsPanel.GetComponent<UIScrollView>().enabled = false;
		yield return null;
		
		// Child 2 is world 1, because child 0 is the editor and child 1 is world 0. The view moves
		// from world 1 to the editor.
		sbEpisodeButton firstWorld = _buttonsPanel.transform.GetChild(2).GetComponent<sbEpisodeButton>();
		sbEpisodeButton editorWorld = _buttonsPanel.transform.GetChild(0).GetComponent<sbEpisodeButton>();
		
		_buttonsPanel.GetComponent<UICenterOnChild>().CenterOn(firstWorld.transform);
		
		yield return new WaitForSeconds(1.0f);
		
		if(editorWorld != null)
		{
			_buttonsPanel.GetComponent<UICenterOnChild>().CenterOn(editorWorld.transform);
			
			yield return new WaitForSeconds(1.0f);
		}
		
		// The message goes into the spawned tutorial's Frame/Text label.
		GameObject tutorial = NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Game/TutorialEditor"));
		GameObject tutorialFrame = tutorial.transform.Find("Frame").gameObject;
		GameObject tutorialText = tutorialFrame.transform.Find("Text").gameObject;
		tutorialText.GetComponent<UILabel>().text = Localization.instance.Get("tuto_editor_01");

		_buttonsPanel.GetComponent<UIScrollView>().enabled = true;

		isAnimating = false;
	}
	

	void OnBack()
	{
		// Stops scrolling so the carousel stays still while the main menu loads.
		_buttonsPanel.GetComponent<UIScrollView>().enabled = false;
		NGUITools.PlaySound( sbSoundManager.Instance.GetAudioClip("Select_Negative_voice"));
		sbMainController.Instance.LoadMenu("MenuMain", true);
	}
	
	void OnBackPressed()
	{
		OnBack();
	}
	
	void OnDisable()
	{
		// Saves the panel's local x; Start passes it to MoveRelative so the carousel reopens where
		// it was left.
		sbGameData.Instance.SetWorldSelectionOffset(_buttonsPanel.transform.localPosition.x);
	}
	
	//Callback function
	private void RateMyAppCallback(string button)
	{
		// "0" and "1" both call HideRateMyApp, "1" after opening the store page; any other value
		// leaves the prompt state unchanged.
		if (button == "0")
		{
			sbGameData.Instance.HideRateMyApp();
		}
		else if(button == "1")
		{
			Application.OpenURL("market://details?id=com.example.game");
			sbGameData.Instance.HideRateMyApp();
		}
	}
	#endregion
}
