/*
 * Switches one button between a sign-in picture and a game-controller picture, and its click
 * between opening achievements and starting game-service sign-in. Signed-in or under-age users get
 * the controller and achievements. A sign-in started by a click shows a success or failure alert
 * when the service reports back. The listener is removed while the alert is open and re-added by
 * the alert's close callback.
 */
using UnityEngine;

public class sbGooglePlusLoginButton : MonoBehaviour
{

	public GameObject googleButton;
	/// <summary>
	/// Set only by a click, so alerts appear only for sign-ins the user started.
	/// </summary>
	private bool _isButtonClicked;
	public Texture gplusButtonTexture,gplusGameControllerTexture;
	public GameObject controllerShadow;

	public void RefreshButtonVisual()
	{
		if(PlayGameServices.isSignedIn() || sbGameData.Instance.isUserOldEnough() == false)
		{
			googleButton.GetComponent<UITexture>().mainTexture = gplusGameControllerTexture;
			controllerShadow.SetActive(true);
		}
		else
		{
			googleButton.GetComponent<UITexture>().mainTexture = gplusButtonTexture;
			controllerShadow.SetActive(false);
		}
	}

	public void OnGoogleLoginClicked()
	{
		if(PlayGameServices.isSignedIn() || sbGameData.Instance.isUserOldEnough() == false)
		{
			GameServiceManager.ShowAchievements();
			NGUITools.PlaySound( sbSoundManager.Instance.GetAudioClip("Select_Positive_voice"));
		}
		else
		{
			_isButtonClicked = true;
			if(Application.internetReachability != NetworkReachability.NotReachable)
			{
				// The last argument is true here, since reaching this branch needs
				// isUserOldEnough() to return true.
				GameServiceManager.Init(false,true,false,Application.platform == RuntimePlatform.IPhonePlayer || sbGameData.Instance.isUserOldEnough());
				NGUITools.PlaySound( sbSoundManager.Instance.GetAudioClip("Select_Positive_voice"));
			}
			else
			{
				ShowGooglePlusSignInError();
				NGUITools.PlaySound( sbSoundManager.Instance.GetAudioClip("Select_Negative_voice"));
			}
		}
	}

	public void OnGameServiceAvailable(bool isAvailable)
	{
		if(!isAvailable)
		{
			ShowGooglePlusSignInError();
		}
		else
		{
			ShowGooglePlusSignInSuccess();
		}

		// Redraws for either outcome, since sign-in state decides the picture.
		RefreshButtonVisual();
	}

	void OnEnable()
	{
		GameServiceManager.gameServiceAvailableEvent += OnGameServiceAvailable;
		RefreshButtonVisual();
	}
	
	void OnDisable()
	{
		GameServiceManager.gameServiceAvailableEvent -= OnGameServiceAvailable;
	}

	void OnApplicationPause( bool pauseStatus )
	{
		// Redraws on both pause and resume.
		RefreshButtonVisual();
	}

	private void ShowGooglePlusSignInError()
	{
		if(_isButtonClicked)
		{
			NativeBridge.ShowAlert(Localization.instance.Get("login_failed_title"),Localization.instance.Get("google_plus_connection_failed"),Localization.instance.Get("menu_ok"),string.Empty,string.Empty,this.name,"OnCloseCallback",true,0,0);
			GameServiceManager.gameServiceAvailableEvent -= OnGameServiceAvailable;
		}

		// Cleared on every result, so later events show no alert.
		_isButtonClicked = false;
	}

	private void ShowGooglePlusSignInSuccess()
	{
		if(_isButtonClicked)
		{
			NativeBridge.ShowAlert(Localization.instance.Get("login_success_title"),Localization.instance.Get("google_plus_connection_success"),Localization.instance.Get("menu_ok"),string.Empty,string.Empty,this.name,"OnCloseCallback",true,0,0);
			GameServiceManager.gameServiceAvailableEvent -= OnGameServiceAvailable;
		}

		_isButtonClicked = false;
	}

	public void OnCloseCallback()
	{
		// Called by name from the alerts above, restoring the listener removed while they were
		// open.
		GameServiceManager.gameServiceAvailableEvent += OnGameServiceAvailable;
	}
}
