using UnityEngine;

/// A MonoBehaviour with one live instance in the scene, found on demand
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	static T _instance;
	
	/// The live instance (an inactive one too), or null when there is none
	public static T Instance
	{
		get
		{
			if(_instance == null)
			{
				T[] found = Resources.FindObjectsOfTypeAll<T>();
				_instance = found.Length > 0 ? found[0] : null;
			}
			return _instance;
		}
	}
}
