/*
 * Loads the achievement definitions from the XML text asset into a static lookup keyed by
 * achievement type, and gives each one its saved progress. Each entry pairs a goal and a reward
 * read from XML with a progress value. The progress value is read from sbGameData when the entry
 * is built, and written back through the value setter. Init must run before anything reads
 * achievements, and sbGameData.Instance must already exist.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class sbAchievement
{	
	public enum Type
	{	
		allAntennas,
		allTokens,
		blitzMaster,
		world1Action,
		world2Action,
		world3Action,
		world4Action,
		world5Action,
		world1Boss,
		world2Boss,
		world3Boss,
		world4Boss,
		world5Boss,
		world6Boss,
		monsterElimination,
		blitzPowerUps
	};
	
	/// <summary>
	/// Filled only by Init. A duplicate type in the XML overwrites the earlier entry.
	/// </summary>
	public static Dictionary<Type, sbAchievement> achievements;
	
	Type _type;
	int _goal;
	int _reward;
	int _value;
	
	public static void Init()
	{    
		achievements = new Dictionary<Type, sbAchievement>();
		
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(sbTools.LoadTextAsset("Xml/achievements"));
		XmlNode xmlNode = xmlDoc.SelectSingleNode("/achievements");
		
		// Each child node of the root element needs type, goal and reward attributes. An unknown
		// type name makes Enum.Parse throw, and a non-numeric goal or reward makes int.Parse
		// throw.
		foreach (XmlNode xml in xmlNode)
		{
			Type type = (Type) System.Enum.Parse(typeof(Type), xml.Attributes.GetNamedItem("type").Value);
			int goal = int.Parse(xml.Attributes.GetNamedItem("goal").Value);
			int reward = int.Parse(xml.Attributes.GetNamedItem("reward").Value);
			
			achievements[type] = new sbAchievement(type, goal, reward);
		}
	}
	
	private sbAchievement(Type type, int goal, int reward)
	{
		_type = type;
		_goal = goal;
		_reward = reward;
		// Progress is stored in sbGameData under the enum name, for example "allTokens".
		_value = sbGameData.Instance.GetAchievementValue (_type.ToString());
	}
	
	public Type type { get { return _type; } }
	public int goal { get { return _goal; } }
	public int reward { get { return _reward; } }
	public int value
	{
		get
		{
			return _value;
		}
		set
		{
			_value = value;
			// Each assignment is saved at once, so callers never persist progress separately.
			sbGameData.Instance.SetAchievementValue(_type.ToString(), _value);
		}
	}
	/// <summary>
	/// Reaching the goal exactly counts as complete: goal 10 and value 10 gives true.
	/// </summary>
	public bool isComplete { get { return _value >= _goal; } }
}
