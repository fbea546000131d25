using UnityEngine;

/// <summary>
/// Put on a popup to close every other open popup when it starts.
/// </summary>
public class sbPopupCloser : MonoBehaviour { 
	private void Start () {
		// When this script is active close every other popup that is open
		sbPopup[] popups = (sbPopup[]) FindObjectsOfType(typeof(sbPopup));
		// Needs an sbPopup on the same object for the receiver re-pointing below.
		sbPopup openedPopup = GetComponent<sbPopup>();
		
		// FindObjectsOfType only returns active objects, so inactive popups are left as they are.
		foreach(sbPopup popup in popups) {
			// Close it, unless its the popup we have opened
			if(popup.gameObject != gameObject) {
				popup.OnClose();
				// What the closed popup was opened over is now under ours
				if(openedPopup._prevReceiver == popup.gameObject)
					openedPopup._prevReceiver = SingletonMonoBehaviour<sbMainController>.Instance.selectedObject;
			}
		}
		
		// Closing gave the selection back to what was under the closed popups: ours keeps it
		SingletonMonoBehaviour<sbMainController>.Instance.selectedObject = gameObject;
	}
}
