/*
 * Shows one dismissable popup. It is re-shown every frame until OnClick moves the state to 1.
 */
using UnityEngine;

public class sbTutorialHardLevels : sbTutorial
{	
	void Update()
	{
		switch (_state)
		{
			case 0:
				SetText("tuto_hardLevels_01", true);
				
				break;
		}
	}
}
