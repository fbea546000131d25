// Stand-in for the PlayHaven ads SDK (PlayHavenManager, PlayHaven.Reward, PlayHaven.RewardTriggerHandler), its servers being
// out of reach of this machine: no placement has content, no reward is given.
using UnityEngine;

namespace PlayHaven
{
	public class Reward
	{
		public string name;
		public int quantity;
	}

	public delegate void RewardTriggerHandler(int requestId, Reward reward);
}

public class PlayHavenManager : MonoBehaviour
{
	static PlayHavenManager _instance;

	/// The manager of the scene (made when there is none)
	public static PlayHavenManager Instance
	{
		get
		{
			if(_instance == null)
				_instance = new GameObject("PlayHaven").AddComponent<PlayHavenManager>();
			return _instance;
		}
	}

	public event PlayHaven.RewardTriggerHandler OnRewardGiven;

	void Awake()
	{
		_instance = this;
	}

	public void ContentRequest(string placement, bool showsOverlayImmediately = false)
	{
		Debug.Log("PlayHaven: no content for " + placement);
	}

	public void ContentPreloadRequest(string placement)
	{
		Debug.Log("PlayHaven: no content to preload for " + placement);
	}
}
