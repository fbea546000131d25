// Stand-in for NGUI 3's UICamera (NGUI, not on this machine): the UI camera and the touch events. The player
// touches objects by path rather than by screen point, so Press and Click send NGUI's events straight to the
// touched object, after pointing hoveredObject and Input.mousePosition at it.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// The object under the last touch.
	public static GameObject hoveredObject;

	/// The camera on the UICamera's object.
	public static Camera mainCamera
	{
		get
		{
			UICamera ui = FindObjectOfType<UICamera>();
			return ui == null ? null : ui.GetComponent<Camera>();
		}
	}

	/// A touch going down (pressed) or up on target: sends OnPress(pressed) to it.
	public static void Press(GameObject target, bool pressed)
	{
		Touch(target);
		target.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
	}

	/// A tap on target: sends OnClick to it.
	public static void Click(GameObject target)
	{
		Touch(target);
		target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	/// The touch's screen point is the target's world position seen by the orthographic UI camera, whose
	/// position is the centre of the screen and whose orthographicSize is half the screen's height.
	static void Touch(GameObject target)
	{
		hoveredObject = target;
		Input.mousePosition = ScreenPoint(target.transform.position);
	}
	public static Vector3 ScreenPoint(Vector3 world)
	{
		Camera cam = mainCamera;
		Vector3 p = (world - cam.transform.position) * (Screen.height / (2f * cam.orthographicSize));
		return new Vector3(p.x + Screen.width / 2f, p.y + Screen.height / 2f, 0f);
	}
}
