/*
 * Spells out the localized text for the GLOBLICIOUS key as one spawned label per character under
 * the HUD controller, then starts each character's animation in turn. SetTextColor has to be
 * called before StartAnimation, because each label reads textColor when it is created.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class sbHudGlobliciousTextAnimator : MonoBehaviour 
{
	public float characterDelay = 0.02f;

	public List< GameObject > globliciousTextList;

	private const int _characterSpacing	= 100; //pixels
	private const int _textOffSetX = -730; //pixels
	private const int _textOffSetY = 100; //pixels

	Color textColor;


	string globliciousText;

	// Use this for initialization
	void Start () 
	{
	
	}
	public void SetTextColor(Color inColor)
	{
		textColor = inColor;
		
	}

	public void StartAnimation()
	{
		globliciousText = "GLOBLICIOUS";
		globliciousText = Localization.Localize(globliciousText);
		
		//create a gameobject for each letter, add it to a list, animate it
		globliciousTextList = new List< GameObject >();
		for (int i = 0; i < globliciousText.Length; i++) 
		{
			GameObject textObject = NGUITools.AddChild(SingletonMonoBehaviour<sbHUDController>.Instance.gameObject, Resources.Load<GameObject>("Game/FX-GlobliciousText"));
			textObject.tag = "DestroyOnNewStage";
			UILabel textLabel = textObject.GetComponentInChildren<UILabel>( );
			textLabel.color = textColor;
			textLabel.text = globliciousText[i].ToString();
			// Letters sit 100 pixels apart, starting 730 to the left and 100 above the prefab's
			// own label position. The third letter (i = 2) lands at x = -530 plus the prefab x.
			Vector3 offsetPosition = new Vector3(textLabel.transform.localPosition.x + (_characterSpacing* i) + _textOffSetX, textLabel.transform.localPosition.y + _textOffSetY);
			textLabel.transform.localPosition = offsetPosition;
			globliciousTextList.Add( textObject );
		}

		StartCoroutine("AnimateText");
	}

	IEnumerator AnimateText() 
	{
		// After half a second the letters are triggered left to right, characterDelay apart (0.02
		// s by default).
		yield return( new WaitForSeconds(.5f ) );
		for (int i = 0; i < globliciousText.Length; i++) 
		{
			globliciousTextList[ i ].GetComponent<Animator>().SetTrigger("startTextAnim");
			yield return( new WaitForSeconds( characterDelay ) );
		}
	}
	
	// Update is called once per frame
	void Update () 
	{

	}
}
