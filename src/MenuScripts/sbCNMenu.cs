using UnityEngine;

public class sbCNMenu : SingletonMonoBehaviour<sbCNMenu> 
{
	public UILabel copyright;
	public GameObject achievementsButton;
	public UI2DSprite achievementIcon;
	public Sprite achievementGooglePlaySprite;

	// Use this for initialization
	void Start () 
	{
		// The width is in UI units of a UI 1024 tall. On a 16:9 screen, 1024 * 16/9 - 30 ≈ 1790.
		copyright.width = (int)(1024f * Screen.width / Screen.height - 30f);
		if(!(PlayGameServices.isSignedIn() && sbGameData.Instance.isUserOldEnough()))
		{
			achievementsButton.SetActive(false);
		}
		else
		{
			achievementsButton.SetActive(true);
			// The achievements icon is switched to the sprite assigned for the play games service
			// only when the button is shown.
			achievementIcon.sprite2D = achievementGooglePlaySprite;
		}
		SingletonMonoBehaviour<sbMainController>.Instance.selectedObject = gameObject;
	}
	
	void OnClose()
	{
		SingletonMonoBehaviour<sbMainController>.Instance.LoadMenu("MenuMain");
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Negative_voice"));
	}
	
	/// <summary>
	/// Back behaves like close, returning to the main menu.
	/// </summary>
	void OnBackPressed()
	{
		OnClose();
	}
	
	void OnInstructions()
	{
	}
	
	void OnSettings()
	{
		SingletonMonoBehaviour<sbMainController>.Instance.LoadMenu("MenuSettings");
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Positive_voice"));
	}
	
	void OnAchievements()
	{
		GameServiceManager.ShowAchievements();
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Positive_voice"));
	}

	void OnRateGame()
	{
		Application.OpenURL("market://details?id=YOUR_APP_PACKAGE_ID");
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Positive_voice"));
	}

	void OnMoreGames()
	{
		// Requests the content placement named game_moregames from the content manager.
		PlayHavenManager.Instance.ContentRequest("game_moregames", true);
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Positive_voice"));
	}

	void OnPrivacyPolicy()
	{
		Application.OpenURL("http://www.publisher.example/legal/privacy/mobile.html");
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Positive_voice"));
	}
	
	void OnTermsOfUse()
	{
		Application.OpenURL("http://www.publisher.example/legal/termsofuse.html");
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Positive_voice"));
	}
	
	void OnCredits()
	{
		SingletonMonoBehaviour<sbMainController>.Instance.LoadMenu("MenuCredits");
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Positive_voice"));
	}
}
