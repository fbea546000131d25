/*
 * Shows a horizontally scrolling list of the player's logged-in Facebook friends, with one button
 * prefab per friend, and keeps the popup title and action button in step with the friend centred
 * in the list. The list is built in Start and again each time the friend manager reports a
 * finished graph request; friends already present are skipped, so repeated builds only add new
 * entries. A shared mode flag switches between the list and an explanation view, and both OnClose
 * and the action button use that flag. Login progress events turn a spinning loading circle on and
 * off, and also decide whether the invite button or the login button is shown.
 */
using UnityEngine;
using System;
using Prime31;

public class sbPopupFriendDropList : sbPopup
{
	public UICenterOnChild		centerOnChild;
	public UIGrid				friendsGrid;

	public GameObject			arrowRight;
	public GameObject			arrowLeft;
	
	public UILabel				refreshButtonLabel;
	public UISprite				refreshButton;
	public UISprite				inviteMoreButton;

	public UILabel				explanation;

	public GameObject			Content;

	public GameObject			loadingCircle;
	public GameObject			facebookButton;
	
	private bool 				_isInExplanationMode;
	private bool				_isLoggingIn 			= false;
	private GameObject			_centeredObject			= null;
	private string 				_selectButtonString		= "";

	/// <summary>
	/// The list is built straight away from whatever friend data is already loaded.
	/// UpdateSelectButton then re-reads the centred friend once a second, starting after a
	/// one-second delay.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		
		_title.text = string.Empty;

		populateUIDraggablePanel();
		addFriendButtonState(sbGameData.Instance.isUserOldEnough());
		InvokeRepeating("UpdateSelectButton",1f,1f);
	}

	/// <summary>
	/// Explanation mode and list mode are exclusive: the explanation label is shown only when the
	/// grid, refresh button, title and arrows are hidden, and the reverse. addFriendButtonState
	/// still hides both Facebook buttons when the user is not old enough.
	/// </summary>
	private void RefreshPopupMode()
	{
		explanation.gameObject.SetActive(_isInExplanationMode);
		friendsGrid.gameObject.SetActive(!_isInExplanationMode);
		
		addFriendButtonState(!_isInExplanationMode);
		refreshButton.gameObject.SetActive(!_isInExplanationMode);
		
		_title.gameObject.SetActive(!_isInExplanationMode);
		
		arrowRight.gameObject.SetActive(!_isInExplanationMode);
		arrowLeft.gameObject.SetActive(!_isInExplanationMode);
	}

	/// <summary>
	/// The friend data is read again only when the centred child changes. The cached
	/// _selectButtonString is still written to the label every frame, so a value set by
	/// UpdateSelectButton or OnSelectClicked shows up on the next frame.
	/// </summary>
	private void Update()
	{
		// Sync our _title.text with the centered object's name
		if (centerOnChild.centeredObject != null)
		{
			GameObject centeredObj = centerOnChild.centeredObject;
			
			if (centeredObj.GetComponent("sbPopupFriendDropButton") as sbPopupFriendDropButton != null)
			{
				if (centerOnChild.centeredObject != _centeredObject)
				{
					sbPopupFriendDropButton data = centeredObj.GetComponent("sbPopupFriendDropButton") as sbPopupFriendDropButton;

					_title.text = data.getFacebookName();
					_centeredObject = centerOnChild.centeredObject;

					if(data.isLocked())
					{
						// For a locked friend the label shows the refresh cost with a coins icon.
						// The icon is removed before the cost is stored and is then added back.
						sbTools.RemoveCoinsIcon(refreshButtonLabel);

						_selectButtonString = data.getRefreshCost();

						sbTools.AddCoinsIcon(refreshButtonLabel);
					}
					else
					{
						_selectButtonString = Localization.instance.Get("friends_info_button");
						sbTools.RemoveCoinsIcon(refreshButtonLabel);
					}
				}
				
				refreshButtonLabel.text = _selectButtonString;
			}
		}
	}

	/// <summary>
	/// This runs once a second through InvokeRepeating. It refreshes the title and the cached
	/// button text even when the centred child has not changed, so lock-state changes that Update
	/// would skip are still picked up.
	/// </summary>
	private void UpdateSelectButton()
	{
		if (centerOnChild.centeredObject != null)
		{
			GameObject centeredObj = centerOnChild.centeredObject;

			if (centeredObj.GetComponent("sbPopupFriendDropButton") as sbPopupFriendDropButton != null)
			{
				sbPopupFriendDropButton data = centeredObj.GetComponent("sbPopupFriendDropButton") as sbPopupFriendDropButton;
				
				_title.text = data.getFacebookName();
				_centeredObject = centerOnChild.centeredObject;
				
				if(data.isLocked())
				{
					_selectButtonString = data.getRefreshCost();
				}
				else
				{
					_selectButtonString = Localization.instance.Get("friends_info_button");
					sbTools.RemoveCoinsIcon(refreshButtonLabel);
				}
			}
		}
	}

	/// <summary>
	/// Each subscription made here is removed in OnDisable. Without that, the handlers would keep
	/// firing on a disabled popup after the events are raised.
	/// </summary>
	private void OnEnable()
	{
		sbFacebookManager.graphRequestCompletedEvent	+= populateUIDraggablePanel;

		sbFacebookManager.preLoginRequest				+= RefreshLoadingCircle;
		FacebookManager.sessionOpenedEvent				+= RefreshFacebookLoginButtonWithSuccess;	
		FacebookManager.loginFailedEvent				+= RefreshFacebookLoginButton;
	}
	
	private void OnDisable()
	{
		sbFacebookManager.graphRequestCompletedEvent	-= populateUIDraggablePanel;
		sbFacebookManager.preLoginRequest				-= RefreshLoadingCircle;
		FacebookManager.sessionOpenedEvent				-= RefreshFacebookLoginButtonWithSuccess;
		FacebookManager.loginFailedEvent				-= RefreshFacebookLoginButton;
	}

	/// <summary>
	/// New friend buttons are added only for ids that no grid child already has, so calling this
	/// again after each graph request does not create duplicates. Every grid child must carry a
	/// sbPopupFriendDropButton, because its id is read without a null check.
	/// </summary>
	private void populateUIDraggablePanel()
	{
		addFriendButtonState(FacebookCombo.isSessionValid() && sbGameData.Instance.isUserOldEnough());

		GameObject dropFriendButton = Resources.Load("Popups/PopupFriendDropButton") as GameObject;
		// This holds the last valid index, not the count. With an empty friend list it is -1, and
		// the loop below does not run.
		int numberOfFriendsLoggedIn = SingletonMonoBehaviour<sbFacebookManager>.Instance.visibleFriendListThatAreLoggedIn.Count-1;
		
		// The loop walks from the highest index down to 0 and is capped at index 40, so it handles
		// at most 41 friends. For example, 3 friends give i = 2, 1, 0, and 100 friends give i = 40
		// down to 0.
		for(int i = Math.Min(numberOfFriendsLoggedIn,40); i >= 0; i--)
		{
			bool alreadyExists = false;
			for(int j = 0; j < friendsGrid.transform.childCount; j++)
			{
				GameObject child = friendsGrid.transform.GetChild(j).gameObject;
				sbPopupFriendDropButton data = child.GetComponent("sbPopupFriendDropButton") as sbPopupFriendDropButton;
				if(SingletonMonoBehaviour<sbFacebookManager>.Instance.visibleFriendListThatAreLoggedIn[i].id.CompareTo(data.getFacebookId()) == 0)
				{
					alreadyExists = true;
				}
			}
			if(!alreadyExists)
			{
				GameObject newFriendDropButton = NGUITools.AddChild(friendsGrid.gameObject, dropFriendButton);
				newFriendDropButton.GetComponent<sbPopupFriendDropButton>().Load(SingletonMonoBehaviour<sbFacebookManager>.Instance.visibleFriendListThatAreLoggedIn[i]);
			}
		}
		// Reposition lays out any children that were just added, and the list is centred both
		// before and after the layout.
		centerOnChild.Recenter();
		friendsGrid.Reposition();
		centerOnChild.Recenter();
	}

	private void OnInviteFriends()
	{	
		SingletonMonoBehaviour<sbFacebookManager>.Instance.OnSendInvites();
	}

	/// <summary>
	/// While the explanation is showing, closing returns to the list instead of closing the popup,
	/// and this popup becomes the main controller's selected object again.
	/// </summary>
	public override void OnClose()
	{
		if(_isInExplanationMode)
		{
			_isInExplanationMode = false;
			RefreshPopupMode();
			SingletonMonoBehaviour<sbMainController>.Instance.selectedObject = this.gameObject;
		}
		else
		{
			base.OnClose();
		}
	}
	
	/// <summary>
	/// The centred child is used without a null check. This assumes the action button is only
	/// pressed while a friend button is centred.
	/// </summary>
	private void OnSelectClicked()
	{
		GameObject centeredObj = centerOnChild.centeredObject;
		
		sbPopupFriendDropButton data = centeredObj.GetComponent("sbPopupFriendDropButton") as sbPopupFriendDropButton;

		if(data.isLocked())
		{
			data.OnClickFriend();

			// The lock state is checked again after OnClickFriend, because that call can change
			// it. The label then shows either the new cost with coins or the info text.
			if(data.isLocked())
			{
				sbTools.RemoveCoinsIcon(refreshButtonLabel);

				_selectButtonString = data.getRefreshCost();
				
				sbTools.AddCoinsIcon(refreshButtonLabel);
			}
			else
			{
				_selectButtonString = Localization.instance.Get("friends_info_button");
				sbTools.RemoveCoinsIcon(refreshButtonLabel);
			}
			
			refreshButtonLabel.text = _selectButtonString;
		}
		else
		{
			_isInExplanationMode = true;
			RefreshPopupMode();
		}
	}

	/// <summary>
	/// If the user is not old enough, the passed value is forced to false and both buttons are
	/// hidden. Otherwise exactly one of them shows: the invite button when the Facebook session is
	/// valid, and the login button when it is not.
	/// </summary>
	private void addFriendButtonState(bool value)
	{
		if(sbGameData.Instance.isUserOldEnough() == false)
		{
			value = false;
		}

		inviteMoreButton.gameObject.SetActive(value && FacebookCombo.isSessionValid());
		facebookButton.SetActive(value && !FacebookCombo.isSessionValid());
	}

	//Facebook Buttons Related
	public void RefreshLoadingCircle()
	{
		loadingCircle.SetActive(true);
		_isLoggingIn = true;
	}
	
	public void RemoveLoadingCircle()
	{
		loadingCircle.SetActive(false);
		_isLoggingIn = false;
	}
	
	public void RefreshFacebookLoginButtonWithSuccess()
	{
		loadingCircle.SetActive(false);
		_isLoggingIn = false;
		
		addFriendButtonState(true);
	}
	
	public void RefreshFacebookLoginButton(P31Error error)
	{
		loadingCircle.SetActive(false);
		_isLoggingIn = false;
		
		addFriendButtonState(true);
	}

	/// <summary>
	/// While a login is in progress, the loading circle turns a small share of a further -90° about
	/// z on every fixed step. Inside FixedUpdate, Time.deltaTime is the fixed timestep, so at 0.02
	/// s each step turns the circle about 2% of 90°, roughly 1.8°.
	/// </summary>
	private void FixedUpdate()
	{
		if(_isLoggingIn)
		{
			Quaternion finalValue = loadingCircle.transform.rotation;
			finalValue *= Quaternion.Euler(0f,0f,-90f);
			loadingCircle.transform.rotation = Quaternion.Slerp(loadingCircle.transform.rotation, finalValue, Time.deltaTime);
		}
	}
}
