/*
 * Keeps a label reference and colour settings, but its Unity callbacks are empty.
 */
using UnityEngine;

public class sbHUDGloboliciousText : MonoBehaviour {

	public UILabel label;
	private Color startColor;
	private const float colorAnimTime = 3.0f;

	// Use this for initialization
	void Start () {
	
	}

	void FixedUpdate()
	{

	}

}
