/*
 * Shows the player's Facebook login state and profile picture. Users old enough get the picture
 * fetch; younger users see none of the widgets. The picture comes from the device cache when it is
 * saved, otherwise from an async fetch that completionTexture caches. An unknown user id triggers
 * a graph request instead. Login start, success and failure events, hooked in OnEnable, toggle a
 * spinner that FixedUpdate rotates while _isLoggingIn is set.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class sbFacebookLoginButton : MonoBehaviour 
{
	public GameObject loadingCircle;
	public GameObject facebookButton; 
	public GameObject supportStructure;
	public GameObject backgroundStructure;
	public UITexture userProfilePic;
	public List<Sprite> fbButtonStates;

	private bool _isLoggingIn;

	void Start()
	{
		// Registers this button with the manager so the manager can call back into it.
		sbFacebookManager.Instance.FacebookLoginButton = this;

		if(sbGameData.Instance.isUserOldEnough())
		{
			GetUsersFacebookProfilePic();
		}
		else
		{
			facebookButton.SetActive(false);
			supportStructure.SetActive(false);
			backgroundStructure.SetActive(false);
			loadingCircle.SetActive(false);
			userProfilePic.gameObject.SetActive(false);
		}
	}

	public void GetUsersFacebookProfilePic()
	{
		if(FacebookCombo.isSessionValid())
		{
			// CompareTo returning non-zero means the stored id is not empty.
			if(sbGameData.Instance.userFacebookId.CompareTo(string.Empty) != 0)
			{
				if(sbFacebookManager.Instance.doesFriendHaveSavedImage(sbGameData.Instance.userFacebookId) == false)
				{
					Facebook.instance.fetchProfileImageForUserId(sbGameData.Instance.userFacebookId, completionTexture);

					RefreshLoadingCircle();
				}
				else
				{
					userProfilePic.mainTexture = sbFacebookManager.Instance.GetSavedFacebookImageFromDevice(sbGameData.Instance.userFacebookId);
					RemoveLoadingCircle();
					RefreshButtonVisual(true);
				}
			}
			else
			{
				// With no id yet, the manager's handler receives the answer.
				Facebook.instance.graphRequest("me?fields=id", HTTPVerb.GET, sbFacebookManager.Instance.CompletionHandlerForUserId);
			}
		}
		else
		{
			RefreshButtonVisual(false);
		}
	}

	/// <summary>
	/// true selects sprite 1 and false selects sprite 0, so fbButtonStates needs at least two
	/// entries.
	/// </summary>
	public void RefreshButtonVisual(bool value)
	{
		UI2DSprite spriteValue = facebookButton.gameObject.GetComponent<UI2DSprite>();
		
		if(value)
		{
			spriteValue.sprite2D = fbButtonStates[1];
		}
		else
		{
			spriteValue.sprite2D = fbButtonStates[0];
		}
	}

	public void completionTexture(Texture2D tex)
	{
		userProfilePic.mainTexture = tex;
		// Cached under the user id so the next call reads it from the device instead.
		sbFacebookManager.Instance.SaveFacebookImageToDevice(tex,sbGameData.Instance.userFacebookId);
		RefreshButtonVisual(true);
		RemoveLoadingCircle();
	}


	void OnEnable()
	{
		// These are static events, so the matching removals in OnDisable stop them from calling a
		// disabled button.
		sbFacebookManager.preLoginRequest += RefreshLoadingCircle;
		FacebookManager.sessionOpenedEvent += RefreshFacebookLoginButtonWithSuccess;
		FacebookManager.loginFailedEvent += RefreshFacebookLoginButton;
	}
	
	void OnDisable()
	{
		sbFacebookManager.preLoginRequest -= RefreshLoadingCircle;
		FacebookManager.sessionOpenedEvent -= RefreshFacebookLoginButtonWithSuccess;
		FacebookManager.loginFailedEvent -= RefreshFacebookLoginButton;
	}
	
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
		GetUsersFacebookProfilePic();
	}
	
	/// <summary>
	/// Failure also re-runs the picture check, which shows sprite 0 when there is no valid session.
	/// </summary>
	public void RefreshFacebookLoginButton(P31Error error)
	{
		loadingCircle.SetActive(false);
		_isLoggingIn = false;
		GetUsersFacebookProfilePic();
	}

	void FixedUpdate()
	{
		if(_isLoggingIn)
		{
			Quaternion newRotation = loadingCircle.transform.rotation;
			// Slerps toward a 90° turn by a fraction equal to the fixed step: at 0.02 s, each call
			// turns 1.8°, or about 90° per second.
			newRotation *= Quaternion.Euler(0,0,-90);
			loadingCircle.transform.rotation = Quaternion.Slerp(loadingCircle.transform.rotation,newRotation,Time.deltaTime);
		}
	}
}
