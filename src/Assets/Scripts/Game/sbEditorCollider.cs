/*
 * Covers the whole grid plus its one-cell border with a box collider at start, and tracks whether
 * it is pressed through NGUI's OnPress message.
 */
using UnityEngine;

public class sbEditorCollider : MonoBehaviour
{
	private bool isPressed;
	public bool IsPressed
	{
		get { return isPressed; }
	}
	
	void Start()
	{
		gameObject.transform.localPosition = new Vector3(0, 0, 0);
		gameObject.transform.localScale = new Vector3(1, 1, 1);
		gameObject.AddComponent<BoxCollider>().size = new Vector3(sbLevel.cellSize * (SingletonMonoBehaviour<sbLevel>.Instance.gridSize.x + 2), sbLevel.cellSize * 
			(SingletonMonoBehaviour<sbLevel>.Instance.gridSize.y + 2), 1);
	}
	
	void OnPress(bool isDown)
	{
		if (isDown) isPressed = true;
		else isPressed = false;
	}
}
