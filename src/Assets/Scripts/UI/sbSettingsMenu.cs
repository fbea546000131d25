/*
 * Runs the settings screen: each handler toggles a stored setting or cycles the language, then
 * rewrites the matching label. The social login row is shown only when isUserOldEnough returns
 * true, checked at start and again after the age gate reports back. Its label follows the login
 * session, updated directly on logout and through sessionOpenedEvent after login.
 */
using UnityEngine;

public class sbSettingsMenu : MonoBehaviour {
	public UILabel soundValue, musicValue, languageValue, facebookValue;
	public GameObject facebookButtonAndValue;
	
	private int _languageId;
	
	void Start() {
		UpdateTexts();
		
		// hide facebook button
		facebookButtonAndValue.SetActive( sbGameData.Instance.isUserOldEnough() );
		
		// Look up the current language
		for( int i = 0; i < Localization.instance.languages.Length; i++ ) {
			// If no language name matches, _languageId keeps its default of 0, so with two or more
			// languages the first press of the language button moves to index 1.
			if( Localization.instance.currentLanguage == Localization.instance.languages[i].name ) {
				_languageId = i;
				break;
			}
		}
		
		// Set the selected object for native input
		SingletonMonoBehaviour<sbMainController>.Instance.selectedObject = gameObject;
	}
	
	void UpdateTexts() {
		soundValue.text = Localization.instance.Get(sbGameData.Instance.isSoundMuted ? "settings_off" : "settings_on");
		musicValue.text = Localization.instance.Get(sbGameData.Instance.isMusicMuted ? "settings_off" : "settings_on");
		languageValue.text = Localization.Localize( "menu_language" );
		UpdateLogoutState();
	}
	
	void OnEnable() {
			// Set up event for switching the facebook button after setting up player info
		FacebookManager.sessionOpenedEvent += UpdateLogoutState;
		// These subscriptions are paired with the removals in OnDisable so the events stop calling
		// the menu once it is disabled.
		SingletonMonoBehaviour<sbMainController>.Instance.onAgeGateCallBack += OnPlayerInfoCallBack;
	}
	
	void OnDisable() {
		FacebookManager.sessionOpenedEvent -= UpdateLogoutState;
		SingletonMonoBehaviour<sbMainController>.Instance.onAgeGateCallBack -= OnPlayerInfoCallBack;
	}
	
	void OnSound() {
		sbGameData.Instance.ToggleSoundMuting();
		soundValue.text = Localization.instance.Get(sbGameData.Instance.isSoundMuted ? "settings_off" : "settings_on");
		
		// The toggle runs first, so the click sound plays only when sound has just been turned on.
		if(!sbGameData.Instance.isSoundMuted)
			NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Adventure_Start"));
	}
	
	void OnMusic() {
		sbGameData.Instance.ToggleMusicMuting();
		musicValue.text = Localization.instance.Get(sbGameData.Instance.isMusicMuted ? "settings_off" : "settings_on");
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Positive_voice"));
	}
	
	void OnLanguage() {
		// Cycles through the languages and wraps: with three languages, index 2 goes to (2+1)%3 =
		// 0. The list needs at least one entry, since the modulo divides by its length.
		_languageId = (_languageId + 1) % Localization.instance.languages.Length;
		
		Localization.instance.currentLanguage = Localization.instance.languages[_languageId].name;
		sbGameData.Instance.language = Localization.instance.currentLanguage;
		UpdateTexts();
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Positive_voice"));
	}
	
	void OnLogout() {
		// On logout the label is updated here at once; on login it changes later through
		// sessionOpenedEvent, which OnEnable hooks to UpdateLogoutState.
		if( FacebookCombo.isSessionValid() ) {
			FacebookCombo.logout();
			
			// Clear all the user data from F*cebook
			SingletonMonoBehaviour<sbFacebookManager>.Instance.ClearAllFriendData();
			
			// Update logout state
			UpdateLogoutState();
			
		} else {
			//enable show facebook friends
			sbGameData.Instance.UpdateShowFacebookFriendsValue( true );
			
			// Login to F*cebook
			FacebookCombo.login();
		}
		
		// Play click sound
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Positive_voice"));
	}
	
	private void OnPlayerInfo() {
		SingletonMonoBehaviour<sbMainController>.Instance.PromptAgeGate();
	}
	
	private void OnPlayerInfoCallBack() {
		facebookButtonAndValue.SetActive( sbGameData.Instance.isUserOldEnough() );
	}
	
		/// <summary> Sets the F*cebook state text for the logout button </summary>
		void UpdateLogoutState() {
			facebookValue.text = Localization.instance.Get( FacebookCombo.isSessionValid() ? "settings_logged_in" : "settings_logged_out" );
		}
	
	void OnClose() {
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Negative_voice"));

		SingletonMonoBehaviour<sbMainController>.Instance.LoadMenu("MenuCN",false);
	}
	
	void OnBackPressed() {
		OnClose();
	}
}
