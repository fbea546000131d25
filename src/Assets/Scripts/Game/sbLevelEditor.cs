using System.Xml;
using UnityEngine;

/// <summary>
/// The level editor's grid: the current editor map, edited cell by cell through the level collider
/// </summary>
public class sbLevelEditor : sbLevel
{
	/// Covers the grid and takes the presses (its widget gives the screenshot's bounds)
	public GameObject levelCollider;
	
	private sbEditorCollider _editorCollider;
	
	public static new sbLevelEditor Instance {
		get { return (sbLevelEditor)sbLevel.Instance; }
	}
	
	public override LevelType levelType {
		get { return LevelType.editor; }
	}
	
	void Start()
	{
		// Load the current map (the one in storage while it is not saved)
		XmlNode mapNode = sbEditorData.Instance.GetCurrentXmlNode();
		LoadFromXml(mapNode);
		LoadLevel(mapNode.ParentNode.OuterXml);
		
		// Creatures are placed here, not played
		isIdle = false;
	}
	
	public override void LoadLevel(string levelData)
	{
		base.LoadLevel(levelData);
		
		levelCollider = NGUITools.AddChild(gameObject);
		levelCollider.name = "LevelCollider";
		UIWidget widget = levelCollider.AddComponent<UIWidget>();
		widget.width = (int)(cellSize * (gridSize.x + 2));
		widget.height = (int)(cellSize * (gridSize.y + 2));
		_editorCollider = levelCollider.AddComponent<sbEditorCollider>();
	}
	
	public override bool IsPressed()
	{
		return _editorCollider != null && _editorCollider.IsPressed;
	}
	
	public override void OnLevelComplete()
	{
	}
}
