/*
 * Keeps a persistent list of Facebook friends who can act as helpers, and handles login prompts,
 * invites and stories through the Prime31 Facebook plugin. Start loads the saved helpers, adds two
 * fixed helper entries and builds the visible list, then asks the Graph API for the friend list
 * and user id. Graph replies sort friends into a buffer of helpers and a list of invite
 * candidates. That buffer is saved as a JSON string through sbGameData after each change. A helper
 * becomes available again a set number of hours after it was last used. Launch URLs are scanned
 * for request ids and puzzle ids, and a counter tracks when every request they start has been
 * reported back.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Prime31;
using AssemblyCSharp;

/// <summary>
/// Singleton component; state lives in instance fields, while the folder path, user id and events
/// are static and shared.
/// </summary>
public class sbFacebookManager : SingletonMonoBehaviour<sbFacebookManager>
{

	/// <summary>
	/// Friends from the Graph reply that lack an "installed" key; cleared and rebuilt on every
	/// successful friend reply.
	/// </summary>
	public List<sbFacebookFriend> clientFriendList = new List<sbFacebookFriend>();
	/// <summary>
	/// Master helper list that is saved and reloaded; every timing change and save goes through
	/// this list, never through the visible one.
	/// </summary>
	private List<sbFacebookFriend> bufferClientFriendListThatAreLoggedIn = new List<sbFacebookFriend>();
	/// <summary>
	/// Filtered copy of the buffer, rebuilt by UpdateVisibleFriendsList; all the availability
	/// checks and random picks read this list.
	/// </summary>
	public List<sbFacebookFriend> visibleFriendListThatAreLoggedIn = new List<sbFacebookFriend>();

	/// <summary>
	/// Ids from this list are joined into the "to" option of the app request dialog.
	/// </summary>
	public List<sbFacebookFriend> inviteList = new List<sbFacebookFriend>();

	/// <summary>
	/// Its id is set to "???" while a new pick runs, and keeps that value if no pick succeeds.
	/// </summary>
	public sbFacebookFriend currentlySelectedHelper;

	public sbFacebookLoginButton FacebookLoginButton;

	/// <summary>
	/// These two ids are always kept in the buffer and stay visible even when real friends are
	/// hidden.
	/// </summary>
	public static string FAKE_ZEE_ID = "fakeZeeID";
	public static string FAKE_SONIA_ID = "fakeSoniaID";

	/// <summary>
	/// Set by InitializeLocalFriendImagesSetup, which must run before any image path is built.
	/// </summary>
	public static string FRIEND_IMAGES_FOLDER_PATH;

	public static string USER_ID;

	/// <summary>
	/// Raised after a friend list reply is processed, but not when the reply carries an error.
	/// </summary>
	public static event Action graphRequestCompletedEvent;
	public static event Action appRequestDialogueCompletedEvent;
	public static event Action preLoginRequest;

	public List<sbFacebookFriend> GetClientFriendList ()
	{
		return clientFriendList;
	}

	/// <summary>
	/// Set when a login is started through SendPreLoginRequestDelegate, so WelcomeMessage shows its
	/// popup only for that login and then clears the flag.
	/// </summary>
	bool _forceLogin = false;

	public void SendPreLoginRequestDelegate ()
	{
		_forceLogin = true;

		if (preLoginRequest != null)
			preLoginRequest ();
	}

	/// <summary>
	/// False while launch URL requests are still pending; set true once there is nothing to parse
	/// or every counted request has been reported.
	/// </summary>
	public bool launchUrlParsed;

	/// <summary>
	/// _requestsCount counts the requests started from the launch URL and _requestsParsed counts
	/// the reports received through OnRequestParsed.
	/// </summary>
	int _requestsCount;
	int _requestsParsed;

	#region MONOBEHAVIOUR METHODS

	/// <summary>
	/// Order matters: the image folder path must exist before images are used, saved helpers must
	/// load before the fixed entries are checked for duplicates, and the visible list is built
	/// last.
	/// </summary>
	void Start ()
	{
		// Makes the plugin's JSON handling use its simple parser; this is set before any Graph
		// request below is made.
		Json.useSimpleJson = true;

		FacebookCombo.init ();

		InitializeLocalFriendImagesSetup ();
		ExtractDropFriendData ();
		AddFakeFriends ();
		UpdateVisibleFriendsList ();

		// Graph requests are made only when sbGameData reports the user old enough; the local
		// helper list is built either way.
		if (sbGameData.Instance.isUserOldEnough ()) {
			updateFriendList ();
			if (FacebookCombo.isSessionValid ()) {
				Facebook.instance.graphRequest ("me?fields=id", HTTPVerb.GET, CompletionHandlerForUserId);
			}
		}

	}

	/// <summary>
	/// Same id request as in Start, for callers that need it again after login.
	/// </summary>
	public void GetUserId()
	{
		if (sbGameData.Instance.isUserOldEnough () && FacebookCombo.isSessionValid ()) {
			Facebook.instance.graphRequest ("me?fields=id", HTTPVerb.GET, CompletionHandlerForUserId);
		}
	}

	/// <summary>
	/// On success, stores the returned "id" as the saved Facebook id and asks the login button to
	/// load the profile picture.
	/// </summary>
	public void CompletionHandlerForUserId(string error, object result)
	{
		// On an error the button is still refreshed and its loading circle removed, but only while
		// the session is valid.
		if (error != null) {
			if(FacebookLoginButton != null && FacebookCombo.isSessionValid())
			{
				FacebookLoginButton.RefreshButtonVisual (FacebookCombo.isSessionValid ());
				FacebookLoginButton.RemoveLoadingCircle ();
			}
			return;
		}

		Utils.logObject( result );

		// Assumes the reply is a dictionary; if "id" is absent nothing is stored.
		var dict = result as Dictionary<string,object>;
		object outUserId;
		if( dict.TryGetValue( "id", out outUserId ) ) {
			sbGameData.Instance.UpdateSavedUsersFacebookId ((string)outUserId);

			if(FacebookLoginButton != null && FacebookCombo.isSessionValid())
			{
				FacebookLoginButton.GetUsersFacebookProfilePic ();
			}
		}
	}

	/// <summary>
	/// Resets the flag and both counters before scanning, so each call starts a fresh count.
	/// </summary>
	public void ParseLaunchUrl(){

		launchUrlParsed = false;

		_requestsCount = 0;
		_requestsParsed = 0;

		bool requestFound = false;
		String launchUrl = string.Empty;

		// Only a valid session and a URL containing "facebook.com" lead to parsing; every other
		// case marks parsing done at once.
		if (FacebookCombo.isSessionValid ()) {

			launchUrl = FacebookCombo.getAppLaunchUrl();

			if (launchUrl.Contains("facebook.com")){	
				requestFound = true;
				ParseFacebookUrl(launchUrl);
			}
		}

		if(!requestFound){		
			launchUrlParsed = true;
		}
	}

	/// <summary>
	/// Scans the query string for request ids and puzzle ids, counting each request it starts so
	/// OnRequestParsed can tell when all are done.
	/// </summary>
	void ParseFacebookUrl(string targetUrl){

		if (targetUrl.Contains("?")) {

			// Takes the text between the first "?" and the next "?" (or the end) as the query.
			string fullQuery = targetUrl.Split ('?') [1];

			string[] queries = fullQuery.Split('&');

			foreach (string query in queries) {

				if (query.Contains ("=")) {

					// The key test uses the raw text, but the value is unescaped first; for
					// "request_ids=11%2C22" the unescaped value "11,22" gives two ids and a count
					// of 2.
					if (query.Split ('=') [0] == "request_ids") {

						// Each id is fetched and then deleted through sbFBServerManager, and
						// counts as one request.
						string[] requests = WWW.UnEscapeURL(query).Split('=')[1].Split(',');
						
						foreach (string requestId in requests) {
							_requestsCount++;

							sbFBServerManager.Instance.GetRequest (requestId);
							sbFBServerManager.Instance.DeleteRequest (requestId);
						}
					}else if(query.Split ('=') [0] == "puzzleId" || query.Split ('=') [0] == "fb_object_id"){
						_requestsCount++;
						string puzzleId = query.Split ('=')[1];
						sbFBServerManager.Instance.ReceivePuzzleData(puzzleId);
					}
				}
			}
		}

		// With no recognised keys nothing will call back, so parsing is marked done here.
		if(_requestsCount <= 0){		
			launchUrlParsed = true;
		}
	}

	/// <summary>
	/// Each report adds one; with a count of 2, the second call sets launchUrlParsed. Extra calls
	/// keep it true because the test is "greater or equal".
	/// </summary>
	public void OnRequestParsed(){
		_requestsParsed ++;

		if(_requestsParsed >= _requestsCount){		
			launchUrlParsed = true;
		}
	}

	/// <summary>
	/// Creates the FriendImages folder under the persistent data path if needed and records its
	/// path for the image helpers.
	/// </summary>
	public void InitializeLocalFriendImagesSetup ()
	{
		string dirPath = Application.persistentDataPath + @"/FriendImages";

		if (!Directory.Exists (dirPath)) {
			Directory.CreateDirectory (dirPath);
		}

		FRIEND_IMAGES_FOLDER_PATH = dirPath;
	}
	
	/// <summary>
	/// Gives one PNG path per friend id, for example FRIEND_IMAGES_FOLDER_PATH + "/42.png".
	/// </summary>
	string GenerateFriendImagePath (string friendId)
	{		
		return FRIEND_IMAGES_FOLDER_PATH + @"/" + friendId + ".png";
	}
	
	/// <summary>
	/// Writes only when no image is stored for this id, so an existing image is never replaced; a
	/// null texture writes nothing.
	/// </summary>
	public void SaveFacebookImageToDevice (Texture2D tex, string friendId)
	{
		
		if (!doesFriendHaveSavedImage (friendId)) {
			
			string newFilePath = GenerateFriendImagePath (friendId);
			
			if (File.Exists (newFilePath)) {
				// Delete file if it already exists
				File.Delete (newFilePath);
			}
			
			if (tex != null) {
				byte[] bytes = tex.EncodeToPNG ();
				
				using (FileStream file = File.Create(newFilePath)) {
					file.Write (bytes, 0, bytes.Length);
				}
			}

		}
	}
	
	/// <summary>
	/// Returns a new 128x128 texture; when a saved file exists its PNG bytes are loaded into it,
	/// which can change its size, otherwise the blank texture is returned.
	/// </summary>
	public Texture2D GetSavedFacebookImageFromDevice (string friendId)
	{
		Texture2D friendTex = new Texture2D (128, 128);
		
		if (doesFriendHaveSavedImage (friendId)) {
			string filePath = GenerateFriendImagePath (friendId);
			byte[] bytes;
			
			// The buffer is sized to the whole file length before reading.
			using (FileStream file = File.OpenRead(filePath)) {
				bytes = new byte[file.Length];
				
				while (file.Read (bytes, 0, bytes.Length) > 0) {
				}
			}
			
			friendTex.LoadImage (bytes);
			
		}
		
		return friendTex;
	}

	/// <summary>
	/// A friend counts as having an image purely by the file existing at the generated path.
	/// </summary>
	public bool doesFriendHaveSavedImage (string friendID)
	{
		string friendFilePath = GenerateFriendImagePath (friendID);
		if (File.Exists (friendFilePath)) {
			return true;
		} else {
			return false;
		}
	}

	#endregion

	#region GENERIC FUNCTIONS

	/// <summary>
	/// Friend refresh gated on a valid session; used on start, on session open and when the app
	/// resumes.
	/// </summary>
	void updateFriendList ()
	{
		if (FacebookCombo.isSessionValid ()) {			
			RefreshFriendList ();
		}
	}
	
	/// <summary>
	/// Asks for friends with name, id and installed fields; the reply goes to
	/// GraphRequestCompletion.
	/// </summary>
	public void RefreshFriendList ()
	{
		var graphPath = "me?fields=friends.name,friends.id,friends.installed";
		Facebook.instance.graphRequest( graphPath, HTTPVerb.GET, GraphRequestCompletion );
	}	
	
	/// <summary>
	/// Does nothing when a session is already valid.
	/// </summary>
	public void LoginUser (bool withPreloginDelegate = true)
	{
		if (!FacebookCombo.isSessionValid ()) {

			// Friends are set to be shown before login starts; LoginFailedPrompt sets this back to
			// false.
			sbGameData.Instance.UpdateShowFacebookFriendsValue(true);

			FacebookCombo.loginWithReadPermissions (new string[]{ "basic_info" });

			if (withPreloginDelegate) {
				SendPreLoginRequestDelegate ();
			}
		}
	}
	#endregion
	
	#region ASYNC RESPONSE FUNCTIONS
	
	/// <summary>
	/// Every handler added here is removed in OnDisable, so the two lists must change together or
	/// handlers stay attached after disable.
	/// </summary>
	void OnEnable ()
	{
		// Listen to all impoprtant events
		FacebookManager.sessionOpenedEvent += updateFriendList;  
		FacebookManager.sessionOpenedEvent += WelcomeMessage;
		FacebookManager.loginFailedEvent += LoginFailedPrompt;
		FacebookManager.dialogFailedEvent += DialogFailedPrompt;
		FacebookManager.graphRequestFailedEvent += GraphRequestFailedPrompt;
		FacebookManager.reauthorizationFailedEvent += ReauthFailedPrompt;
		FacebookManager.shareDialogFailedEvent += ShareDialogueFailedPrompt;
		FacebookManager.dialogCompletedWithUrlEvent += OnDialogSuccessForRequests;

		// The visible list is rebuilt when the age gate reports back, because age decides whether
		// real friends are shown.
		SingletonMonoBehaviour<sbMainController>.Instance.onAgeGateCallBack += UpdateVisibleFriendsList;

	}	
	
	void OnDisable ()
	{
		// Remove all event handlers
		FacebookManager.sessionOpenedEvent -= updateFriendList;  
		FacebookManager.sessionOpenedEvent -= WelcomeMessage;
		FacebookManager.loginFailedEvent -= LoginFailedPrompt;
		FacebookManager.dialogFailedEvent -= DialogFailedPrompt;
		FacebookManager.graphRequestFailedEvent -= GraphRequestFailedPrompt;
		FacebookManager.reauthorizationFailedEvent -= ReauthFailedPrompt;
		FacebookManager.shareDialogFailedEvent -= ShareDialogueFailedPrompt;
		FacebookManager.dialogCompletedWithUrlEvent -= OnDialogSuccessForRequests;
		
		// Unsubscribing from sbMainController is skipped when its instance test fails.
		if (SingletonMonoBehaviour<sbMainController>.Instance) {
			SingletonMonoBehaviour<sbMainController>.Instance.onAgeGateCallBack -= UpdateVisibleFriendsList;
		}
	}
	
	/// <summary>
	/// A URL containing "error_message" raises the completion event at once; otherwise an alert is
	/// shown and the event is raised only from its callback.
	/// </summary>
	public void OnDialogSuccessForRequests(string url)
	{
		Debug.Log ("OnDialogSuccessForRequests A");
		// A URL with "request" in it counts as sent; any other URL without an error gets the "no
		// friends selected" message.
		if(!url.Contains("error_message")){
			Debug.Log ("OnDialogSuccessForRequests B");
			if(url.Contains("request")){
				Debug.Log ("OnDialogSuccessForRequests C");
				//success
				NativeBridge.ShowAlert( Localization.instance.Get( "share_puzzle_success_title" ), Localization.instance.Get("editor_share_success"), Localization.instance.Get( "menu_ok" ), string.Empty, string.Empty, this.name, "OnDiologueSuccessForRequestCallBack", true, 0, 0);
			}else{
				Debug.Log ("OnDialogSuccessForRequests D");
				NativeBridge.ShowAlert( Localization.instance.Get( "dialog_failed_title" ), Localization.instance.Get("share_no_friends_selected_message"), Localization.instance.Get( "menu_ok" ), string.Empty, string.Empty, this.name, "OnDiologueSuccessForRequestCallBack", true, 0, 0);
			}
		}else{
			Debug.Log ("OnDialogSuccessForRequests E");
			if(appRequestDialogueCompletedEvent != null)
				appRequestDialogueCompletedEvent();
		}
	}

	/// <summary>
	/// Reached by name from the alert above, so renaming it would break that callback.
	/// </summary>
	public void OnDiologueSuccessForRequestCallBack(){
		Debug.Log ("OnDiologueSuccessForRequestCallBack");
		if(appRequestDialogueCompletedEvent != null)
			appRequestDialogueCompletedEvent();
	}
	/// <summary>
	/// Runs on every session open, but shows its popup only when _forceLogin was set.
	/// </summary>
	void WelcomeMessage ()
	{
		if (_forceLogin) {
			// show popup
			
			NativeBridge.ShowAlert (
				Localization.instance.Get( "login_success_title" ),
				Localization.instance.Get( "login_success_message" ),
				Localization.instance.Get( "menu_ok" ), 
				string.Empty, string.Empty, "Camera", "PopupCallback", true, 0,0);

			_forceLogin = false;
		}
	}
	
	/// <summary>
	/// Clears the show-friends flag and logs out before showing the alert, so a failed login leaves
	/// no session.
	/// </summary>
	void LoginFailedPrompt (P31Error error)
	{
		sbGameData.Instance.UpdateShowFacebookFriendsValue (false);
		FacebookCombo.logout ();

		// Error code -1009 selects the "facebook_no_connection" text; every other code gets the
		// general failure text.
		if(error.code == -1009){
			NativeBridge.ShowAlert( Localization.instance.Get( "login_failed_title" ), Localization.instance.Get("facebook_no_connection"), Localization.instance.Get( "menu_ok" ), string.Empty, string.Empty, "Camera", "PopupCallback", true, 0,0);
		}else{		
			NativeBridge.ShowAlert( Localization.instance.Get( "login_failed_title" ), Localization.instance.Get("login_failed_message"), Localization.instance.Get( "menu_ok" ), string.Empty, string.Empty, "Camera", "PopupCallback", true, 0,0);
		}

	}
	
	/// <summary>
	/// Only code -1009 shows an alert; other dialog failures show nothing.
	/// </summary>
	void DialogFailedPrompt (P31Error error)
	{
		if(error.code == -1009){
			NativeBridge.ShowAlert( Localization.instance.Get( "dialog_failed_title" ), Localization.instance.Get("facebook_no_connection"), Localization.instance.Get( "menu_ok" ), string.Empty, string.Empty, "Camera", "PopupCallback", true, 0,0);
		}
	}

	/// <summary>
	/// Alert with the "settings_logged_out" title and "editor_file_corrupted" text.
	/// </summary>
	void DialogPuzzleNotConnected ()
	{
		NativeBridge.ShowAlert( Localization.instance.Get( "settings_logged_out" ), Localization.instance.Get("editor_file_corrupted"), Localization.instance.Get( "menu_ok" ), string.Empty, string.Empty, "Camera", "PopupCallback", true, 0,0);
	}
	
	/// <summary>
	/// Same split as LoginFailedPrompt: -1009 picks the connection text, all other codes the graph
	/// failure text.
	/// </summary>
	void GraphRequestFailedPrompt (P31Error error)
	{

		if(error.code == -1009){
			NativeBridge.ShowAlert( Localization.instance.Get( "graphRequest_failed_title" ), Localization.instance.Get("facebook_no_connection"), Localization.instance.Get( "menu_ok" ), string.Empty, string.Empty, "Camera", "PopupCallback", true, 0,0);
		}else{	
			NativeBridge.ShowAlert( Localization.instance.Get( "graphRequest_failed_title" ), Localization.instance.Get("graphRequest_failed_message"), Localization.instance.Get( "menu_ok" ), string.Empty, string.Empty, "Camera", "PopupCallback", true, 0,0);
		}
	}
	
	/// <summary>
	/// Same split on -1009, with reauthorization texts.
	/// </summary>
	void ReauthFailedPrompt (P31Error error)
	{

		if(error.code == -1009){
			NativeBridge.ShowAlert( Localization.instance.Get( "reauthorization_failed_title" ), Localization.instance.Get("facebook_no_connection"), Localization.instance.Get( "menu_ok" ), string.Empty, string.Empty, "Camera", "PopupCallback", true, 0,0);
		}else{	
			NativeBridge.ShowAlert( Localization.instance.Get( "reauthorization_failed_title" ), Localization.instance.Get("reauthorization_failed_message"), Localization.instance.Get( "menu_ok" ), string.Empty, string.Empty, "Camera", "PopupCallback", true, 0,0);
		}
	}
	
	/// <summary>
	/// Same split on -1009, with share dialog texts.
	/// </summary>
	void ShareDialogueFailedPrompt (P31Error error)
	{
		if(error.code == -1009){
			NativeBridge.ShowAlert( Localization.instance.Get( "shareDialog_failed_title" ), Localization.instance.Get("facebook_no_connection"), Localization.instance.Get( "menu_ok" ), string.Empty, string.Empty, "Camera", "PopupCallback", true, 0,0);
		}else{			
			NativeBridge.ShowAlert( Localization.instance.Get( "shareDialog_failed_title" ), Localization.instance.Get("shareDialog_failed_message"), Localization.instance.Get( "menu_ok" ), string.Empty, string.Empty, "Camera", "PopupCallback", true, 0,0);
		}
	}

	/// <summary>
	/// pauseStatus false means the app is resuming, which triggers a friend refresh.
	/// </summary>
	void OnApplicationPause (bool pauseStatus)
	{
		if (!pauseStatus) {
			updateFriendList ();
		}
	}
	
	#endregion
	
	#region CLIENT SIDE HELPER SELECTION FUNCTIONS
	
	/// <summary>
	/// Makes a helper available again right away and saves the change.
	/// </summary>
	public void RefreshFriend (string friendID)
	{
		for(int i = 0; i < bufferClientFriendListThatAreLoggedIn.Count; i++)
		{

			if(bufferClientFriendListThatAreLoggedIn[i].id.CompareTo(friendID) == 0){
				sbFacebookFriend tempFF = bufferClientFriendListThatAreLoggedIn[i];
				// new DateTime() is the minimum date, so minimum + hoursToRefillFriend is long
				// past and the friend passes every availability check.
				tempFF.timeOfHelp = new DateTime();
				bufferClientFriendListThatAreLoggedIn[i] = tempFF;
			}	
		}

		UpdateVisibleFriendsList();
		ConvertLisToStringAndSaveData();
	}

	/// <summary>
	/// Stamps the selected helper with the current time and one more use; a matching id is updated
	/// in the buffer, which is then saved and copied to the visible list.
	/// </summary>
	public void CurrentlySelectedHelperIsUsed(){

		for(int i = 0; i < bufferClientFriendListThatAreLoggedIn.Count; i++)
		{
			if(bufferClientFriendListThatAreLoggedIn[i].id.CompareTo(currentlySelectedHelper.id) == 0){
				sbFacebookFriend tempFF = bufferClientFriendListThatAreLoggedIn[i];
				tempFF.timeOfHelp = DateTime.Now;
				tempFF.timesAsHelper ++;
				bufferClientFriendListThatAreLoggedIn[i] = tempFF;
			}	
		}

		ConvertLisToStringAndSaveData();
		UpdateVisibleFriendsList();
	}
	
	/// <summary>
	/// True when any buffered friend has this id, judged by the Find result having a non-null id.
	/// </summary>
	public bool FindADropFriend (string friendID)
	{
		sbFacebookFriend tempFF = bufferClientFriendListThatAreLoggedIn.Find(
			delegate(sbFacebookFriend _ff)
			{
			return _ff.id == friendID;
		}
		);
		
		if (tempFF.id != null) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// A friend is available when the current time is strictly later than timeOfHelp plus
	/// hoursToRefillFriend; with 24 hours and use at 10:00, it is available after 10:00 the next
	/// day.
	/// </summary>
	public int CountAvailableDropFriends ()
	{
		int tempCount = 0;
		for(int i = 0; i < visibleFriendListThatAreLoggedIn.Count; i++)
		{
			DateTime currentTime = DateTime.Now;
			DateTime friendsNextTime = visibleFriendListThatAreLoggedIn[i].timeOfHelp.AddHours(sbGameData.hoursToRefillFriend);
			int compareInt = DateTime.Compare(currentTime, friendsNextTime);

			if(compareInt > 0){
				tempCount++;
			}
		}

		return tempCount;
	}

	/// <summary>
	/// Starts at true, so a selected helper missing from the visible list counts as used; false
	/// only when it is found and its wait has passed.
	/// </summary>
	public bool IsCurrentlySelectedDropFriendUsed ()
	{
		bool tempBool = true;

		for(int i = 0; i < visibleFriendListThatAreLoggedIn.Count; i++)
		{
			if(visibleFriendListThatAreLoggedIn[i].id.CompareTo(currentlySelectedHelper.id) == 0){
				DateTime currentTime = DateTime.Now;
				DateTime friendsNextTime = visibleFriendListThatAreLoggedIn[i].timeOfHelp.AddHours(sbGameData.hoursToRefillFriend);
				int compareInt = DateTime.Compare(currentTime, friendsNextTime);
				
				if(compareInt > 0){
					tempBool = false;
				}
			}
		}
		return tempBool;
	}
	
	/// <summary>
	/// Returns at the first available friend, using the same time test as
	/// CountAvailableDropFriends.
	/// </summary>
	public bool HasAvailableDropFriends ()
	{

		for(int i = 0; i < visibleFriendListThatAreLoggedIn.Count; i++)
		{
			DateTime currentTime = DateTime.Now;
			DateTime friendsNextTime = visibleFriendListThatAreLoggedIn[i].timeOfHelp.AddHours(sbGameData.hoursToRefillFriend);
			int compareInt = DateTime.Compare(currentTime, friendsNextTime);
			
			if(compareInt > 0){
				return true;
			}
		}
		return false;

	}
	
	/// <summary>
	/// Picks a random available friend from the visible list, leaving the id as "???" if none is
	/// found.
	/// </summary>
	public void generateNewSelectedFriend ()
	{
		// The "???" id marks "not chosen yet" and keeps the loop below running.
		currentlySelectedHelper.id = "???";
		
		if (HasAvailableDropFriends ()) {
			int count = 0;
			int randomIndex = 0;
			int listLength = SingletonMonoBehaviour<sbFacebookManager>.Instance.visibleFriendListThatAreLoggedIn.Count;

			int compareInt = 0;
			DateTime currentTime = DateTime.Now;

			// Up to 1000 random draws; each draw of an unavailable friend is simply skipped, so
			// with few available friends in a long list the id can stay "???".
			while (currentlySelectedHelper.id.CompareTo("???") == 0 && count < 1000) {
				randomIndex = UnityEngine.Random.Range (0, listLength);

				DateTime friendsNextTime = visibleFriendListThatAreLoggedIn [randomIndex].timeOfHelp.AddHours (sbGameData.hoursToRefillFriend);
				compareInt = DateTime.Compare (currentTime, friendsNextTime);

				if (compareInt > 0) {
					currentlySelectedHelper = SingletonMonoBehaviour<sbFacebookManager>.Instance.visibleFriendListThatAreLoggedIn [randomIndex];
				}

				count++;
			}			
		}
	}

	#endregion

	#region FACEBOOK MANAGER

	/// <summary>
	/// Clears the saved id, the login flag and the show flag, then rebuilds the visible list so
	/// that only the two fixed entries remain; the buffer itself is kept.
	/// </summary>
	public void ClearAllFriendData ()
	{
		sbGameData.Instance.UpdateSavedUsersFacebookId (string.Empty);
		_forceLogin = false;
		sbGameData.Instance.UpdateShowFacebookFriendsValue (false);
		UpdateVisibleFriendsList ();
	}

	/// <summary>
	/// Writes the buffer as JSON with every field stored as a string, which ExtractDropFriendData
	/// reads back.
	/// </summary>
	void ConvertLisToStringAndSaveData ()
	{
		string tempFriendData = "{\"data\": [";
		for (int i = 0; i < bufferClientFriendListThatAreLoggedIn.Count; i++) {
			if (i > 0) {
				tempFriendData = tempFriendData + ",";
			}
			// Only the name is escaped for backslashes and quotes; dates use the "o" round-trip
			// format so Convert.ToDateTime can read them back.
			tempFriendData = tempFriendData + "{\"id\": \"" + bufferClientFriendListThatAreLoggedIn [i].id +
				"\", \"name\": \"" + bufferClientFriendListThatAreLoggedIn [i].name.Replace ("\\", "\\\\").Replace ("\"", "\\\"") +
					"\", \"profilePicURL\": \"" + bufferClientFriendListThatAreLoggedIn [i].profilePicURL +
					"\", \"timesHelped\": \"" + bufferClientFriendListThatAreLoggedIn [i].timesHelped +
					"\", \"timesAsHelper\": \"" + bufferClientFriendListThatAreLoggedIn [i].timesAsHelper +
					"\", \"timeOfHelp\": \"" + bufferClientFriendListThatAreLoggedIn [i].timeOfHelp.ToString ("o") +
					"\", \"lastInviteTime\": \"" + bufferClientFriendListThatAreLoggedIn [i].lastInviteTime.ToString ("o") +"\"}"; 
		}
		tempFriendData = tempFriendData + "]}";

		sbGameData.Instance.UpdateSavedDropFriendData (tempFriendData);
	}

	/// <summary>
	/// Replaces the buffer with the saved data; null or empty data leaves it empty and writes
	/// nothing.
	/// </summary>
	void ExtractDropFriendData ()
	{
		bufferClientFriendListThatAreLoggedIn.Clear();
		string tempData = sbGameData.Instance.userDropFriends;
		
		// The saved string is parsed with MiniJSON and must hold a "data" array of objects with
		// every key written by ConvertLisToStringAndSaveData.
		if (tempData != null && tempData.CompareTo(string.Empty) != 0) {
			Dictionary<string, object> dict = MiniJSON.Json.Deserialize (tempData) as Dictionary<string, object>;
			
			object outData;
			List<System.Object> friendList = new List<System.Object> ();
			
			if (dict.TryGetValue ("data", out outData)) {
				
				friendList = (List<System.Object>)outData;
				
				if (friendList.Count > 0) {
					for (int i = 0; i < friendList.Count; i++) {
						Dictionary<string, object> tempFriend = (Dictionary<string, object>)friendList [i];

						sbFacebookFriend ff = new sbFacebookFriend ();

						ff.id = (string)tempFriend ["id"];
						ff.name = (string)tempFriend ["name"];
						ff.profilePicURL = (string)tempFriend ["profilePicURL"];
						
						// A count that does not parse becomes 0.
						int outInt = 0;
						Int32.TryParse ((string)tempFriend ["timesHelped"], out outInt);
						ff.timesHelped = outInt;

						int outInt2 = 0;
						Int32.TryParse ((string)tempFriend ["timesAsHelper"], out outInt2);
						ff.timesAsHelper = outInt2;

						ff.timeOfHelp = Convert.ToDateTime ((string)tempFriend ["timeOfHelp"]);
						ff.lastInviteTime = Convert.ToDateTime ((string)tempFriend ["lastInviteTime"]);

						bufferClientFriendListThatAreLoggedIn.Add(ff);
					}
				}
			}
			// Writes the loaded list straight back, so saved data always matches the buffer after
			// a load.
			ConvertLisToStringAndSaveData ();
		}
	}

	/// <summary>
	/// Builds the two fixed entries from a JSON string and adds each one only when its id is not
	/// already buffered, then saves.
	/// </summary>
	private void AddFakeFriends ()
	{
		string tempData = "{\"data\": [{\"first_name\": \"Zee\", \"id\": \"" + FAKE_ZEE_ID + "\"}, " +
						"{\"first_name\": \"Sonia\", \"id\": \"" + FAKE_SONIA_ID + "\"}]}";

		Dictionary<string, object> dict = MiniJSON.Json.Deserialize (tempData) as Dictionary<string, object>;
		
		object outData;
		List<System.Object> friendList = new List<System.Object> ();
		
		if (dict.TryGetValue ("data", out outData)) {
			
			friendList = (List<System.Object>)outData;
			
			if (friendList.Count > 0) {
				for (int i = 0; i < friendList.Count; i++) {
					Dictionary<string, object> tempFriend = (Dictionary<string, object>)friendList [i];

					if(!FindADropFriend((string)tempFriend ["id"])){

						sbFacebookFriend ff = new sbFacebookFriend ();
						
						ff.id = (string)tempFriend ["id"];
						ff.name = (string)tempFriend ["first_name"];
						// Profile picture URLs are built from the id in the same way as for real
						// friends.
						ff.profilePicURL = "http://graph.facebook.com/" + (string)tempFriend ["id"] + "/picture?type=large";
						
						bufferClientFriendListThatAreLoggedIn.Add (ff);
					}
				}
			}
		}
		ConvertLisToStringAndSaveData ();
	}
	
	/// <summary>
	/// When friends are hidden or the user is not old enough, only the two fixed ids are copied;
	/// otherwise every buffered friend is.
	/// </summary>
	private void UpdateVisibleFriendsList ()
	{
		visibleFriendListThatAreLoggedIn.Clear();
		for (int i = 0; i < bufferClientFriendListThatAreLoggedIn.Count; i++) {
			if(!sbGameData.Instance.showFacebookFriends || !sbGameData.Instance.isUserOldEnough() ) {
				if(bufferClientFriendListThatAreLoggedIn[i].id.CompareTo(FAKE_ZEE_ID) != 0 && 
				   bufferClientFriendListThatAreLoggedIn[i].id.CompareTo(FAKE_SONIA_ID) != 0){
					continue;
				}
			}
			visibleFriendListThatAreLoggedIn.Add (bufferClientFriendListThatAreLoggedIn[i]);
		}
	}
	
	/// <summary>
	/// Sorts the friend reply: entries with an "installed" key join the helper buffer if new, the
	/// rest replace clientFriendList.
	/// </summary>
	void GraphRequestCompletion (string error, object result)
	{

		if (error != null) {
			return;
		}

		var dict = result as Dictionary<string,object>;
		
		object outFriends;
		List<System.Object> friendList = new List<System.Object> ();
		
		
		// first look in the returned dictionary for the "friends" key and verify it is an array type thing
		if (dict.TryGetValue ("friends", out outFriends)) {
			// Expects "friends" to hold a dictionary whose "data" value is a list;
			// clientFriendList is cleared only once that list is found.
			friendList = (List<System.Object>)((Dictionary<string,object>)outFriends)["data"];
			clientFriendList.Clear ();
			
			if (friendList.Count > 0) {
				for (int i = 0; i < friendList.Count; i++) {
					sbFacebookFriend ff = new sbFacebookFriend ();
					
					var dict1 = (Dictionary<string,object>)friendList [i];
					ff.id = (string)dict1 ["id"];					
					ff.name = (string)dict1 ["name"];
					ff.profilePicURL = "http://graph.facebook.com/" + (string)dict1 ["id"] + "/picture?type=large";

					object outIsInstalled;

					// Only the presence of "installed" is tested, not its value.
					if (dict1.TryGetValue ("installed", out outIsInstalled)) {
						if (!FindADropFriend((string)dict1 ["id"])) bufferClientFriendListThatAreLoggedIn.Add (ff);
					} else {
						clientFriendList.Add (ff);
					}
				}

				ConvertLisToStringAndSaveData ();
			}
		}


		
		// Reloads the buffer from the data just saved and rebuilds the visible list before
		// listeners are told the refresh is done.
		ExtractDropFriendData ();
		UpdateVisibleFriendsList ();

		if (graphRequestCompletedEvent != null) {
			graphRequestCompletedEvent ();
		}
	}
	
	/// <summary>
	/// With no session, asks first whether to add friends; otherwise opens the invite dialog at
	/// once.
	/// </summary>
	public void OnSendInvites ()
	{
		if (!FacebookCombo.isSessionValid ()) {
			NativeBridge.ShowAlert(Localization.instance.Get( "friends_add_friends_title" ),
			                       Localization.instance.Get( "friends_add_friends_confirmation_question" ),
			                       Localization.instance.Get( "friends_deny_adding_friends_button" ),
			                       Localization.instance.Get( "friends_accept_adding_friends_button" ),
			                       string.Empty, this.name, "UserWasAskedExtraDropFriends", true, 0,0);


		}else{
			ParseFriendsAndInvitetFriends ();
		}


	}

	/// <summary>
	/// Alert callback called by name; "1" takes the accept path, whose label was passed as the
	/// second button.
	/// </summary>
	void UserWasAskedExtraDropFriends (string message)
	{
		if(message.CompareTo("1") == 0){
			sbGameData.Instance.UpdateShowFacebookFriendsValue (true);
			ParseFriendsAndInvitetFriends ();
		}else{
			NativeBridge.ShowAlert( Localization.instance.Get( "friends_could_not_add_friends_title" ), Localization.instance.Get("friends_could_not_add_friends_message"), Localization.instance.Get( "menu_ok" ), string.Empty, string.Empty, "Camera", "PopupCallback", true, 0,0);
		}
	}
	
	/// <summary>
	/// Opens the apprequests dialog aimed at people who do not use the app yet; the result comes
	/// back through OnDialogSuccessForRequests.
	/// </summary>
	public void ParseFriendsAndInvitetFriends ()
	{
		var options = new Dictionary<string, string> ();
		options.Add ("method", "apprequests");
		options.Add ("message", Localization.instance.Get( "facebook_app_request_message") );
		options.Add ("filters", "app_non_users");

		string tempInviteFriends = string.Empty;
		for (int i = 0; i < inviteList.Count; i++) {

			if(i == 0){
				tempInviteFriends += inviteList [i].id;
			}else{
				tempInviteFriends = tempInviteFriends + "," + inviteList [i].id;
			}
		}
		// With an empty inviteList no "to" option is added, so the dialog opens without preset
		// recipients.
		if(inviteList.Count > 0)
			options.Add ("to", tempInviteFriends );

		FacebookCombo.showDialog ("apprequests", options);
	}

	/// <summary>
	/// True only with a valid session whose permission list holds "publish_actions".
	/// </summary>
	public bool DoesUserHavePublishPermissions ()
	{
		bool hasPermission = false;
		if (FacebookCombo.isSessionValid ()) {
			var permissions = FacebookCombo.getSessionPermissions ();
			if( permissions != null )
			{
				for( var i = 0; i < permissions.Count; i++ )
				{
					// Concatenation with "" turns each permission entry into a string for the
					// compare.
					string permission = "" +  permissions[i];
					
					if( permission.CompareTo("publish_actions") == 0){
						Debug.Log( "throughPermissionList: found " + permissions[i] );
						hasPermission = true;
					}
				}
			}			
		}

		return hasPermission;
	}

	/// <summary>
	/// Asks for publish_actions with a Friends audience, only while a session is valid; failures
	/// reach ReauthFailedPrompt.
	/// </summary>
	public void GetWritePermissions ()
	{
		if (FacebookCombo.isSessionValid ()) {
			FacebookCombo.reauthorizeWithPublishPermissions( new string[]{ "publish_actions" }, FacebookSessionDefaultAudience.Friends);
		}
	}

	/// <summary>
	/// The object id is sent in the URL here, while PostStory2 and PostStory3 send it as a
	/// parameter.
	/// </summary>
	public void PostStory1(){
		string globlinScheme = "me/globlins:completed?world=YOUR_WORLD_OBJECT_ID";
		Facebook.instance.graphRequest( globlinScheme, HTTPVerb.POST, GraphRequestCompletionPostStory );
	}

	public void PostStory2(){

		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["world"] = "YOUR_WORLD_OBJECT_ID";
		Facebook.instance.graphRequest( "me/globlins:completed", HTTPVerb.POST, parameters, PostStoryCompletion );
	}

	public void PostStory3(string puzzleID){
		
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["world"] = "YOUR_WORLD_OBJECT_ID";
		Facebook.instance.graphRequest( "me/globlins:created", HTTPVerb.POST, parameters, PostStoryCompletion );
	}
	
	/// <summary>
	/// On success, sends a link post and a plain post to the page URL, both reporting to
	/// PostingMessageCompletionFunction.
	/// </summary>
	void PostStoryCompletion (string error, object result)
	{
		Debug.Log ("PostStoryCompletion");
		if (error != null) { 
			Debug.LogError( error );
		} else {
			Utils.logObject( result );
			Debug.Log ("Facebook.instance.postMessageWithLink");
			Facebook.instance.postMessageWithLink(string.Empty, "https://www.facebook.com/YOUR_PAGE_ID", "World Completed Post", PostingMessageCompletionFunction);
			Debug.Log ("Facebook.instance.post");
			Facebook.instance.post("https://www.facebook.com/YOUR_PAGE_ID", PostingMessageCompletionFunction);
		}
	}

	void GraphRequestCompletionPostStory (string error, object result)
	{
		Debug.Log ("graphRequestCompletionPostStory");
		if (error != null) { 
			Debug.LogError( error );
		} else {
			Utils.logObject( result );
		}
	}
	void PostingMessageCompletionFunction (string error, object result)
	{
		Debug.Log ("postingMessageCompletionFunction");
		if (error != null) {
			Debug.LogError( error );
		} else {
			Utils.logObject( result );
		}
	}

	/// <summary>
	/// The answer comes back by name in CallBackForCommunityCheck; "Yes" is the second button.
	/// </summary>
	public void AskUserForCommunitySharingPermissions ()
	{
		NativeBridge.ShowAlert( Localization.instance.Get( "share_to_community_title" ), Localization.instance.Get("share_to_community"), Localization.instance.Get( "menu_no" ), Localization.instance.Get( "menu_yes" ), string.Empty, this.name, "CallBackForCommunityCheck", true, 0,0);
	}

	/// <summary>
	/// Passes true to sbFBServerManager only for "1", the "Yes" button; any other answer passes
	/// false.
	/// </summary>
	void CallBackForCommunityCheck (string msg)
	{
		sbFBServerManager.Instance.FinishedCommunityCallback (msg.CompareTo ("1") == 0);
	}

	#endregion
}
