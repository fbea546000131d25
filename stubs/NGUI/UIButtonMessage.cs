// Stand-in for NGUI 3's UIButtonMessage (NGUI, not on this machine): a tap on its object sends functionName,
// with the tapped object, to target (or to its own object when target is not set).
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName = "";

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		(target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
