/*
 * Keeps the coin label in step with the saved coin total, animating each change over half a
 * second. When clicked, and isClickable is set, it opens the store popup.
 */
using UnityEngine;

public class sbCoinsCounter : MonoBehaviour
{
	public bool isClickable = true;
	private GameObject _storePopup;
	/// <summary>
	/// Starting at -1 forces an update on the first frame, which animates from -1 up to the current
	/// total.
	/// </summary>
	int _userCoins = -1;
	
	// Update is called once per frame
	void Update () 
	{
		if( _userCoins != sbGameData.Instance.userCoins)
		{
			GetComponent<sbLabelUpdater>().Set(GetComponentInChildren<UILabel>(), _userCoins, sbGameData.Instance.userCoins, 0.5f, "N0");
			_userCoins = sbGameData.Instance.userCoins;
		}
	}
	
	void OpenCoinStore()
	{
		if(isClickable)
		{
			NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Open_Coins"));
			SingletonMonoBehaviour<sbMainController>.Instance.OpenStorePopup(null);
		}
	}
}
