using UnityEngine;

/// <summary>
/// A button sending its function name up the hierarchy when clicked
/// </summary>
public class ImageButton : MonoBehaviour
{
	public string functionName;
	/// A disabled button ignores presses and clicks
	public bool isDisabled;
	/// Shrinks the button while it is pressed
	public bool onPressScaling = true;
	
	private Vector3 _scale;
	private bool _isPressed;
	
	void OnPress(bool isDown)
	{
		if(isDown && onPressScaling && !isDisabled && !_isPressed)
		{
			_scale = transform.localScale;
			transform.localScale = _scale * 0.9f;
			_isPressed = true;
		}
		else if(!isDown && _isPressed)
		{
			transform.localScale = _scale;
			_isPressed = false;
		}
	}
	
	protected virtual void OnClick()
	{
		if(!isDisabled && !string.IsNullOrEmpty(functionName))
		{
			SendMessageUpwards(functionName);
		}
	}
}
