using UnityEngine;

public class sbHUDSurplusNotificator : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		//Respaw at tank exit position
		Vector3 pos = SingletonMonoBehaviour<sbHUDTank>.Instance.dropsLabel.transform.position;
		// A small horizontal jitter of up to ±0.1 world units keeps notices spawned together from
		// stacking exactly.
		pos.x += UnityEngine.Random.Range(-.1f, .1f);
		transform.position = pos;
		transform.localScale *= 2;
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Drops_Gain_Add_One"));
	}

	//Used by the animation
	public void DestroyMe () 
	{
		Destroy(gameObject);
	}
}
