/*
 * Shows how many friends are available for drops. The button's widgets are hidden unless there are
 * at least two worlds and world 1 has at least five levels completed. The count is refreshed at
 * start and after each completed graph request.
 */
using UnityEngine;
using Prime31;

public class sbFriendDropButton : SingletonMonoBehaviour<sbFriendDropButton>
{
	public UISprite facebookButton;
	public UISprite dropIcon;
	public UILabel dropCount;
	public UISprite notificationField;
	public UISprite supportStructure;

	void Start()
	{
		if(sbGameData.Instance.worldInfo.Length < 2 || sbGameData.Instance.worldInfo[1].levelsCompleted < 5)
		{
			facebookButton.gameObject.SetActive(false);
			dropIcon.gameObject.SetActive(false);
			dropCount.gameObject.SetActive(false);
			notificationField.gameObject.SetActive(false);
			supportStructure.gameObject.SetActive(false);
		}

		// The count is written even when the widgets are hidden.
		refreshDropButtonData();
	}

	void OnEnable()
	{
		sbFacebookManager.graphRequestCompletedEvent += refreshDropButtonData;
	}
	
	void OnDisable()
	{
		sbFacebookManager.graphRequestCompletedEvent -= refreshDropButtonData;
	}

	public void refreshDropButtonData()
	{
		dropCount.text = sbFacebookManager.Instance.CountAvailableDropFriends().ToString();
	}
}
