/*
 * Builds the title menu: on start it adds the two social buttons, plays the menu music, fits the
 * vignette to the screen width, preloads the more-games content and takes native input focus. Each
 * On handler then plays a sound and moves to another menu or mode, and the back key asks before
 * quitting.
 */
using UnityEngine;

public class sbMainMenu : MonoBehaviour {
void Start() {
		// Add the Facebook button 
		NGUITools.AddChild(gameObject, Resources.Load("Prefabs/FacebookButton") as GameObject);
		
			// Add the Google plus button
		NGUITools.AddChild(gameObject, Resources.Load("Prefabs/GooglePlusButton") as GameObject);
		
		SingletonMonoBehaviour<sbSoundManager>.Instance.PlayMusic("menu", true);

		//resize the vignette to be sure it match the screen
		transform.FindChild("Background").gameObject.transform.FindChild("Vignette").localScale = new Vector3( 
			(Screen.width * 1050f / 256f) / Screen.height,
			4.1015625f
			);

		// The same placement name is requested again in OnMoreCN.
		PlayHavenManager.Instance.ContentPreloadRequest("game_moregames");
		
		// Set the selected object for native input
		SingletonMonoBehaviour<sbMainController>.Instance.selectedObject = gameObject;
	}
	
	void OnBackPressed() {
		// The native dialog replies by sending OnCloseCallback to the object with this object's
		// name, so renaming either the object or the method stops the reply from arriving.
		NativeBridge.ShowAlert(string.Empty,Localization.instance.Get("menu_exit_body"),Localization.instance.Get("menu_yes"),Localization.instance.Get("menu_no"),string.Empty,gameObject.name,"OnCloseCallback",true,0,0);
	}
	
	void OnCloseCallback(string button) {
		// Only the reply "0" quits; any other button value leaves the menu as it is.
		if(button == "0") {
			// Quit application
			Application.Quit();
		}
	}
	
	void OnWorldMenu() {

			PlayHavenManager.Instance.ContentRequest("game_play");
			
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Adventure_Start"));

		SingletonMonoBehaviour<sbMainController>.Instance.LoadMenu("MenuWorldSelection",true);
	}
	
	void OnBlitz() {
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Positive_voice"));
		
		SingletonMonoBehaviour<sbMainController>.Instance.LoadBlitz();
	}
	
	void OnProfile() {
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Positive_voice"));
		
		SingletonMonoBehaviour<sbMainController>.Instance.LoadMenu("MenuProfile",true);
	}
	
	void OnMenuCN() {
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Positive_voice"));
		
		SingletonMonoBehaviour<sbMainController>.Instance.LoadMenu("MenuCN",false);
	}
	
		// Open more games
		void OnMoreCN() {
				PlayHavenManager.Instance.ContentRequest("game_moregames", true);
			
			NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Positive_voice"));
		}
		
		void OnPrivacyPolicy() {
				// Open the browser to see the Privacy Policy
			Application.OpenURL( "http://www.publisher-site.example/legal/privacy/mobile.html" );
		}
}
