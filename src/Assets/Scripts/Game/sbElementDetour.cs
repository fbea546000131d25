/*
 * Shows the arrow sprite at index state of arrows.
 */
using UnityEngine;

public class sbElementDetour : MonoBehaviour
{
	public SpriteRenderer arrow;
	public Sprite[] arrows;

	public void SetArrow(int state)
	{
		arrow.sprite = arrows[state];
	}
}
