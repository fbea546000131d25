/*
 * Once at Start, sizes a row of button sprites and their grid to the screen width, measured
 * against a UI that is 1024 units tall.
 */
using UnityEngine;

public class sbCNGridLayout : MonoBehaviour {

	public UISprite[] buttons;

	// Use this for initialization
	void Start () {
		// Example at 1920x1080: ratio ≈ 0.948 and widthRatio ≈ 18.2, giving buttons 882 wide and
		// grid cells ≈ 892.
		float ratio = 1024f / Screen.height;
		float widthRatio = Screen.width * ratio / 100;
		float buttonSize = 48.5f * widthRatio;
		float gridSize = 49 * widthRatio;
		foreach(UISprite button in buttons)
		{
			button.width = (int)buttonSize;
			Transform icon = button.transform.Find("Icon");
			// Icon and label are placed from the button's left edge (-buttonSize/2), at 100 and
			// 170 units in; the label width leaves 240 units of the button unused.
			icon.localPosition = new Vector3(-(buttonSize / 2) + 100, icon.localPosition.y);
			Transform label = button.transform.Find("Label");
			label.localPosition = new Vector3(-(buttonSize / 2) + 170, label.localPosition.y);
			label.GetComponent<UILabel>().width = (int)(buttonSize - 240);
		}
		GetComponent<UIGrid>().cellWidth = gridSize;
		float localPositionX = 0.0318182f * (int)buttonSize - 72.4f ;
		transform.localPosition = new Vector3(localPositionX * widthRatio, transform.localPosition.y, transform.localPosition.z);
		GetComponent<UIGrid>().Reposition();
	}
}
