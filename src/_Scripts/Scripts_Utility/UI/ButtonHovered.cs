/*
 * Forwards UI events by message name. In OnHover mode it sends functionName whenever the hovered
 * object changes to a new non-null object. In OnRelease mode it sends it when a press ends over an
 * object, unless the button is disabled or the game is loading. The hovered object is the message
 * argument, and with no target the message goes upward from the parent.
 */
using UnityEngine;

public class ButtonHovered : MonoBehaviour
{
	public enum ButtonType
	{
		OnRelease,
		OnHover
	}
	
    public GameObject target;
    public string functionName;
	public ButtonType functionTrigger;
	
    private GameObject _previousObject;
	
	public bool isDisabled { get; set; }
	
    void Update()
    {
        if((_previousObject != UICamera.hoveredObject) && (UICamera.hoveredObject != null) && (functionTrigger == ButtonType.OnHover))
        {
            if(target != null){
                target.SendMessage(functionName, UICamera.hoveredObject, SendMessageOptions.DontRequireReceiver);
            }else {
                transform.parent.SendMessageUpwards(functionName, UICamera.hoveredObject, SendMessageOptions.DontRequireReceiver);
            }
            // This is not reset when hover moves off to nothing, so returning to the same object
            // sends no new message.
            _previousObject = UICamera.hoveredObject;
        }
    }

    void OnPress(bool isDown)
    {
        if(!isDisabled && !sbMainController.Instance.isLoading && (!isDown) && (UICamera.hoveredObject != null) && (functionTrigger == ButtonType.OnRelease))
        {
            if(target != null){
                target.SendMessage(functionName, UICamera.hoveredObject, SendMessageOptions.DontRequireReceiver);
            }else {
                transform.parent.SendMessageUpwards(functionName, UICamera.hoveredObject, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
