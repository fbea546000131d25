/*
 * Tints a button's optional label and icon while it is pressed and restores the colours captured
 * in Start. On click it sends functionName as a message up the transform hierarchy.
 */
using UnityEngine;

public class sbCNButton : MonoBehaviour 
{
	public string functionName;
	public UILabel label;
	public UISprite icon;
	
	public Color iconColorOn = new Color(0, 0.605f, 0.871f);
	public Color labelColorOn = new Color(0, 0.605f, 0.871f);
	
	private Color _iconColorOff;
	private Color _labelColorOff;
	
	void Start () 
	{
		if(label != null)
		{
			_labelColorOff = label.color;
		}
		if(icon != null)
		{
			_iconColorOff = icon.color;
		}
	}
	
	void OnPress (bool isDown)
	{
		if(label != null)
		{
			label.color = isDown?labelColorOn:_labelColorOff;
		}
		if(icon != null)
		{
			icon.color = isDown?iconColorOn:_iconColorOff;
		}
	}
	
	void OnClick()
	{
		// The receiving method is found by name on this object or its parents.
		SendMessageUpwards(functionName);
	}
}
