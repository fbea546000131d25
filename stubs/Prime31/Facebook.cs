// Stand-in for the Prime31 Facebook plugin (Facebook, FacebookCombo, FacebookManager, P31RestKit, P31Error, HTTPVerb,
// FacebookSessionDefaultAudience, Utils), Facebook being out of reach of this machine. Logged out until the game asks to log in,
// then a local user is signed in. The graph is local: the JSON file facebook.json in Application.persistentDataPath holds
// the session, the signed-in user "me" and the objects by id (app requests included). There are no friends; profile pictures are blank.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Prime31;

namespace Prime31
{
	public enum HTTPVerb { GET, POST, DELETE }

	public enum FacebookSessionDefaultAudience { None, OnlyMe, Friends, Everyone }

	public class P31Error
	{
		public int code;
		public string message;

		public P31Error(int code, string message)
		{
			this.code = code;
			this.message = message;
		}
	}

	/// The plugins' web requests: no web site is reachable from this machine
	public class P31RestKit
	{
		public void post(string url, Action<string, object> completionHandler)
		{
			NativeCallbacks.Post(() => completionHandler(url + " is not reachable from this machine", null));
		}
	}

	public static class Utils
	{
		public static void logObject(object obj)
		{
			Debug.Log(Json.Serialize(obj));
		}
	}
}

/// The graph API, answered from the local graph one frame later
public class Facebook : P31RestKit
{
	public static readonly Facebook instance = new Facebook();

	const string offline = "The Internet connection appears to be offline.";

	public void graphRequest(string graphPath, HTTPVerb httpMethod, Action<string, object> completionHandler)
	{
		graphRequest(graphPath, httpMethod, null, completionHandler);
	}

	/// GET "id" or "id?fields=a,b.c" reads an object ("me" is the user), POST "id/connection" makes a new object of the parameters, DELETE "id" removes one
	public void graphRequest(string graphPath, HTTPVerb httpMethod, Dictionary<string, object> parameters, Action<string, object> completionHandler)
	{
		string error = null;
		object result = null;
		Dictionary<string, object> graph = Load();
		Dictionary<string, object> objects = (Dictionary<string, object>)graph["objects"];
		string[] path = graphPath.Split('?')[0].Split('/');
		string id = path[0] == "me" && graph.ContainsKey("me") ? (string)graph["me"] : path[0];
		if(Application.internetReachability == NetworkReachability.NotReachable)
			error = offline;
		else if(!(bool)graph["session"])
			error = "An active access token must be used to query information about the current user.";
		else if(httpMethod == HTTPVerb.POST)
		{
			Dictionary<string, object> obj = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
			obj["id"] = NewId(graph);
			obj["from"] = graph["me"];
			obj["type"] = path.Length > 1 ? path[1] : "";
			objects[(string)obj["id"]] = obj;
			Save(graph);
			result = new Dictionary<string, object> { { "id", obj["id"] } };
		}
		else if(!objects.ContainsKey(id))
			error = "(#803) Some of the aliases you requested do not exist: " + id;
		else if(httpMethod == HTTPVerb.DELETE)
		{
			objects.Remove(id);
			Save(graph);
			result = true;
		}
		else
			result = Select((Dictionary<string, object>)objects[id], graphPath.Contains("?fields=") ? graphPath.Split(new string[] { "?fields=" }, StringSplitOptions.None)[1] : null);
		NativeCallbacks.Post(() => completionHandler(error, result));
	}

	/// Only the fields asked for, and the id
	static Dictionary<string, object> Select(Dictionary<string, object> obj, string fields)
	{
		if(fields == null)
			return obj;
		Dictionary<string, object> selected = new Dictionary<string, object> { { "id", obj["id"] } };
		foreach(string field in fields.Split('&')[0].Split(','))
		{
			string name = field.Split('.')[0];
			if(obj.ContainsKey(name))
				selected[name] = obj[name];
		}
		return selected;
	}

	public void fetchProfileImageForUserId(string userId, Action<Texture2D> completionHandler)
	{
		NativeCallbacks.Post(() => completionHandler(new Texture2D(128, 128)));
	}

	public void postMessageWithLink(string message, string link, string linkName, Action<string, object> completionHandler)
	{
		graphRequest("me/feed", HTTPVerb.POST, new Dictionary<string, object> { { "message", message }, { "link", link }, { "name", linkName } }, completionHandler);
	}

	#region Local graph
	static string graphFile { get { return Path.Combine(Application.persistentDataPath, "facebook.json"); } }

	internal static Dictionary<string, object> Load()
	{
		Dictionary<string, object> graph = File.Exists(graphFile) ? Json.Deserialize(File.ReadAllText(graphFile)) as Dictionary<string, object> : null;
		if(graph == null)
			graph = new Dictionary<string, object> { { "session", false }, { "next", 1000L }, { "objects", new Dictionary<string, object>() } };
		return graph;
	}

	internal static void Save(Dictionary<string, object> graph)
	{
		File.WriteAllText(graphFile, Json.Serialize(graph));
	}

	internal static string NewId(Dictionary<string, object> graph)
	{
		long id = (long)graph["next"];
		graph["next"] = id + 1;
		return id.ToString();
	}

	/// Signs in the local user (made at the first login)
	internal static void Login(string[] permissions)
	{
		NativeCallbacks.Post(delegate
		{
			if(Application.internetReachability == NetworkReachability.NotReachable)
			{
				FacebookManager.OnLogin(new P31Error(-1009, offline));
				return;
			}
			Dictionary<string, object> graph = Load();
			if(!graph.ContainsKey("me"))
			{
				string me = NewId(graph);
				((Dictionary<string, object>)graph["objects"])[me] = new Dictionary<string, object> {
					{ "id", me }, { "name", "Local User" }, { "installed", true }, { "friends", new Dictionary<string, object> { { "data", new List<object>() } } } };
				graph["me"] = me;
			}
			graph["session"] = true;
			graph["permissions"] = new List<object>(permissions);
			Save(graph);
			Debug.Log("Facebook: signed in as user " + graph["me"]);
			FacebookManager.OnLogin(null);
		});
	}
	#endregion
}

public static class FacebookCombo
{
	/// The URL the app was opened with (set by the player); read once
	public static string launchUrl = string.Empty;

	/// The session is kept in the local graph: nothing to set up
	public static void init()
	{
	}

	public static bool isSessionValid()
	{
		return (bool)Facebook.Load()["session"];
	}

	public static string getAppLaunchUrl()
	{
		string url = launchUrl;
		launchUrl = string.Empty;
		return url;
	}

	public static void login()
	{
		loginWithReadPermissions(new string[] { "basic_info" });
	}

	public static void loginWithReadPermissions(string[] permissions)
	{
		Facebook.Login(permissions);
	}

	public static void logout()
	{
		Dictionary<string, object> graph = Facebook.Load();
		graph["session"] = false;
		graph.Remove("permissions");
		Facebook.Save(graph);
	}

	public static List<object> getSessionPermissions()
	{
		object permissions;
		return Facebook.Load().TryGetValue("permissions", out permissions) ? (List<object>)permissions : null;
	}

	public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience)
	{
		Dictionary<string, object> graph = Facebook.Load();
		if((bool)graph["session"])
		{
			((List<object>)graph["permissions"]).AddRange(permissions);
			Facebook.Save(graph);
		}
	}

	/// The user sends the dialog as it is: its options become a graph object (an app request for "apprequests")
	public static void showDialog(string dialogType, Dictionary<string, string> options)
	{
		Debug.Log("Facebook dialog " + dialogType + ": " + Json.Serialize(options));
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		foreach(KeyValuePair<string, string> option in options)
			parameters[option.Key] = option.Value;
		Facebook.instance.graphRequest("me/" + dialogType, HTTPVerb.POST, parameters, delegate(string error, object result)
		{
			FacebookManager.OnDialogCompleted(error != null ? "fbconnect://success?error_message=" + Uri.EscapeDataString(error)
				: "fbconnect://success?request=" + ((Dictionary<string, object>)result)["id"]);
		});
	}
}

/// The plugin's events
public static class FacebookManager
{
	public static event Action sessionOpenedEvent;
	public static event Action<P31Error> loginFailedEvent;
	public static event Action<P31Error> dialogFailedEvent;
	public static event Action<P31Error> graphRequestFailedEvent;
	public static event Action<P31Error> reauthorizationFailedEvent;
	public static event Action<P31Error> shareDialogFailedEvent;
	public static event Action<string> dialogCompletedWithUrlEvent;

	internal static void OnLogin(P31Error error)
	{
		if(error == null && sessionOpenedEvent != null)
			sessionOpenedEvent();
		else if(error != null && loginFailedEvent != null)
			loginFailedEvent(error);
	}

	internal static void OnDialogCompleted(string url)
	{
		if(dialogCompletedWithUrlEvent != null)
			dialogCompletedWithUrlEvent(url);
	}
}
