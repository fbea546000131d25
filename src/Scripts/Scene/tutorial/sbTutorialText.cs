/*
 * Shows a popup whose localization key is the second "/" segment of the level name, for example
 * "intro" from "world1/intro". A name with no "/" makes the index throw.
 */
using UnityEngine;

public class sbTutorialText : sbTutorial
{	
	void Start()
	{
		SetText(SingletonMonoBehaviour<sbLevel>.Instance.levelName.Split('/')[1], true);	
	}
}
