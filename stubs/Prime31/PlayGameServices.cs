// Stand-in for the Prime31 Google Play game services plugin (PlayGameServices, GPGManager), the service being out of reach of
// this machine: never signed in, every authentication reports failure.
using System;
using UnityEngine;

public static class PlayGameServices
{
	public static bool isSignedIn()
	{
		return false;
	}

	public static void authenticate()
	{
		NativeCallbacks.Post(() => GPGManager.OnAuthenticationFailed("Google Play game services are not available on this device"));
	}

	public static void attemptSilentAuthentication()
	{
		authenticate();
	}

	public static void showAchievements()
	{
		Debug.Log("Google Play game services: not signed in, no achievements to show");
	}

	/// Ignored: the player is not signed in
	public static void incrementAchievement(string achievementId, int numSteps)
	{
	}
}

/// The plugin's events
public static class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;

	internal static void OnAuthenticationFailed(string error)
	{
		if(authenticationFailedEvent != null)
			authenticationFailedEvent(error);
	}
}
