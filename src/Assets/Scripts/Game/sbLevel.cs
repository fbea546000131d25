/*
 * Abstract singleton base for a grid level, holding the shared turn, ammo, combo and zoom logic
 * that concrete level types build on. LoadLevel parses level XML into stageXml, lays the cells out
 * on a centred grid and skins boundary tiles through UpdateBoundaries. A turn runs from
 * OnBubbleClicked, which spends one ammo, through OnBurst and DecreaseDropCount, which count the
 * drops in play, to OnEndOfTurn, which pays out combo ammo and decides between OnLevelComplete,
 * OnLevelFailed and another turn. Update and FixedUpdate drive the kill zoom, the slow-motion
 * effect, the opening zoom started by BeginInitialZoom and a timer that splashes drops left in
 * play too long.
 */
using System;
using UnityEngine;
using System.Collections;
using System.IO;
using System.Xml;
using System.Globalization;

public abstract class sbLevel : SingletonMonoBehaviour<sbLevel>
{
	public enum LevelType
	{
		survival,
		boss,
		puzzle,
		editor,
		editorPlay
	}

	public enum LevelStatus
	{
		inProgress,
		completed
	}

	/// <summary>
	/// Every third combo within a turn is worth one extra drop of ammo, paid out in OnEndOfTurn.
	/// </summary>
	public const int extraDropCombos = 3;
	public const float cellSize = 128.0f;
	public const int minimunSafeDropAmount = 2;
	private const float _zoomValue = 2f;
	public const float initialZoomDurationAmount = 5f;
	/// <summary>
	/// Seconds the zoom-in takes; zooming out uses a quarter of this.
	/// </summary>
	private float _zoomTime = 2f;

	public XmlNode levelXml;
	public string levelData;
	public string levelName;
	public string folderName;
	public sbCell[]cells;
	public Vector2 gridSize;
	public int ammo;	// Current ammo balance
	public int maxAmmo;	// Max amount of ammo allowed
	public int score;
	public float killSwitchTimer;
	public XmlDocument stageXml = new XmlDocument();
	/// <summary>
	/// Seconds that drops may stay active before FixedUpdate splashes them all.
	/// </summary>
	public float killSwitchTimerLimit = 10;

	public Type type {get; protected set;}
	public bool isIdle {get; set;}
	public bool isPaused {get; protected set;}
	public int currentTurnBurstAmount {get; set;}
	public int maxNumOfTargets {get; set;}	// Max amount of monster can be placed at the start of the level
	public int numOfTargets {get; set;}		// Current amount of monster in field
	public int numOfDrops {get; protected set;}		// Current amount of drops in field
	public int numOfCombos {get; protected set;}	// Current combo amount
	public int numOfExtraDrops {get; protected set;}// Amount of extra drops (for bonus ammo)
	public int dropsStart {get; protected set;}	// Amount of drops the player had at the start of the level
	public int dropsPlaced {get; protected set;}	// Amount of drops the player spent during the level
	public int dropsGained {get; protected set;}	// Amount of drops the player gained during the level
	public bool isCellClickedAllowed {get; set;}
	public LevelStatus levelStatus = LevelStatus.inProgress; 

	public abstract void OnLevelComplete();

	private bool _isZoomingIn;
	private bool _isZoomingOut;
	private Vector3 _zoomTarget;
	private float _startTime;
	
	private Vector3 _originalLevelScale;
	private Vector3 _originalAuraScale;
	private Vector3 _originalAuraPosition;
	
	private bool _slowMotion;
	private GameObject _aura;
	private Vector3 _originalLevelPosition;
	
	public float lastKillSlowMotionSlope  = 0.85f;
	public float lastKillSlowMotionLimit = 0.0002f;

	public Color currentLevelBubbleColor = new Color ();

	public event System.Action loadLevelEvent;
	public event System.Action onEndOfTurnEvent;
	public event System.Action onAllMonstersDead;
	public event Action<sbBubble> onBubbleClickedEvent;
	public event Action<sbCell> onCellClickedEvent;

	public virtual LevelType levelType
	{
		get
		{
			return LevelType.editor;
		}
	}

	/// <summary>
	/// A missing maxAmmo attribute makes the cap equal to the starting ammo; a missing ammo
	/// attribute makes int.Parse throw.
	/// </summary>
	public virtual void LoadFromXml(XmlNode levelNode)
	{
		levelXml = levelNode;
		ammo = int.Parse(levelNode.Attributes.GetNamedItem("ammo").Value);
		maxAmmo = (levelNode.Attributes.GetNamedItem("maxAmmo") != null) ? int.Parse(levelNode.Attributes.GetNamedItem("maxAmmo").Value) : ammo;
		score = 0;
	}

	/// <summary>
	/// Resets the per-level counters, rebuilds every child object from the level XML, then fires
	/// loadLevelEvent. Passing null reuses whatever stageXml already holds. It also records the
	/// fitted scale and position that the zoom code later returns to.
	/// </summary>
	public virtual void LoadLevel(string levelData)
	{
		DestroyOnNewStage();
		isIdle = true;
		numOfTargets = 0;
		maxNumOfTargets = 0;
		numOfDrops = 0;
		numOfCombos = 0;
		isCellClickedAllowed = true;
		currentTurnBurstAmount = 0;
		dropsStart = 0;
		dropsPlaced = 0;
		dropsGained = 0;

		if (levelData != null)
		{
			stageXml.LoadXml(levelData);
		}

		// Destroy any remains drops
		int nbOfChildren = transform.childCount;
		// Children named "Drop…" are kept and skipped by advancing j; any other child is destroyed
		// at once, which shifts the next child down into slot j, so j stays put and the loop still
		// visits nbOfChildren entries.
		for (int i = 0, j = 0; i < nbOfChildren; ++i)
		{
			if (transform.GetChild(j).name.StartsWith("Drop"))
			{
				j++;
			}
			else
			{
				DestroyImmediate(transform.GetChild(j).gameObject);
			}
		}

		XmlNode levelNode = stageXml.SelectSingleNode("/level");
		gridSize = new Vector2(float.Parse(levelNode.Attributes.GetNamedItem("gridWidth").Value), float.Parse(levelNode.Attributes.GetNamedItem("gridHeight").Value));

		// Apply scale on level to fit on the screen
		int w = 1 + (int)gridSize.x + 1;
		int h = 1 + (int)gridSize.y + 1;

		float yScale = (950.0f / (h * cellSize));
		float xScale = (1200.0f / (w * cellSize));

		// Fits the grid into 1200 by 950 units without enlarging it: an 8x8 layout is 1024 units
		// wide, so xScale is about 1.17, yScale about 0.93, and the scale used is 0.93.
		float final = Mathf.Min(1, Mathf.Min(xScale, yScale));
		transform.localScale = new Vector3(final, final, 1);
		transform.localPosition = new Vector3(-29.44f, -4.0f* 16*final);

		// Create cells
		int index = 0;
		// Starting point is the centre of the top-left cell: for w = 8, x = (128 - 1024) / 2 =
		// -448, so the columns are centred on zero.
		float x = (cellSize - w * cellSize) / 2.0f;
		float y = -(cellSize - h * cellSize) / 2.0f;

		XmlNode cellsNode = levelNode.SelectSingleNode("/level/cells");

		// XML cells are read row by row, and each array index also becomes the cell's id;
		// sbLevelBlitz depends on this order.
		cells = new sbCell[cellsNode.ChildNodes.Count];
		foreach(XmlNode cellNode in cellsNode.ChildNodes)
		{
			cells[index] = sbCell.Create(gameObject, cellNode.Attributes);
			cells[index].id = index;
			// Names follow row x column with two digits each, so index 9 with w = 8 becomes
			// "01x01".
			cells[index].name = (index / w).ToString("D2") + "x" + (index % w).ToString("D2");
			cells[index].transform.localPosition = new Vector3(x, y);
			x += cellSize;
			// After the last cell of a row, x rewinds to the first column and y moves one row
			// down.
			if ((index + 1) % w == 0)
			{
				x -= cellSize * w;
				y -= cellSize;
			}
			index++;
		}

		// Define bondaries (those are cells that don't have elements but can have creatures
		UpdateBoundaries();

		// Create decos
		GameObject decos = NGUITools.AddChild(gameObject);
		decos.name = "Deco";

		XmlNode decosNode = levelNode.SelectSingleNode("/level/decos");
		if (decosNode != null)
		{
			foreach(XmlNode decoNode in decosNode.ChildNodes)
			{
				XmlNode zNode = decoNode.Attributes.GetNamedItem("z");
				XmlNode scaleNode = decoNode.Attributes.GetNamedItem("scale");
				XmlNode rotationNode = decoNode.Attributes.GetNamedItem("rotation");
				GameObject deco = NGUITools.AddChild(decos, (GameObject)Resources.Load("Decos/" + decoNode.Attributes.GetNamedItem("name").Value));
				// Position, scale and rotation use the invariant culture, so a decimal point
				// parses the same under any locale; z defaults to 0.
				deco.transform.localPosition = new Vector3(float.Parse(decoNode.Attributes.GetNamedItem("x").Value, CultureInfo.InvariantCulture), float.Parse(decoNode.Attributes.GetNamedItem("y").Value, CultureInfo.InvariantCulture), zNode != null ? float.Parse(zNode.Value, CultureInfo.InvariantCulture) : 0.0f);
				if (scaleNode != null)
				{
					deco.transform.localScale = new Vector3(float.Parse(scaleNode.Value, CultureInfo.InvariantCulture), float.Parse(scaleNode.Value, CultureInfo.InvariantCulture));
				}
				if (rotationNode != null)
				{
					deco.transform.localEulerAngles = new Vector3(0.0f, 0.0f, float.Parse(rotationNode.Value, CultureInfo.InvariantCulture));
				}
				deco.name = decoNode.Attributes.GetNamedItem("name").Value;
			}
		}
		sbTileManager.SetColors (sbGameData.Instance.currentWorldId);
		if (loadLevelEvent != null)
		{
			loadLevelEvent();
		}
		// Restores normal speed in case a previous level left slow motion or a pause running.
		Time.timeScale = 1;
		_originalLevelScale = transform.localScale;
		_originalLevelPosition = transform.localPosition;
		
		// Kept so the zoom code can scale and move the tile manager's aura in step with the level.
		_aura = SingletonMonoBehaviour<sbTileManager>.Instance.aura.gameObject;
	}

	/// <summary>
	/// Picks a border sprite for each boundary cell from which of its eight neighbours are also
	/// boundary cells, and puts non-boundary cells behind them.
	/// </summary>
	public void UpdateBoundaries()
	{
		// Define bondaries (those are cells that don't have elements but can have creatures)
		int w = (int)gridSize.x + 2;
		int h = (int)gridSize.y + 2;
		for (int i = 0; i < cells.Length; i++)
		{
			sbCell cell = cells[i];
			if (cell.type == sbCell.Type.boundary)
			{
				int maxCell = w * h - 1;
				cell.background.sortingOrder = -6;	// Move to foreground
				// Neighbour indices are clamped to the array ends, so a cell in the first or last
				// row reads its own or a nearby cell instead of going out of range.
				bool left = cells[Mathf.Max(0, i - 1)].type == sbCell.Type.boundary;
				bool topLeft = cells[Mathf.Max(0, i - w - 1)].type == sbCell.Type.boundary;
				bool top= cells[Mathf.Max(0, i - w)].type == sbCell.Type.boundary;
				bool topRight = cells[Mathf.Max(0, i - w + 1)].type == sbCell.Type.boundary;
				bool right = cells[Mathf.Min(maxCell, i + 1)].type == sbCell.Type.boundary;
				bool bottomRight = cells[Mathf.Min(maxCell, i + w + 1)].type == sbCell.Type.boundary;
				bool bottom = cells[Mathf.Min(maxCell, i + w)].type == sbCell.Type.boundary;
				bool bottomLeft = cells[Mathf.Min(maxCell, i + w - 1)].type == sbCell.Type.boundary;

				// The tests run from fully surrounded to fewer neighbours, and the first match
				// wins, so the more specific patterns must stay ahead of the looser ones below
				// them.
				if (left && topLeft && top && topRight && right && bottomRight && bottom && bottomLeft)
				{
					cell.background.sprite = sbTileManager.Instance.outside;
				}
				else if (left && top && right && bottom && bottomLeft && topRight && !bottomRight && !topLeft)
				{
					cell.background.sprite = sbTileManager.Instance.inTopLeftBottomRight;
				}
				else if (left && top && right && bottom && bottomRight && topLeft && !bottomLeft && !topRight)
				{
					cell.background.sprite = sbTileManager.Instance.inTopRightBottomLeft;
				}
				else if (left && topLeft && top && topRight && right && bottom && bottomLeft)
				{
					cell.background.sprite = sbTileManager.Instance.inTopLeft;
				}
				else if (left && topLeft && top && topRight && right && bottomRight && bottom)
				{
					cell.background.sprite = sbTileManager.Instance.inTopRight;
				}
				else if (left && top && topRight && right && bottomRight && bottom && bottomLeft)
				{
					cell.background.sprite = sbTileManager.Instance.inBottomRight;
				}
				else if (left && topLeft && top && right && bottomRight && bottom && bottomLeft)
				{
					cell.background.sprite = sbTileManager.Instance.inBottomLeft;
				}
				else if (top && topRight && right && bottomRight && bottom)
				{
					cell.background.sprite = sbTileManager.Instance.right;
				}
				else if (left && right && bottomRight && bottom && bottomLeft)
				{
					cell.background.sprite = sbTileManager.Instance.bottom;
				}
				else if (left && topLeft && top && bottom && bottomLeft)
				{
					cell.background.sprite = sbTileManager.Instance.left;
				}
				else if (left && topLeft && top && topRight && right)
				{
					cell.background.sprite = sbTileManager.Instance.top;
				}
				else if (left && topLeft && top)
				{
					cell.background.sprite = sbTileManager.Instance.outTopLeft;
				}
				else if (top && topRight && right)
				{
					cell.background.sprite = sbTileManager.Instance.outTopRight;
				}
				else if (right && bottomRight && bottom)
				{
					cell.background.sprite = sbTileManager.Instance.outBottomRight;
				}
				else if (left && bottom && bottomLeft)
				{
					cell.background.sprite = sbTileManager.Instance.outBottomLeft;
				}
				else
				{
					cell.background.sprite = sbTileManager.Instance.inside;
				}
			}
			else // Monster can go here
			{
				cell.background.sortingOrder = -9;	// Move to background
			}
		}
	}


	/// <summary>
	/// Callbacks
	/// </summary>

	public virtual void OnBubbleClicked(sbBubble bubble)
	{
		if (onBubbleClickedEvent != null)
		{
			onBubbleClickedEvent(bubble);
		}
		if (isCellClickedAllowed && ammo > 0)
		{
			ammo--;
			bubble.IncreaseBubbleSize(1);
			SingletonMonoBehaviour<sbHUDTank>.Instance.UpdateAmmo(0.5f);
			if (numOfDrops == 0)
			{
				OnEndOfTurn();
			}
			sbGameData.Instance.statsDropsUsed++;
			dropsPlaced++;
		}
	}

	public virtual void OnCellClicked(sbCell cell)
	{
		if (onCellClickedEvent != null)
		{
			onCellClickedEvent(cell);
		}
	}

	public virtual bool IsPressed()
	{
		return false;
	}

	/// <summary>
	/// Called once per burst: one target fewer, more drops in flight, and one more combo. Combos 3,
	/// 6, 9… each add to dropsGained and the combo meter, combo 10 updates an achievement, and the
	/// biggest-combo stat keeps the highest count.
	/// </summary>
	public virtual void OnBurst(int numOfDrops, sbCell cell)
	{
		numOfTargets--;
		currentTurnBurstAmount++;
		this.numOfDrops += numOfDrops;
		if (++numOfCombos % extraDropCombos == 0)
		{
			dropsGained++;
			SingletonMonoBehaviour<sbHUDTank>.Instance.IncrementComboMeter(1);
		}
		if(numOfCombos == 10)
		{
			GameServiceManager.UpdateAchievement("superCombo", 1);
		}
		sbGameData.Instance.statsBiggestCombo = Mathf.Max(sbGameData.Instance.statsBiggestCombo, numOfCombos);
	}

	/// <summary>
	/// Turn end is tied to the in-flight drop count reaching exactly zero.
	/// </summary>
	public virtual void DecreaseDropCount()
	{
		if (--numOfDrops == 0)
		{
			OnEndOfTurn();
		}
	}

	/// <summary>
	/// Bonus drops are only counted here and are added to ammo at the next OnEndOfTurn.
	/// </summary>
	public void GainExtraDrop(int ammoCount)
	{
		dropsGained += ammoCount;
		numOfExtraDrops += ammoCount;
		SingletonMonoBehaviour<sbHUDTank>.Instance.IncrementComboMeter(ammoCount);
	}

	/// <summary>
	/// Pays out combo ammo (numOfCombos / 3 plus extra drops), capped at maxAmmo. Example: ammo 9,
	/// max 10, 7 combos and 1 extra drop gives 9 + 2 + 1 = 12, so ammo becomes 10 and a surplus of
	/// 2 goes to the HUD. It then resets the combo counters and ends the turn on every cell. Last,
	/// it decides the outcome: the level is complete when no targets remain (not for boss levels),
	/// it fails when ammo is zero, and otherwise the level goes back to idle.
	/// </summary>
	public virtual void OnEndOfTurn()
	{
		ammo += numOfCombos / extraDropCombos;
		ammo += numOfExtraDrops;
		int surplus = Mathf.Max(0, ammo - maxAmmo);
		ammo = Mathf.Min(ammo, maxAmmo);
		SingletonMonoBehaviour<sbHUDTank>.Instance.UpdateAmmo(0.5f);
		SingletonMonoBehaviour<sbHUDTank>.Instance.SurplusEffect(surplus);
		numOfCombos = 0;
		numOfExtraDrops = 0;
		foreach(sbCell cell in cells)
		{
			cell.OnEndOfTurn();
		}
		if (numOfTargets == 0 && !(SingletonMonoBehaviour<sbLevel>.Instance is sbLevelBoss))
		{
			if (onAllMonstersDead != null)
			{
				onAllMonstersDead();
			}
			// Invoke works by method name, so a subclass override of OnLevelComplete or
			// OnLevelFailed runs after the one-second delay.
			Invoke("OnLevelComplete", 1.0f);
		}
		else if (ammo == 0)
		{
			Invoke("OnLevelFailed", 1.0f);
		}
		else
		{
			isIdle = true;
		}
		SingletonMonoBehaviour<sbHUDTank>.Instance.CloseComboMeter();
		if (onEndOfTurnEvent != null)
		{
			onEndOfTurnEvent();
		}
		// Reset last so that onEndOfTurnEvent listeners can still read this turn's burst count.
		currentTurnBurstAmount = 0;
	}

	/// <summary>
	/// Pausing freezes all scaled time through Time.timeScale. A request is ignored while the
	/// tutorial has paused the game.
	/// </summary>
	public virtual void SetPause(bool isPaused)
	{
		if(sbTutorial.Instance != null)
		{
			//Cannot pause as result of message box from tutorial
			if(sbTutorial.isPaused)
				return;
		}
		Time.timeScale = isPaused ? 0 : 1;
		this.isPaused = isPaused;
	}

	/// <summary>
	/// Marks the level as no longer in progress before the loading check, so the status changes
	/// even when the HUD reaction is skipped.
	/// </summary>
	public virtual void OnLevelFailed()
	{
		levelStatus = LevelStatus.completed; 
		
		if(SingletonMonoBehaviour<sbMainController>.Instance.isLoading)
			return;
		isIdle = false;
		SingletonMonoBehaviour<sbHUDController>.Instance.OnOutOfDrops();
	}
	
	public bool isTutorial()
	{
		return sbTutorial.Instance != null;
	}

	/// <summary>
	/// Saves the current transforms so the zoom-out can restore them, and starts the slow-motion
	/// effect. Doubling the scale moves a cell at p to 2p, so moving to -2p brings that cell to the
	/// centre.
	/// </summary>
	public void ZoomInOnCell(Vector3 cellPos)
	{
		_originalLevelScale = transform.localScale;
		_originalLevelPosition = transform.localPosition;
		_originalAuraScale = _aura.transform.localScale;
		_originalAuraPosition = _aura.transform.localPosition;
		
		_startTime = Time.time;
		 _zoomTarget = cellPos*-_zoomValue;
		_isZoomingIn = true;
		
		_slowMotion = true;
		
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Zoom Warp_Short"));
	}

	public void ZoomOutFromCell()
	{		
		_startTime = Time.time;
		_isZoomingIn = false;
		_isZoomingOut = true;
	}
	
	
	public float initialZoomOutValue = .55f;	// %
	private float _initialTime;
	private bool _isLevelInitializing;
	private Vector3 _initialTMScale, _initialVignetteScale;

	/// <summary>
	/// Coroutine that starts the level shrunk to 55% with the tile manager, enlarges the vignette
	/// by the inverse, then after half a second lets FixedUpdate ease them back. It reads
	/// _originalLevelScale, so LoadLevel must have run first.
	/// </summary>
	protected IEnumerator BeginInitialZoom()
	{
		// Zoom out level
		Vector3 initialScale = new Vector3(transform.localScale.x * initialZoomOutValue, transform.localScale.y * initialZoomOutValue, transform.localScale.z);
		transform.localScale = initialScale;

		// Zoom out TM 
		_initialTMScale = SingletonMonoBehaviour<sbTileManager>.Instance.transform.localScale;
		Vector3 initialScaleTM = new Vector3(SingletonMonoBehaviour<sbTileManager>.Instance.transform.localScale.x * initialZoomOutValue, SingletonMonoBehaviour<sbTileManager>.Instance.transform.localScale.y * initialZoomOutValue, SingletonMonoBehaviour<sbTileManager>.Instance.transform.localScale.z);
		SingletonMonoBehaviour<sbTileManager>.Instance.transform.localScale = initialScaleTM;
		
		_initialVignetteScale = SingletonMonoBehaviour<sbTileManager>.Instance.vignette.transform.localScale;
		SingletonMonoBehaviour<sbTileManager>.Instance.vignette.transform.localScale *= 1.0f / initialZoomOutValue;

		// Wait 1/2 sec and start lerping ..
		yield return new WaitForSeconds(0.5f);

		_initialTime = Time.time;
		_isLevelInitializing = true;
	}	

	protected virtual void FixedUpdate()
	{
		if (_isLevelInitializing)
		{
			float timer = Time.time - _initialTime;
			// r reaches 1 after five seconds, when Lerp returns the target exactly. Because each
			// step lerps from the current value, the motion eases out before that.
			float r = timer / initialZoomDurationAmount; // 5 sec 
			transform.localScale = Vector3.Lerp(transform.localScale, _originalLevelScale, r);
			SingletonMonoBehaviour<sbTileManager>.Instance.transform.localScale = Vector3.Lerp(SingletonMonoBehaviour<sbTileManager>.Instance.transform.localScale, _initialTMScale, r);
			SingletonMonoBehaviour<sbTileManager>.Instance.vignette.transform.localScale = Vector3.Lerp(SingletonMonoBehaviour<sbTileManager>.Instance.vignette.transform.localScale, _initialVignetteScale, r);
			
			// Stops as soon as either axis reaches its original scale.
			if (transform.localScale.x >= _originalLevelScale.x || transform.localScale.y >= _originalLevelScale.y)
			{
				_isLevelInitializing = false;
			}
		}

		// The timer counts only while drops are active. After the limit it splashes every active
		// drop so that a stuck drop cannot hold the turn open.
		if (sbDrop.activeDrops != null && sbDrop.activeDrops.Count > 0)
		{
			killSwitchTimer += Time.deltaTime;
		
			//We allow idle drops
			if(killSwitchTimer > killSwitchTimerLimit)
			{
				killSwitchTimer = 0;
				foreach(GameObject drop in sbDrop.activeDrops)
				{
					drop.GetComponent<sbDrop>().Splash ();	//Just kill it
				}	
			}
		}

	}

	protected virtual void Update()
	{
		if(isPaused)
		{
			return;
		}
		
		// Uses Time.time, which is scaled, so the zoom-in slows down while slow motion is
		// shrinking timeScale.
		if (_isZoomingIn)
		{
			float timer = Time.time - _startTime;
			float r = timer / _zoomTime;

			// The target vector has z = 0, so the z values are clamped below to 0.01 to keep the
			// level from collapsing on that axis.
			Vector3 newScale = Vector3.Lerp(transform.localScale, new Vector3(_originalLevelScale.x * _zoomValue, _originalLevelScale.y * _zoomValue), r);
			Vector3 newLocPos = Vector3.Lerp(transform.localPosition, _zoomTarget, r);
			newScale.z = newScale.z < 0.01f ? 0.01f: newScale.z;
			newLocPos.z = newLocPos.z < 0.01f ? 0.01f: newLocPos.z;

			transform.localScale = newScale;
			transform.localPosition = newLocPos;

			
			_aura.transform.localScale = Vector3.Lerp(_aura.transform.localScale, new Vector3(_originalAuraScale.x*_zoomValue, _originalAuraScale.y*_zoomValue), r);
			_aura.transform.localPosition =  Vector3.Lerp(_aura.transform.localPosition, _zoomTarget,r);
			
			if (r >= 1)
			{
				_isZoomingIn = false;
			}
		}
		if (_isZoomingOut)
		{
			float timer = Time.time - _startTime;
			// Zooming out takes 2 / 4 = 0.5 seconds, back to the transforms saved by ZoomInOnCell.
			float r = timer / (_zoomTime/4.0f);

			Vector3 newScale = Vector3.Lerp(transform.localScale, new Vector3(_originalLevelScale.x, _originalLevelScale.y), r);
			Vector3 newLocPos = Vector3.Lerp(transform.localPosition, _originalLevelPosition, r);
			newScale.z = newScale.z < 0.01f ? 0.01f: newScale.z;
			newLocPos.z = newLocPos.z < 0.01f ? 0.01f: newLocPos.z;

			transform.localScale = newScale;
			transform.localPosition = newLocPos;
			
			_aura.transform.localScale =  Vector3.Lerp(_aura.transform.localScale, new Vector3(_originalAuraScale.x, _originalAuraScale.y), r);
			_aura.transform.localPosition =  Vector3.Lerp(_aura.transform.localPosition, _originalAuraPosition,r);
			if (r >= 1)
			{
				_isZoomingOut = false;
				HandleZoomOut();
			}
		}
		// timeScale is multiplied by 0.85 each frame, so it falls below 0.0002 after about 53
		// frames. Normal speed is then restored, and the zoom-out is scheduled 0.7 seconds later.
		if (_slowMotion)
		{
			Time.timeScale = Time.timeScale * lastKillSlowMotionSlope;
			if(Time.timeScale < lastKillSlowMotionLimit)
			{
				Time.timeScale = 1.0f;
				_slowMotion = false;
				NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Mega Splash_1"));
				Invoke("ZoomOutFromCell", .7f);
			}
		}
	}

	/// <summary>
	/// Hook for subclasses, called once when a zoom-out finishes.
	/// </summary>
	protected virtual void HandleZoomOut()
	{
	}
    
	/// <summary>
	/// Destroy is deferred to the end of the frame, so tagged objects still exist for the rest of
	/// the current frame.
	/// </summary>
	protected virtual void DestroyOnNewStage()
	{
		GameObject[] itemToDestroy = GameObject.FindGameObjectsWithTag("DestroyOnNewStage");
		for(int i=0; i<itemToDestroy.Length; i++)
		{
			Destroy(itemToDestroy[i]);	
		}
	}

}
