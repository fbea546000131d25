// Stand-in for the way the device's native plugins answer Unity (UnitySendMessage): the answer arrives on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

/// Delivers the plugins' answers one frame after the call, as the device does.
internal class NativeCallbacks : MonoBehaviour
{
	static NativeCallbacks _instance;
	readonly Queue<Action> _answers = new Queue<Action>();

	internal static void Post(Action answer)
	{
		if(_instance == null)
		{
			GameObject go = new GameObject("NativeCallbacks");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<NativeCallbacks>();
		}
		_instance._answers.Enqueue(answer);
	}

	void Update()
	{
		for(int n = _answers.Count; n > 0; n--)
			_answers.Dequeue()();
	}
}
