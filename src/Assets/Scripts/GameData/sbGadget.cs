/*
 * Loads gadget definitions from Xml/gadgets into a static dictionary keyed by type. The cost
 * attribute is chosen by free or paid version, and each gadget's state is kept in sync with saved
 * game data.
 */
using UnityEngine;
using System.Xml;
using System.Globalization;
using System.Collections.Generic;

public class sbGadget
{
	public static Dictionary<Type, sbGadget> gadgets;
	public enum Type
	{
		morePoints,
		creatureUpgrade,
		sale,
		extraDrops,
		criticalPoints,
		criticalDrops,
		creatureInflate
	}
	public enum State
	{
		locked,
		enabled,
		disabled
	}
	public Type type { get; private set; }
	public State state { get; private set; }
	public int cost { get; private set; }
	public float effectValue { get; private set; }
	public bool isEnabled { get { return state == State.enabled; } }

	public sbGadget(Type type, int cost, float effectValue)
	{
		this.type = type;
		// The saved integer state is cast to State, so its values follow the enum order: locked,
		// enabled, disabled.
		state = (State)sbGameData.Instance.GetGadgetState(type.ToString());
		this.cost = cost;
		this.effectValue = effectValue;
	}
	
	public static void Init()
	{
		string priceTag = sbGameData.Instance.isFreeVersion ? "costFree" : "costPaid";

		XmlDocument xml = new XmlDocument();
		xml.LoadXml(sbTools.LoadTextAsset("Xml/gadgets"));
		XmlNode g = xml.SelectSingleNode("/gadgets");
		
		gadgets = new Dictionary<Type, sbGadget>();
		
		for (int i = 0; i < g.ChildNodes.Count; i++)
		{
			Type type = (Type)System.Enum.Parse(typeof(Type), g.ChildNodes.Item(i).Attributes.GetNamedItem("type").Value);
			int cost = int.Parse(g.ChildNodes.Item(i).Attributes.GetNamedItem(priceTag).Value);
			// Invariant culture makes "1.5" parse the same on any device locale.
			float value = float.Parse(g.ChildNodes.Item(i).Attributes.GetNamedItem("value").Value, CultureInfo.InvariantCulture);
			// Indexer assignment means a repeated type replaces the earlier entry instead of
			// throwing.
			gadgets[type] = new sbGadget(type, cost, value);
		}
	}
	
	public void SetState(State state)
	{
		this.state = state;
		// The state is saved as its enum integer, the same form the constructor reads back.
		sbGameData.Instance.SetGadgetState(type.ToString(), (int)state);
	}
}
