using UnityEngine;

/// <summary>
/// Confirms deleting the current editor map. Any close, including after a delete, reopens the level
/// editor popup.
/// </summary>
public class sbPopupEditorDeleteConfirmation : sbPopup {
	protected override void Start () {
		base.Start();
		
		// Set the selected object for native input
		SingletonMonoBehaviour<sbMainController>.Instance.selectedObject = gameObject;
	}

	/// <summary>
	/// The map is deleted before OnClose, so the level editor popup opens after it is gone.
	/// </summary>
	private void OnDelete() {
		// Delete the map
		sbEditorData.Instance.DeleteMap(sbEditorData.Instance.GetCurrenMapIndex());
		
		// Close the popup
		OnClose();
	}
	
	public override void OnClose() {
		// The base call restores the selection and queues the destroy before the editor popup is
		// shown.
		base.OnClose();
		
		// Go back to the main menu
		SingletonMonoBehaviour<sbMainController>.Instance.ShowLevelEditorPopup();
	}

	void OnBackPressed() {
		OnClose();
	}
}
