/*
 * Plays the gain sound on start; calling DestroyMe destroys this object.
 */
using UnityEngine;

public class sbGiftAnim : MonoBehaviour
{
	void Start()
	{
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Drops_Gain_Add_One"));
	}
	
	public void DestroyMe()
	{
		Destroy(gameObject);
	}
}
