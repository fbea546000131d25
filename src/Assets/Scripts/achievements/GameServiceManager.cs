using System;
using System.Collections.Generic;
using UnityEngine;

/// The game services (sign-in, achievements), over Google Play game services
public static class GameServiceManager
{
	/// Told whether the player is signed in, after each sign-in attempt
	public static event Action<bool> gameServiceAvailableEvent;
	
	#region Methods
	/// Sets the service up; signs the player in when signIn (the first three flags set the device's service up)
	public static void Init(bool requestAppStateScope, bool fetchMetadataAfterAuthentication, bool pauseWhileShowingFullScreenViews, bool signIn)
	{
		if(signIn)
			PlayGameServices.authenticate();
		else if(gameServiceAvailableEvent != null)
			gameServiceAvailableEvent(PlayGameServices.isSignedIn());
	}
	
	public static void ShowAchievements()
	{
		PlayGameServices.showAchievements();
	}
	
	/// The profile's achievements (sbAchievement.Type) that a service achievement also advances
	static readonly Dictionary<string, string> profileAchievements = new Dictionary<string, string> { { "killMonsters", "monsterElimination" } };
	
	/// Adds steps to an achievement: kept by the game (with its profile achievement), and sent to the service
	public static void UpdateAchievement(string achievementId, int steps)
	{
		Achievement.Increment(achievementId, steps);
		string profileId;
		if(profileAchievements.TryGetValue(achievementId, out profileId))
			Achievement.Increment(profileId, steps);
		PlayGameServices.incrementAchievement(achievementId, steps);
	}
	
	public static void RegisterToEvents()
	{
		UnregisterFromEvents();
		GPGManager.authenticationSucceededEvent += OnAuthenticationSucceeded;
		GPGManager.authenticationFailedEvent += OnAuthenticationFailed;
	}
	
	public static void UnregisterFromEvents()
	{
		GPGManager.authenticationSucceededEvent -= OnAuthenticationSucceeded;
		GPGManager.authenticationFailedEvent -= OnAuthenticationFailed;
	}
	#endregion
	
	#region Service Listeners
	static void OnAuthenticationSucceeded(string userId)
	{
		if(gameServiceAvailableEvent != null)
			gameServiceAvailableEvent(true);
	}
	
	static void OnAuthenticationFailed(string error)
	{
		Debug.Log("Game services sign-in failed: " + error);
		if(gameServiceAvailableEvent != null)
			gameServiceAvailableEvent(false);
	}
	#endregion
}
