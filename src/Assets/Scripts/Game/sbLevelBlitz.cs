/*
 * Endless survival mode that chains randomly built levels on one shared score and ammo pool.
 * Preload stores one level file per world, and SetupBlitz resets level, ammo and multiplier.
 * LoadBlitzLevel loads a random unlocked world's layout through the base LoadLevel, then fills its
 * empty cells from a shuffled mix of creature sizes and gadget upgrades. Bursts add combo-based
 * points, and completing a level adds ammo and score before loading the next one straight away.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class sbLevelBlitz : sbLevel
{
	// Put all sbLevel data files here
	private static string[] _levelData;

	const int _gridWidth = 8;
	const int _startingAmmo = 10;
	const int _scoreMultiplier = 10;
	const int _scoreNextLevel = 1000;

	private int _level;
	private float _powerUpMultiplier;

	public override LevelType levelType
	{
		get
		{
			return LevelType.survival;
		}
	}

	public int level
	{
		get
		{
			return _level;
		}
	}

	/// <summary>
	/// The child index doubles as the world id that LoadBlitzLevel checks for unlocking.
	/// </summary>
	public static void Preload(XmlNode levelsNode)
	{
		_levelData = new string[levelsNode.ChildNodes.Count];
		for (int i = 0; i < _levelData.Length; ++i)
		{
			_levelData[i] = levelsNode.ChildNodes.Item(i).Attributes.GetNamedItem("file").Value;
		}
	}

	/// <summary>
	/// Rebuilds cells indexed by each cell's id, so the array order holds whatever order the
	/// components are found in.
	/// </summary>
	void Start()
	{
		sbCell[] cellArray = GetComponentsInChildren<sbCell>();

		cells = new sbCell[cellArray.Length];
		for (int i = 0; i < cellArray.Length; ++i)
		{
			cells[cellArray[i].id] = cellArray[i];
		}
	}

	public void SetupBlitz()
	{
		_level = 0;
		maxAmmo = ammo = _startingAmmo;
		_powerUpMultiplier = 1.0f;
	}

	/// <summary>
	/// Needs at least one unlocked world, because the random pick indexes into the list of unlocked
	/// worlds.
	/// </summary>
	public void LoadBlitzLevel()
	{

	  List<int> availableWorldIDs = new List<int>();	//If world not unlocked
		
		for (int worldIndex = 0; worldIndex < _levelData.Length; ++worldIndex)
		{
			if (sbGameData.Instance.IsWorldUnlocked(worldIndex))
			  availableWorldIDs.Add(worldIndex);
		}
		
		int levelDataIndex = availableWorldIDs[Random.Range(0, availableWorldIDs.Count)];
	 
		LoadLevel(sbTools.LoadTextAsset(_levelData[levelDataIndex ]));
		XmlNode levelNode = stageXml.SelectSingleNode("/level");

		// Dynamic level building
		int[] offsets = new int[]{1, 1, 1, 0};
		sbTools.RandomizeArray(offsets);

		// Use nbOfElements from level file to adapt monsters count
		int nbOfElements = int.Parse(levelNode.Attributes.GetNamedItem("nbOfElements").Value);

		int nbOfCreature1 = 4 + offsets[0];
		int nbOfCreature2 = 8 + offsets[1];
		int nbOfCreature3 = 8 + offsets[2];
		int nbOfCreature4 = 5 + offsets[3];
		// Empty cells fill the rest of 36 after elements and creatures: with 4 elements, nbOfEmpty
		// = 36 - 4 - 28 = 4, and the shuffled pool has 32 entries.
		int nbOfEmpty = 36 - nbOfElements - nbOfCreature1 - nbOfCreature2 - nbOfCreature3 - nbOfCreature4;

		int nbOfCells = nbOfEmpty + nbOfCreature1 + nbOfCreature2 + nbOfCreature3 + nbOfCreature4;

		int[] cellArray = new int[nbOfCells];
		int i = 0;

		for (int j = 0; j < nbOfEmpty; ++j)
		{
			cellArray[i++] = 0;
		}

		for (int j = 0; j < nbOfCreature1; ++j)
		{
			cellArray[i++] = 1;
		}

		for (int j = 0; j < nbOfCreature2; ++j)
		{
			cellArray[i++] = 2;
		}

		for (int j = 0; j < nbOfCreature3; ++j)
		{
			cellArray[i++] = 3;
		}

		for (int j = 0; j < nbOfCreature4; ++j)
		{
			cellArray[i++] = 4;
		}

		sbTools.RandomizeArray(cellArray);

		// DoubleBlobsChance
		sbGadget doubleGadget = sbGadget.gadgets[sbGadget.Type.creatureUpgrade];
		int doubleSize = doubleGadget.state == sbGadget.State.enabled ? (int)doubleGadget.effectValue : 0;
		// The first doubleSize creatures are marked double and the marks are shuffled. Entries are
		// used only as creatures are placed.
		int[] isDoubleBubble = new int[nbOfCreature1 + nbOfCreature2 + nbOfCreature3 + nbOfCreature4];
		i = 0;
		for (int j = 0; j < doubleSize; ++j)
		{
			isDoubleBubble[i++] = 1;
		}
		for (int j = doubleSize; j < isDoubleBubble.Length; ++j)
		{
			isDoubleBubble[i++] = 0;
		}

		sbTools.RandomizeArray(isDoubleBubble);

		// ExtraPoints / InflateBlob
		sbGadget extraPointsGadget = sbGadget.gadgets[sbGadget.Type.creatureInflate];
		int extraPointsSize = extraPointsGadget.state == sbGadget.State.enabled ? (int)extraPointsGadget.effectValue : 0;
		// Sizes 1 to 3 only, because only those creatures can be inflated by one size below.
		int[] hasExtraPoints= new int[nbOfCreature1 + nbOfCreature2 + nbOfCreature3];
		i = 0;
		for (int j = 0; j < extraPointsSize; ++j)
		{
			hasExtraPoints[i++] = 1;
		}
		for (int j = extraPointsSize; j < hasExtraPoints.Length; ++j)
		{
			hasExtraPoints[i++] = 0;
		}

		sbTools.RandomizeArray(hasExtraPoints);

		int emptyIndex = 0;
		int creatureIndex = 0;
		int emptyCreatureIndex = 0;
		int creature1Index = 0;
		XmlNode cellsNode = levelNode.SelectSingleNode("/level/cells");
		// Walks the XML cells in the same order LoadLevel created them, so emptyIndex matches each
		// cell's position in cells. Each empty cell takes the next pool value: 0 keeps it empty,
		// and any other value becomes a bubble of that size. Each replacement is cloned from the
		// old cell before the old one is destroyed.
		foreach(XmlNode cellNode in cellsNode.ChildNodes)
		{
			sbCell.Type cellType = (sbCell.Type)System.Enum.Parse(typeof(sbCell.Type), cellNode.Attributes.GetNamedItem("type").Value);
			if (cellType == sbCell.Type.empty)
			{
			  int offset = cellArray[creatureIndex++];
			  
				if (offset == 0)
				{
					sbCell newCell = sbCell.Clone(cells[emptyIndex], sbCell.Type.empty);
					newCell.UpdateSprite();
					Destroy(cells[emptyIndex].gameObject);
					cells[emptyIndex] = newCell;
				}
				else
				{
					sbBubble newBubble = sbBubble.Clone(cells[emptyIndex]) as sbBubble;
					newBubble.bubbleType = sbBubble.BubbleType.bubbleNormal;
					newBubble.bubbleSize = offset;

					if (newBubble.bubbleSize > 0)
					{
						if (isDoubleBubble[emptyCreatureIndex++] == 1)
						{
							newBubble.bubbleType = sbBubble.BubbleType.bubbleDouble;
						}
					}
					if (newBubble.bubbleSize > 0 && newBubble.bubbleSize < 4) // Remove condition if we need creature with size 4
					{
						if(hasExtraPoints[creature1Index++] == 1)
						{
							newBubble.bubbleSize++;
						}
					}
					sbBubbleColor.UpdateColor(newBubble);
					newBubble.UpdateSprite("Init");
					Destroy(cells[emptyIndex].gameObject);
					cells[emptyIndex] = newBubble;
				}
			}
			else if (cellType == sbCell.Type.element)
			{
				// Element cells get their type and state from the XML. Cells of any other type are
				// left as loaded.
				sbElement newElement = sbElement.Clone(cells[emptyIndex]) as sbElement;
				newElement.elementType = (sbElement.ElementType)System.Enum.Parse(typeof(sbElement.ElementType), cellNode.Attributes.GetNamedItem("elementType").Value);
				newElement.elementState = int.Parse(cellNode.Attributes.GetNamedItem("elementState").Value);
				newElement.UpdateSprite();
				Destroy(cells[emptyIndex].gameObject);
				cells[emptyIndex] = newElement;
			}
			++emptyIndex;
		}
		isIdle = true;
	}
 
	/// <summary>
	/// The score is computed after the base call has counted this burst, so the third combo of a
	/// turn earns (1 + 3) × 10 = 40 points before multipliers. The chance checks compare
	/// Random.Range(0, 100), which gives 0 to 99, against the gadget's percentage.
	/// </summary>
	public override void OnBurst(int numOfDrops, sbCell cell)
	{
		base.OnBurst(numOfDrops, cell);
		// Award points
		float points = (1+numOfCombos) * _scoreMultiplier;
		// Anticipated powerup (SetupPowerUp)
		points *= _powerUpMultiplier;
		// Case 3_7_4
		if (sbGadget.gadgets[sbGadget.Type.morePoints].state == sbGadget.State.enabled)
		{
			points *= sbGadget.gadgets[sbGadget.Type.morePoints].effectValue;
		}
		
		// Case 3_7_5
		if(sbGadget.gadgets[sbGadget.Type.criticalPoints].state == sbGadget.State.enabled
		    && Random.Range(0, 100) < sbGadget.gadgets[sbGadget.Type.criticalPoints].effectValue)
		{
			points *= 2;
		}
		
		// Case 3_7_8
		if (numOfCombos % extraDropCombos == 0 && sbGadget.gadgets[sbGadget.Type.criticalDrops].state == sbGadget.State.enabled
		    && Random.Range(0, 100) < sbGadget.gadgets[sbGadget.Type.criticalDrops].effectValue)
		{
			// Counted as a bonus drop, added to ammo at the end of the turn.
			GainExtraDrop(1);
		}

		score += (int)points;
	}
  
	/// <summary>
	/// Instead of ending, the run carries on: bonus ammo and 1000 points are added, and the next
	/// random level loads at once. This path does not cap ammo at maxAmmo.
	/// </summary>
	public override void OnLevelComplete()
	{
		if (sbGadget.gadgets[sbGadget.Type.extraDrops].state == sbGadget.State.enabled)
		{
			ammo += (int)sbGadget.gadgets[sbGadget.Type.extraDrops].effectValue;
		}
		ammo++;
		SingletonMonoBehaviour<sbHUDTank>.Instance.UpdateAmmo(0.5f);
		score += _scoreNextLevel;
		_level++;
		LoadBlitzLevel();
	}

	/// <summary>
	/// Left empty, which skips the base handling, so running out of drops neither changes
	/// levelStatus nor notifies the HUD here.
	/// </summary>
	public override void OnLevelFailed()
	{
	}
}
