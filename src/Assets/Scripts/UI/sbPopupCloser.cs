using UnityEngine;

public class sbPopupCloser : MonoBehaviour { 
	private void Start () {
		// When this script is active close every other popup that is open
		sbPopup[] popups = (sbPopup[]) FindObjectsOfType(typeof(sbPopup));
		
		foreach(sbPopup popup in popups) {
			// Close it, unless its the popup we have opened
			if(popup.gameObject != gameObject) {
				popup.OnClose();
			}
		}
	}
}
