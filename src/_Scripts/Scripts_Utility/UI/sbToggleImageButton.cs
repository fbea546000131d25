using UnityEngine;

/// <summary>
/// An image button with an on and an off state (e.g. sound on / off), shown by the sprite's name
/// </summary>
public class sbToggleImageButton : ImageButton
{
	public UISprite sprite;
	public string spriteOn;
	public string spriteOff;
	
	public bool isOn { get; private set; }
	
	/// Shows the state without sending anything
	public void SetToggle(bool isOn)
	{
		this.isOn = isOn;
		if(sprite != null)
		{
			sprite.spriteName = isOn ? spriteOn : spriteOff;
		}
	}
	
	protected override void OnClick()
	{
		if(!isDisabled)
		{
			SetToggle(!isOn);
			base.OnClick();
		}
	}
}
