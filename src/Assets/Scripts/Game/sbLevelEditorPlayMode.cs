using System.Xml;
using UnityEngine;

/// <summary>
/// Plays the current editor map; the outcome goes to the editor play mode's HUD
/// </summary>
public class sbLevelEditorPlayMode : sbLevel
{
	public static new sbLevelEditorPlayMode Instance {
		get { return (sbLevelEditorPlayMode)sbLevel.Instance; }
	}
	
	public override LevelType levelType {
		get { return LevelType.editorPlay; }
	}
	
	/// Reads the tank from the map's info node and loads the map it belongs to
	public override void LoadFromXml(XmlNode levelNode)
	{
		base.LoadFromXml(levelNode);
		LoadLevel(levelNode.ParentNode.OuterXml);
		dropsStart = ammo;
		StartCoroutine(BeginInitialZoom());
	}
	
	public override void OnBurst(int numOfDrops, sbCell cell)
	{
		base.OnBurst(numOfDrops, cell);
		score += (int)((1 + numOfCombos) * sbGameData.scoreComboMultiplier);
	}
	
	public override void OnLevelComplete()
	{
		if(sbMainController.Instance.isLoading) return;
		
		levelStatus = LevelStatus.completed;
		isIdle = false;
		
		// Keep the best score with the map's tank
		if(score > sbEditorData.Instance.GetCurrentMapScore())
		{
			sbEditorData.Instance.StoreCurrentLevelGoals(score, dropsStart, maxAmmo);
		}
		sbHUDEditorPlayMode.Instance.OnComplete();
	}
	
	public override void OnLevelFailed()
	{
		levelStatus = LevelStatus.completed;
		
		if(sbMainController.Instance.isLoading) return;
		
		isIdle = false;
		sbHUDEditorPlayMode.Instance.OnOutOfDrops();
	}
}
