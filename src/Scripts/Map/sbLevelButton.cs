/*
 * Sets up one level button on the map from the current world's XML: token bulbs, a lock, a base
 * sprite by level type, and the level name. A level with an unlockedByLevel attribute stays locked
 * until the level with that id has a token. If that level was the last one completed, the button
 * first shows the locked look, and HandleLevelButtonFX reveals it after unlockFXTimer seconds.
 * Clicks on unlocked levels store the level and open the intro popup.
 */
using System.Xml;
using UnityEngine;

public class sbLevelButton : MonoBehaviour 
{
	/// <summary>
	/// Delay in seconds between Start and the unlock reveal.
	/// </summary>
	public const float unlockFXTimer = 0.55f;

	#region Variables

	public UIScrollView draggablePanel;
	public UISprite spriteBase;
	public UISprite[] spriteTokens;
	public UISprite spriteLock;
	public UILabel levelName;

	private XmlNode levelNode;

	private bool _isLocked;

	#endregion

	#region Public methods

	public int levelId { get; private set;}
	
	void Start () 
	{
		// The level index comes from the parent name after its first five characters, minus one,
		// so a parent named "Level12" gives 11.
		levelId = int.Parse(transform.parent.name.Substring(5)) - 1;
		
		int value = sbGameData.Instance.GetLevelTokens(sbGameData.Instance.currentWorldId,levelId);
		
		// Two bulbs: the first lights at 1 token and the second at 2.
		spriteTokens[0].spriteName = value >= 1 ? "levelBulbOn" : "levelBulbOff";
		spriteTokens[1].spriteName = value >= 2 ? "levelBulbOn" : "levelBulbOff";
		
		levelNode = sbGameData.Instance.worldInfo[sbGameData.Instance.currentWorldId].xmlNode.ChildNodes.Item(levelId);
		
		XmlNode unlockedByLevelNode = levelNode.Attributes.GetNamedItem("unlockedByLevel");
		
		string unlockedLevelName = unlockedByLevelNode == null? string.Empty : unlockedByLevelNode.Value;
		bool displayUnlockFX = false;
		
		// A missing or empty attribute means the level is unlocked from the start.
		_isLocked = unlockedLevelName != string.Empty;
		
		if(_isLocked)
		{
			for(int i=0;i<sbGameData.Instance.worldInfo[sbGameData.Instance.currentWorldId].xmlNode.ChildNodes.Count;++i)
			{
				// Matches on each sibling's id attribute; if no sibling matches, the level stays
				// locked.
				if(sbGameData.Instance.worldInfo[sbGameData.Instance.currentWorldId].xmlNode.ChildNodes.Item(i).Attributes.GetNamedItem("id").Value == unlockedLevelName)
				{
					if(sbGameData.Instance.worldInfo[sbGameData.Instance.currentWorldId].levelTokens[i] > 0)
					{
						_isLocked = false;
						
						// will play unlocking FX at launch
						if(unlockedLevelName == sbGameData.Instance.lastLevelCompleted.ToString())
						{
							displayUnlockFX = true;
						}
					}
					
					// Only the first matching sibling is checked.
					break;
				}
			}
		}
		
		spriteLock.gameObject.SetActive(_isLocked);
		spriteTokens[0].gameObject.SetActive(!_isLocked);
		spriteTokens[1].gameObject.SetActive(!_isLocked);
		
		// set level type
		string levelType = levelNode.Attributes.GetNamedItem("type").Value;
		
		// Locked takes priority over the unlock FX, which takes priority over the type. Types
		// other than survival, puzzle and boss keep the prefab's sprite.
		if(_isLocked)
		{
			spriteBase.spriteName = "levelBase6";
		}
		else if(displayUnlockFX)
		{
			// Starts with the locked look; HandleLevelButtonFX swaps in the real look after the
			// delay.
			spriteBase.spriteName = "levelBase6";
			spriteTokens[0].gameObject.SetActive(false);
			spriteTokens[1].gameObject.SetActive(false);
			spriteLock.gameObject.SetActive(true);
			
			// The level name stays hidden until the reveal.
			this.Invoke("HandleLevelButtonFX",unlockFXTimer);
		}
		else if(levelType == "survival")
		{
			spriteBase.spriteName = "levelBase1";
		}
		else if (levelType == "puzzle")
		{
			spriteBase.spriteName = "levelBase3";
			levelName.color = Color.black;
			levelName.effectColor = Color.white;
		}
		else if (levelType == "boss")
		{
			spriteBase.spriteName = "levelBase5";
		}
		
		if(levelNode.Attributes.GetNamedItem("id") != null)
		{
			levelName.text = levelNode.Attributes.GetNamedItem("id").Value;
		}
		
		if(displayUnlockFX)
		{
			levelName.gameObject.SetActive(false);
		}
		else
		{
			levelName.gameObject.SetActive(!_isLocked);
		}
	}
	
	void HandleLevelButtonFX() 
	{
		NGUITools.AddChild(gameObject,Resources.Load<GameObject>("Game/FX-Cloud"));
		NGUITools.PlaySound(sbSoundManager.Instance.GetAudioClip("PWR_Poof"));

		// Uses the same type-to-sprite mapping as Start, so the two must change together.
		string levelType = levelNode.Attributes.GetNamedItem("type").Value;
		
		if(levelType == "survival")
		{
			spriteBase.spriteName = "levelBase1";
		}
		else if (levelType == "puzzle")
		{
			spriteBase.spriteName = "levelBase3";
			levelName.color = Color.black;
			levelName.effectColor = Color.white;
		}
		else if (levelType == "boss")
		{
			spriteBase.spriteName = "levelBase5";
		}
		
		spriteTokens[0].gameObject.SetActive(true);
		spriteTokens[1].gameObject.SetActive(true);
		levelName.gameObject.SetActive(true);
		spriteLock.gameObject.SetActive(false);
	}
	
	void OnClick ()
	{
		// Locked buttons and clicks during loading both give the negative sound.
		if(_isLocked == false && sbMainController.Instance.isLoading == false)
		{
			sbGameData.Instance.currentLevelId = levelId;
			// The displayed id becomes the current level's name.
			sbGameData.Instance.currentLevelName = levelName.text;
			
			NGUITools.AddChild(sbMainController.Instance.gameObject,Resources.Load<GameObject>("Popups/PopupGameIntro"));
			NGUITools.PlaySound( sbSoundManager.Instance.GetAudioClip("Select_Positive_voice"));
		}
		else
		{
			NGUITools.PlaySound( sbSoundManager.Instance.GetAudioClip("Select_Negative_voice"));
		}
	}

	#endregion

	#region Private methods

	void OnDrag(Vector2 delta)
	{
		// Forwarding lets the map scroll when a drag starts on a button.
		draggablePanel.Drag();
	}
	
	void OnPress(bool isDown)
	{
		draggablePanel.Press(isDown);
	}

	#endregion
}
