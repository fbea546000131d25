/*
 * Removes its own GameObject when an OnTutorialOver message reaches it.
 */
using UnityEngine;

public class sbTutorialGadget : MonoBehaviour {	
	void OnTutorialOver()
	{
		Destroy (gameObject);	
	}
}
