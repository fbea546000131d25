/*
 * Forces the player to press bubbles in the order given by the level XML. A wrong bubble shows a
 * prompt, points at the expected one, and blocks the click.
 */
using UnityEngine;
using System.Xml;

public class sbTutorialGeneric : sbTutorial
{
	int[] _moves;
	int _moveId;

	void Start ()
	{
		XmlNode xmlLevel = SingletonMonoBehaviour<sbLevel>.Instance.stageXml.SelectSingleNode("/level");
		// The moves attribute is a comma list of cell ids: "12,7,30" becomes {12, 7, 30}. An empty
		// entry makes int.Parse throw.
		string[] moves = xmlLevel.Attributes.GetNamedItem("moves").Value.Split(',');

		_moves = new int[moves.Length];

		for (int i = 0; i < moves.Length; ++i)
        {
			_moves[i] = int.Parse(moves[i]);
		}

		HideAll();
	}

	protected override void OnBubbleClicked (sbBubble bubble)
	{
		// After the last listed move, clicks are no longer checked.
		if (_moveId >= _moves.Length) return;

		if (bubble.id != _moves[_moveId])
        {
			SetText("tuto_undo_03", false);
			SetHandOnCell(_moves[_moveId]);
			// Blocks the level from acting on the wrong click. The next correct click allows
			// clicks again.
			SingletonMonoBehaviour<sbLevel>.Instance.isCellClickedAllowed = false;
		}
        else
        {
			++_moveId;
			HideAll();
			SingletonMonoBehaviour<sbLevel>.Instance.isCellClickedAllowed = true;
			
		}
	}
}
