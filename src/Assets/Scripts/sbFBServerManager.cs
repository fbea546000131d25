using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

/// Shares the user's maps with friends and receives the maps they share, through the Facebook graph:
/// a shared map is a graph object holding its level xml under its puzzle id, sent to friends in an app request.
public class sbFBServerManager
{
	/// The steps of the share process; their names are Localization keys
	public enum ProcessStep
	{
		NONE,
		CONNECTING,
		UPLOADING_PUZZLE,
		Done
	}
	
	#region Properties
	
	static sbFBServerManager _instance;
	public static sbFBServerManager Instance
	{
		get
		{
			if(_instance == null)
				_instance = new sbFBServerManager();
			return _instance;
		}
	}
	
	/// Raised when the share process ends, done or not
	public static event Action ProcessEnded;
	/// Raised at each step of the share process
	public static event Action ShareStatusUpdated;
	
	/// When the share process began waiting for Facebook (ticks)
	public long currentProcessTimer;
	
	#endregion
	
	#region Variables
	
	ProcessStep _currentStep = ProcessStep.NONE;
	bool _isWaiting;		/// Waiting for Facebook's answer
	string _levelData;		/// The level xml of the map being shared
	
	#endregion
	
	#region Share Process
	
	public ProcessStep GetCurrentProcessStep()
	{
		return _currentStep;
	}
	
	/// Is the share process waiting for Facebook
	public bool GetShareProcessStarted()
	{
		return _isWaiting;
	}
	
	/// Share the map played in the editor play mode, else the one centred in the maps list
	public void InitializeShareProcess()
	{
		// In editor play mode, the map being played is shared; otherwise the map last centred in
		// the popup.
		int index = sbLevel.Instance is sbLevelEditorPlayMode ? sbEditorData.Instance.GetCurrenMapIndex() : sbEditorData.Instance.currentHoveredIndex;
		// The file is persistentDataPath/SavedMapNN.xml, e.g. id 3 gives SavedMap03.xml. If the
		// file is missing, ReadAllText throws before any step is set.
		_levelData = File.ReadAllText(Application.persistentDataPath + "/SavedMap" + sbEditorData.Instance.GetEditorMapIdByIndex(index).ToString("D2") + ".xml");
		
		// Waiting is set before the request, so that its callback passes Answered.
		SetStep(ProcessStep.CONNECTING, true);
		Facebook.instance.graphRequest("me?fields=id", HTTPVerb.GET, delegate(string error, object result)
		{
			if(Answered(error))
				sbFacebookManager.Instance.AskUserForCommunitySharingPermissions();
		});
	}
	
	/// The user said whether the whole community may play the map: upload it, then send it to friends
	public void FinishedCommunityCallback(bool shareToCommunity)
	{
		SetStep(ProcessStep.UPLOADING_PUZZLE, true);
		
		Dictionary<string, object> puzzle = new Dictionary<string, object>();
		puzzle["level"] = _levelData;
		puzzle["community"] = shareToCommunity;
		Facebook.instance.graphRequest("me/globlins:puzzle", HTTPVerb.POST, puzzle, delegate(string error, object result)
		{
			if(!Answered(error))
				return;
			
			Dictionary<string, string> options = new Dictionary<string, string>();
			options["message"] = Localization.instance.Get("share_puzzle_request_message");
			// The request's data is the new graph object's id; a receiving user's GetRequest hands
			// it to ReceivePuzzleData.
			options["data"] = (string)((Dictionary<string, object>)result)["id"];
			FacebookCombo.showDialog("apprequests", options);
			
			// Done is set with waiting off, so any further Facebook callback for this share is
			// ignored.
			SetStep(ProcessStep.Done, false);
			if(ProcessEnded != null)
				ProcessEnded();
		});
	}
	
	/// Facebook did not answer: end the share process
	public void ShareProcessNoConnection()
	{
		// The step goes back to NONE, not Done, so only ProcessEnded tells listeners that the
		// share stopped.
		SetStep(ProcessStep.NONE, false);
		if(ProcessEnded != null)
			ProcessEnded();
		
		NativeBridge.ShowAlert(Localization.instance.Get("dialog_failed_title"), Localization.instance.Get("facebook_no_connection"), Localization.instance.Get("menu_ok"), string.Empty, string.Empty, "Camera", "PopupCallback", true, 0, 0);
	}
	
	/// Is this the answer the process waits for, and a good one
	bool Answered(string error)
	{
		// An answer that arrives when nothing is waiting is dropped without an alert, including
		// errors.
		if(!_isWaiting)
			return false;
		
		if(error != null)
		{
			Debug.LogWarning(error);
			ShareProcessNoConnection();
			return false;
		}
		
		// Cleared so that a second answer for the same step is dropped.
		_isWaiting = false;
		return true;
	}
	
	void SetStep(ProcessStep step, bool waitForFacebook)
	{
		_currentStep = step;
		_isWaiting = waitForFacebook;
		// Ticks of local time, at 10,000 per millisecond.
		currentProcessTimer = DateTime.Now.Ticks;
		
		if(ShareStatusUpdated != null)
			ShareStatusUpdated();
	}
	
	#endregion
	
	#region Received Maps
	
	/// Read an app request: a shared map's request carries its puzzle id
	public void GetRequest(string requestId)
	{
		Facebook.instance.graphRequest(requestId, HTTPVerb.GET, delegate(string error, object result)
		{
			Dictionary<string, object> request = result as Dictionary<string, object>;
			// A request without data is an ordinary request: it is only reported as parsed.
			if(request != null && request.ContainsKey("data"))
				ReceivePuzzleData((string)request["data"]);
			else
				sbFacebookManager.Instance.OnRequestParsed();
		});
	}
	
	public void DeleteRequest(string requestId)
	{
		Facebook.instance.graphRequest(requestId, HTTPVerb.DELETE, delegate(string error, object result) {});
	}
	
	/// Fetch a shared map: its level xml, marked with the puzzle id and its creator, becomes the imported data
	public void ReceivePuzzleData(string puzzleId)
	{
		Facebook.instance.graphRequest(puzzleId, HTTPVerb.GET, delegate(string error, object result)
		{
			Dictionary<string, object> puzzle = result as Dictionary<string, object>;
			// The creator: its id, or the graph's {id, name} object, if any
			object creator = null;
			// "from" may be the creator's id itself or an {id, name} object. TryGetValue leaves
			// creator null when "id" is missing.
			if(puzzle != null && puzzle.TryGetValue("from", out creator) && creator is Dictionary<string, object>)
				((Dictionary<string, object>)creator).TryGetValue("id", out creator);
			if(puzzle != null && puzzle.ContainsKey("level"))
				PlayerPrefs.SetString("importedData", MarkLevel((string)puzzle["level"], puzzleId, creator as string));
			else
				Debug.LogWarning("No shared map " + puzzleId + ": " + error);
			
			sbFacebookManager.Instance.OnRequestParsed();
		});
	}
	
	static string MarkLevel(string levelData, string puzzleId, string creatorId)
	{
		XmlDocument doc = new XmlDocument();
		XmlElement info;
		try
		{
			doc.LoadXml(levelData);
			info = doc.SelectSingleNode("/level/info") as XmlElement;
		}
		catch(XmlException)
		{
			info = null;
		}
		
		// Not a map: the import tells the user the file is corrupted
		if(info == null)
			return levelData;
		
		// These attributes replace any already there, so a map shared again takes the latest
		// puzzle and creator.
		info.SetAttribute("puzzleId", puzzleId);
		info.SetAttribute("facebookId", creatorId);
		return doc.OuterXml;
	}
	
	#endregion
}
