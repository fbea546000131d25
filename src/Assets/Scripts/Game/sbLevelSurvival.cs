/*
 * Runs a survival level made of stages, one child node of the level XML for each stage.
 * LoadNextLevel loads each stage's board, applies a random variation with upgrades from gadgets,
 * and sets which HUD elements and tutorial are shown. When a stage is cleared, OnLevelComplete
 * either starts a transition or ends the level with 1 or 2 stars depending on bonusScore. During a
 * transition FixedUpdate scrolls the board off to the left, loads the next stage, then scrolls it
 * back in. Each burst adds to the score using the combo count and a multiplier.
 */
using System;
using System.Xml;
using UnityEngine;

[ExecuteInEditMode]
public class sbLevelSurvival : sbLevel {
	
	/// <summary>
	/// These values are negative because the board scrolls left; the speed grows by -0.002 each
	/// fixed step until it reaches about -0.1, which takes around 50 steps.
	/// </summary>
	private const float distanceToMove = -5f;
	private const float acceleration = -0.002f;
	private const float maxSpeed = -0.1f;

	public int bonusScore { get; protected set; }
	public int variationNumber { get; protected set; }
	public string variationId { get; protected set; }
	public int variationCount { get; protected set; }
	public int stageCount { get { return levelXml == null ? 0 : levelXml.ChildNodes.Count; } }
	public int stageId { get { return _stageId; } }
	/// <summary>
	/// True while the scroll is in state 1 (moving out) or state 2 (moving in).
	/// </summary>
	public bool isTransitioning { get { return !(_scrollState == 0); } }

	protected int _scrollState = 0;
	private float _speed;
	private sbPopupSurvivalProgression _progressionPopup;
	
	public static new sbLevelSurvival Instance {
		get { return (sbLevelSurvival)sbLevel.Instance; }
	}
	
	public override LevelType levelType { 
		get { return LevelType.survival; }
	}
	
	protected int _stageId = 0;
	protected float _scoreMultiplier;

	void Start() {
		LoadNextLevel();
		// This overrides the isIdle = false that LoadNextLevel sets, so on the first stage the
		// player can act straight away.
		isIdle = true;


		// Check if the tutorial setup is created
		// (used in puzzle when the tutorial is reset to level 0)
		if( sbTutorial.Instance != null ) sbTutorial.Instance.SetActive(true);
	}
	
	public override void LoadFromXml(XmlNode levelNode) {
		base.LoadFromXml(levelNode);
		_stageId = 0;
		
		// An enabled morePoints gadget replaces the default combo multiplier rather than
		// multiplying it.
		_scoreMultiplier = sbGadget.gadgets[sbGadget.Type.morePoints].isEnabled ? sbGadget.gadgets[sbGadget.Type.morePoints].effectValue : sbGameData.scoreComboMultiplier;
		
		bonusScore = int.Parse(levelNode.Attributes.GetNamedItem("bonusValue").Value);
	}
	
	public virtual void LoadNextLevel() {
		// _stageId is the index of the stage about to load; it is incremented at the end, so
		// afterwards it equals the number of stages loaded.
		var attributes = levelXml.ChildNodes.Item(_stageId).Attributes;
		levelName = attributes.GetNamedItem("file").Value;		
		LoadLevel(sbTools.LoadTextAsset("Levels/" + levelName));
		
		XmlNode variations = stageXml.SelectSingleNode("/level/variations");
		if(variations != null && variations.ChildNodes.Count > 0) {
			variationCount = variations.ChildNodes.Count;
			// The int overload of Random.Range excludes the max value, so it picks an index from 0
			// to variationCount - 1.
			variationNumber = UnityEngine.Random.Range(0, variationCount);
			
			XmlNode variation = variations.ChildNodes.Item(variationNumber);
			variationId = variation.Attributes.GetNamedItem("ID").Value;
			
			LoadVariation(variation.InnerText);
		}
		
		// The tank is hidden whenever the hideTank attribute exists, whatever its value.
		sbHUDTank.Instance.gameObject.SetActive(attributes.GetNamedItem("hideTank") == null);
		
		// Digits 1, 2 and 3 hide undo, transmute and extra drop, so "13" hides undo and extra
		// drop. Without the attribute, the visibility from the previous stage stays as it was.
		if(attributes.GetNamedItem("hidePowerUps") != null) {
			string powerUpsHidden = attributes.GetNamedItem("hidePowerUps").Value;
			sbPowerUp.undo.SetVisible(!powerUpsHidden.Contains("1"));
			sbPowerUp.transmute.SetVisible(!powerUpsHidden.Contains("2"));
			sbPowerUp.extraDrop.SetVisible(!powerUpsHidden.Contains("3"));
		}

		// See if controllers are in use ...
		XmlNode controller = attributes.GetNamedItem("controller");
		if( controller != null )
		{
			sbTutorial.Create( controller.Value );
		}
		// .. or just check for the localized text (which may contain the tutorial controls)
		// (this is deprecated, so all levels should reference a proper controller)
		else
		{
			// Takes the second segment of the path, so levelName must contain a '/'.
			string tutorialKey	= levelName.Split('/')[1];
			string localization	= Localization.Localize(tutorialKey);

			// Check if the tutorial text is found
			if( !localization.Equals( tutorialKey ) )
			{
				sbTutorial.Create("sbTutorialText");
			}
		}
		
		dropsStart = ammo; //this is actually "drop index" or "number of drops in this stage"
		_stageId++;
		isIdle = false;
		
		// The opening zoom only plays for the first stage.
		if(_stageId == 1) {
			StartCoroutine(BeginInitialZoom());
		}
	}
	
	public bool LevelCanShowLastChanceExtraDrop() {
		// _stageId - 1 is the stage that is currently loaded, because LoadNextLevel has already
		// incremented the counter.
		var previousLevelAttr = levelXml.ChildNodes.Item(_stageId - 1).Attributes;
		if(previousLevelAttr.GetNamedItem("hidePowerUps") != null) {
			string powerUpsHidden = previousLevelAttr.GetNamedItem("hidePowerUps").Value;
			Debug.Log("LevelCanShowLastChanceExtraDrop: " + powerUpsHidden);
			return !powerUpsHidden.Contains("3");
		}
		else {
			return true;
		}
	}
	
	/// <summary>
	/// The variation data is a comma-separated list of "order:size" pairs, where order indexes into
	/// cells. Each bonus array holds one 1 per upgrade that the gadget grants, followed by zeros,
	/// and is then shuffled. For example, "0:2,5:0,7:3" with one multi upgrade shuffles [1,0,0].
	/// Only cells with size above 0 take an entry from the multi array, and only sizes 1–3 take one
	/// from the size array. As a result, a 1 that falls in a slot no cell reads grants nothing.
	/// </summary>
	public void LoadVariation(string variationData) {
		string[] cellDatas = variationData.Split(',');

		int randomIdx;
		int i;
		int idx = 0;
		int bonusMutliIdx = 0;
		
		sbGadget gadgetMultiBubbleUpgrade = sbGadget.gadgets[sbGadget.Type.creatureUpgrade];
		int numOfEpicBubbles = gadgetMultiBubbleUpgrade.isEnabled ? (int)gadgetMultiBubbleUpgrade.effectValue : 0;
		int[] bonusMultiIds = new int[cellDatas.Length];
		for(randomIdx = 0, i = 0; i < numOfEpicBubbles; i++) bonusMultiIds[randomIdx++] = 1;
		for(; i < bonusMultiIds.Length; i++) bonusMultiIds[randomIdx++] = 0;
		sbTools.RandomizeArray(bonusMultiIds);
		
		sbGadget gadgetBigBubbleUpgrade = sbGadget.gadgets[sbGadget.Type.creatureInflate];
		int numOfBigBubbles = gadgetBigBubbleUpgrade.isEnabled ? (int)gadgetBigBubbleUpgrade.effectValue : 0;
		int[] bonusSizeIds = new int[cellDatas.Length];
		for(randomIdx = 0, i = 0; i < numOfBigBubbles; i++) bonusSizeIds[randomIdx++] = 1;
		for(; i < bonusSizeIds.Length; i++) bonusSizeIds[randomIdx++] = 0;
		sbTools.RandomizeArray(bonusSizeIds);
		
		foreach(string cellData in cellDatas) {
			string[] values = cellData.Split(':');
			int order = int.Parse(values[0]);
			int bubbleSize = int.Parse(values[1]);
			
			sbBubble newBubble = (sbBubble)sbBubble.Clone(cells[order]);
			newBubble.bubbleType = sbBubble.BubbleType.bubbleNormal;
			newBubble.bubbleSize = bubbleSize;
				
			// upgrade
			if(newBubble.bubbleSize > 0) {
				if(bonusMultiIds[bonusMutliIdx++] == 1) {
					newBubble.bubbleType = sbBubble.BubbleType.bubbleDouble;
					sbBubbleColor.UpdateColor(newBubble);
				}
			}
			if(newBubble.bubbleSize > 0 && newBubble.bubbleSize < 4) {
				if(bonusSizeIds[idx++] == 1) {
					// Only sizes 1–3 can grow here, so a size never goes above 4.
					newBubble.bubbleSize += 1;
				}
			}
			
			newBubble.UpdateSprite("Init");
			
			// swap the cell objects
			DestroyImmediate(cells[order].gameObject);
			cells[order] = newBubble;
		}
	}
	
	public void LoadVariation(int variationNumber) {
		// Reloads the current stage file and then applies the given variation instead of a random
		// one.
		LoadLevel(sbTools.LoadTextAsset("Levels/" + levelName));
		XmlNode variations = stageXml.SelectSingleNode("/level/variations");
		if(variations != null) {
			this.variationNumber = variationNumber;
			
			XmlNode variation = variations.ChildNodes.Item(variationNumber);
			variationId = variation.Attributes.GetNamedItem("ID").Value;
			
			LoadVariation(variation.InnerText);
		}
	}
	
	public override void OnBurst(int numOfDrops, sbCell cell) {
		base.OnBurst(numOfDrops, cell);

		// calculat the base points (smooth combo)
		float calc = (1 + numOfCombos) * _scoreMultiplier;

		// give the appropriate amount based on upgrade			
		if (sbGadget.gadgets[sbGadget.Type.criticalPoints].isEnabled && UnityEngine.Random.Range(0, 100) < sbGadget.gadgets[sbGadget.Type.criticalPoints].effectValue)
		{
			calc *= 2;
		}
		
		// if this is the third step, give a chance fora critical drops
		if(numOfCombos % extraDropCombos == 0 && 
		   sbGadget.gadgets[sbGadget.Type.criticalDrops].isEnabled && 
		   UnityEngine.Random.Range(0, 100) < sbGadget.gadgets[sbGadget.Type.criticalDrops].effectValue )
		{
				GainExtraDrop(1);
		}
		
		// finally increase the score
		score += (int) calc;
	}

	public override void OnLevelComplete() {
		if(sbMainController.Instance.isLoading) return;
		
		// If more stage nodes remain, play moves to the next stage; otherwise the whole level ends
		// here.
		if(levelXml.ChildNodes.Count > _stageId) {
			StartTransition();
		}
		else {
			levelStatus = LevelStatus.completed;
			
			// Stars depend only on the total score: reaching bonusScore gives 2 stars, otherwise
			// 1.
			int numOfStars = score >= bonusScore ? 2 : 1;

			sbHUDController.Instance.OnComplete(numOfStars);
		}
	}
	
	protected void StartTransition() {
		ammo += 1; //as "last chance" reward we gain one extra ammo	
		
		if (sbGadget.gadgets[sbGadget.Type.extraDrops].isEnabled) ammo += (int)sbGadget.gadgets[sbGadget.Type.extraDrops].effectValue;
		// The bonus drops are capped at maxAmmo.
		ammo = Mathf.Min(ammo, maxAmmo);
		
		_scrollState = 1;
		// The speed restarts at zero, so each scroll-out accelerates from rest.
		_speed = 0;

		_progressionPopup = NGUITools.AddChild(sbHUDController.Instance.gameObject, Resources.Load<GameObject>("Popups/PopupSurvivalProgression")).GetComponent<sbPopupSurvivalProgression>();
		// _stageId - 1 is the index of the stage that was just cleared.
		_progressionPopup.Setup(_stageId - 1, levelXml.ChildNodes.Count, this);		
	}
			    
    /// <summary>
    /// Handles the stage transition in three states: 0 does nothing, 1 accelerates the board and
    /// the aura left until x reaches -5, and 2 moves them back in until x reaches 0. Both the board
    /// and the aura move by the same amount each step so they stay aligned.
    /// </summary>
    protected override void FixedUpdate() {
		base.FixedUpdate();
		
		switch(_scrollState) {
			case 0:
				break; // nop
			case 1: // move out current level to the left
				if(transform.position.x > distanceToMove) {
					if(_speed > maxSpeed) {
						_speed += acceleration;
					}
					
					transform.Translate(_speed, 0, 0);
					
					sbTileManager.Instance.aura.transform.Translate(_speed, 0, 0);
				}
				else {
					_scrollState++;
					
					// increase level
					_progressionPopup.IncreaseLevel();
					
					// move the grid outside view
					Vector3 gridPosition = transform.position;
					// Mirroring the position means that a board stopped at x -5.03 restarts at
					// 5.03, so the new stage comes in from the right over the same distance.
					gridPosition.x = -gridPosition.x;
					
					Vector3 auraPosition = sbTileManager.Instance.aura.transform.position;
					auraPosition.x = -auraPosition.x;
					
					// load new level
					LoadNextLevel();
					sbHUDTank.Instance.UpdateAmmo(0.5f); //UPDATE TANK AMMO LABEL
				
					// The mirrored positions are applied after LoadNextLevel runs.
					transform.position = gridPosition;
					sbTileManager.Instance.aura.transform.position = auraPosition;
				}
				break;
			case 2: // move in new level to its target position
				if(transform.position.x > 0) {
					// State 2 keeps the final speed from state 1 and does not accelerate any
					// further.
					transform.Translate(_speed, 0, 0);
					
					sbTileManager.Instance.aura.transform.Translate(_speed, 0, 0);
				}
				else {
					// turn off progression popup
					_progressionPopup.Remove();
					_progressionPopup = null;
					
					_scrollState = 0;
					
					// hand control back to player
					isIdle = true;

					// Check if the tutorial setup is created
					if(sbTutorial.Instance != null) sbTutorial.Instance.SetActive(true);
				}
				break;
		}
	}
}
