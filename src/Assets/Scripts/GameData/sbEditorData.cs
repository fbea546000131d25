using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

/// The maps made in the level editor or imported, kept in the persistent data folder:
/// SavedMapNN.xml is map NN (a level file with an <info> node: ammo, maxAmmo, bonusValue (best score),
/// and for shared maps puzzleId and facebookId (the creator)), SavedMapNN.png its screenshot.
/// The editor's unsaved changes wait in StoredMap.xml and StoredScreen.png until saved or dropped.
public class sbEditorData
{
	#region Constants
	
	public const int blankGridWidth = 7;
	public const int blankGridHeight = 5;
	public const int blankTankAmmo = 10;
	const string storedMapFile = "StoredMap.xml";
	const string storedScreenFile = "StoredScreen.png";
	
	#endregion
	
	#region Properties
	
	static sbEditorData _instance;
	public static sbEditorData Instance
	{
		get
		{
			if(_instance == null)
				_instance = new sbEditorData();
			return _instance;
		}
	}
	
	/// Raised once the current map's changes are saved
	public static event Action levelSaved;
	
	public int currentLevelId;				/// Id of the map edited or played
	public int currentHoveredIndex;			/// Index of the map centred in the maps list
	public float levelSelectionOffset;		/// Scroll offset of the maps list
	public bool currentMapInStorage;		/// StoredMap.xml holds the current map's unsaved changes
	public bool currentScreenshotInStorage;	/// StoredScreen.png holds its new screenshot
	
	public bool isDirty { get { return currentMapInStorage || currentScreenshotInStorage; } }
	
	#endregion
	
	#region Variables
	
	List<int> _ids = new List<int>();					/// Map ids, oldest first
	List<XmlDocument> _maps = new List<XmlDocument>();	/// Map levels, by index
	
	#endregion
	
	#region Methods
	
	/// Read the saved maps
	public void LoadData()
	{
		_ids.Clear();
		_maps.Clear();
		currentMapInStorage = currentScreenshotInStorage = false;
		
		foreach(string file in Directory.GetFiles(Application.persistentDataPath, "SavedMap*.xml"))
			_ids.Add(int.Parse(Path.GetFileNameWithoutExtension(file).Substring(8)));
		_ids.Sort();
		foreach(int id in _ids)
			_maps.Add(LoadXml(File.ReadAllText(MapFile(id, ".xml"))));
	}
	
	static string DataFile(string fileName)
	{
		return Application.persistentDataPath + "/" + fileName;
	}
	
	static string MapFile(int id, string extension)
	{
		return DataFile("SavedMap" + id.ToString("D2") + extension);
	}
	
	static XmlDocument LoadXml(string xml)
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(xml);
		return doc;
	}
	
	static string GetInfo(XmlDocument map, string attribute)
	{
		XmlNode node = map.SelectSingleNode("/level/info/@" + attribute);
		return node == null ? string.Empty : node.Value;
	}
	
	/// A grid of empty cells inside a ring of blocks
	static string BlankMap()
	{
		string cells = string.Empty;
		for(int y = 0; y < blankGridHeight + 2; y++)
			for(int x = 0; x < blankGridWidth + 2; x++)
				cells += "<cell type=\"" + ((x % (blankGridWidth + 1) == 0 || y % (blankGridHeight + 1) == 0) ? "boundary" : "empty") + "\" />";
		return "<level gridWidth=\"" + blankGridWidth + "\" gridHeight=\"" + blankGridHeight + "\"><info ammo=\"" + blankTankAmmo + "\" maxAmmo=\"" + blankTankAmmo + "\" bonusValue=\"0\" /><cells>" + cells + "</cells></level>";
	}
	
	#region Maps
	
	public float GetLevelSelectionOffset()
	{
		return levelSelectionOffset;
	}
	
	public int GetMapCount()
	{
		return _ids.Count;
	}
	
	/// <param name="levelInfo">The map's level xml, or empty for a blank map</param>
	public void AddNewEditorMap(string levelInfo)
	{
		int id = _ids.Count > 0 ? _ids[_ids.Count - 1] + 1 : 1;
		_ids.Add(id);
		_maps.Add(null);
		OverwriteEditorMap(levelInfo == string.Empty ? BlankMap() : levelInfo, _ids.Count - 1);
	}
	
	public void OverwriteEditorMap(string levelInfo, int index)
	{
		_maps[index] = LoadXml(levelInfo);
		File.WriteAllText(MapFile(_ids[index], ".xml"), levelInfo);
		File.Delete(MapFile(_ids[index], ".png"));
	}
	
	public void DeleteMap(int index)
	{
		File.Delete(MapFile(_ids[index], ".xml"));
		File.Delete(MapFile(_ids[index], ".png"));
		_ids.RemoveAt(index);
		_maps.RemoveAt(index);
	}
	
	public int GetEditorMapIdByIndex(int index)
	{
		return _ids[index];
	}
	
	/// <returns>The index of the current map, -1 if it doesn't exist</returns>
	public int GetCurrenMapIndex()
	{
		return _ids.IndexOf(currentLevelId);
	}
	
	/// Make the map at index the current one; unsaved changes of another map are dropped
	public void SetCurrentLevelIdFromIndex(int index)
	{
		if(_ids[index] != currentLevelId)
			DeleteCurrentMapProgress();
		currentLevelId = _ids[index];
	}
	
	public string GetFacebookIdByIndex(int index)
	{
		return GetInfo(_maps[index], "facebookId");
	}
	
	/// A map is tested once it has been won
	public bool HasLevelBeenTestedByIndex(int index)
	{
		return int.Parse(GetInfo(_maps[index], "bonusValue")) > 0;
	}
	
	public int GetTankAmmoById(int id)
	{
		return int.Parse(GetInfo(_maps[_ids.IndexOf(id)], "ammo"));
	}
	
	public int GetBestScoreById(int id)
	{
		return int.Parse(GetInfo(_maps[_ids.IndexOf(id)], "bonusValue"));
	}
	
	public bool DoesLevelScreenShotExistById(int id)
	{
		return File.Exists(MapFile(id, ".png"));
	}
	
	public Texture2D GetLevelScreenShotById(int id)
	{
		Texture2D texture = new Texture2D(128, 128);
		texture.LoadImage(File.ReadAllBytes(MapFile(id, ".png")));
		return texture;
	}
	
	#endregion
	
	#region Current map
	
	/// <returns>The <info> node of the current map, the one in storage if any</returns>
	public XmlNode GetCurrentXmlNode()
	{
		XmlDocument map = currentMapInStorage ? LoadXml(File.ReadAllText(DataFile(storedMapFile))) : _maps[GetCurrenMapIndex()];
		return map.SelectSingleNode("/level/info");
	}
	
	public int GetCurrentMapTankAmmo()
	{
		return int.Parse(GetCurrentXmlNode().Attributes.GetNamedItem("ammo").Value);
	}
	
	public int GetCurrentMapScore()
	{
		return int.Parse(GetCurrentXmlNode().Attributes.GetNamedItem("bonusValue").Value);
	}
	
	/// Keep the goals of the current map: with its unsaved changes if any or if edited, else saved
	public void StoreCurrentLevelGoals(int bestScore, int ammo, int maxAmmo)
	{
		XmlDocument map = (XmlDocument)GetCurrentXmlNode().OwnerDocument.CloneNode(true);
		XmlElement info = (XmlElement)map.SelectSingleNode("/level/info");
		info.SetAttribute("bonusValue", bestScore.ToString());
		info.SetAttribute("ammo", ammo.ToString());
		info.SetAttribute("maxAmmo", maxAmmo.ToString());
		currentMapInStorage |= sbLevel.Instance is sbLevelEditor;
		if(!currentMapInStorage)
			_maps[GetCurrenMapIndex()] = map;
		map.Save(currentMapInStorage ? DataFile(storedMapFile) : MapFile(currentLevelId, ".xml"));
	}
	
	/// Save the map and screenshot in storage as the current map's
	public void SaveCurrentMapProgress()
	{
		if(currentMapInStorage)
		{
			File.Copy(DataFile(storedMapFile), MapFile(currentLevelId, ".xml"), true);
			_maps[GetCurrenMapIndex()] = LoadXml(File.ReadAllText(MapFile(currentLevelId, ".xml")));
		}
		if(currentScreenshotInStorage)
			File.Copy(DataFile(storedScreenFile), MapFile(currentLevelId, ".png"), true);
		
		DeleteCurrentMapProgress();
		
		if(levelSaved != null)
			levelSaved();
	}
	
	/// Drop the unsaved changes of the current map
	public void DeleteCurrentMapProgress()
	{
		File.Delete(DataFile(storedMapFile));
		File.Delete(DataFile(storedScreenFile));
		currentMapInStorage = currentScreenshotInStorage = false;
	}
	
	#endregion
	
	#region Imports
	
	public string GetPuzzleIdFromRawLevelData(string levelData)
	{
		return GetInfo(LoadXml(levelData), "puzzleId");
	}
	
	/// <returns>The index of the map shared under this puzzle id, -1 if none</returns>
	public int GetMapIndexByPuzzleId(string puzzleId)
	{
		for(int i = 0; i < _maps.Count && puzzleId != string.Empty; i++)
			if(GetInfo(_maps[i], "puzzleId") == puzzleId)
				return i;
		return -1;
	}
	
	#endregion
	
	#endregion
}
