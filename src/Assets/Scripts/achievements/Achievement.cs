using System;

/// The progress of the achievements, kept by the game through the load and save hooks
public static class Achievement
{
	/// Reads an achievement's progress
	public static event Func<string, int> loadAchievement;
	/// Writes an achievement's progress
	public static event Action<string, int> saveAchievement;
	
	/// Adds steps to an achievement's progress and returns it
	public static int Increment(string achievementId, int steps)
	{
		int value = (loadAchievement != null ? loadAchievement(achievementId) : 0) + steps;
		if(saveAchievement != null)
			saveAchievement(achievementId, value);
		return value;
	}
}
