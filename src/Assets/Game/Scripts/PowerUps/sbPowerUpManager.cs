using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class sbPowerUpManager : SingletonMonoBehaviour<sbPowerUpManager> {
	
	public Color enabledColor;
	public Color disabledColor;
	public Color selectedColor;
	
	public event Action<sbPowerUp> onPowerUpClickEvent;

	public bool isExtraDropUsed { get { return _hasUsedExtraDrop; } }
	public int numOfPowerUpsUsedInLevel { get; protected set; }

	private bool _isLevelIdle;
	private int _previousAmmo;
	private int _previousScore;
	private bool _isUndoAllowed = false;
	private bool _hasUsedExtraDrop = false;

	
	void Awake() {
		sbFacebookManager.Instance.generateNewSelectedFriend();
		sbPowerUp.undo 		= new sbPowerUp( sbPowerUp.Type.undo, 		transform.FindChild("Undo"));
		sbPowerUp.transmute	= new sbPowerUp( sbPowerUp.Type.transmute,	transform.FindChild("Transmute"));
		sbPowerUp.extraDrop	= new sbPowerUpSocial( sbPowerUp.Type.extraDrop,	transform.FindChild("ExtraDrop"));
	}
	
	public void RefreshFriendView() {
		if (sbFacebookManager.Instance.HasAvailableDropFriends() && _hasUsedExtraDrop == true) {
			sbPowerUp.extraDrop.RandomizeHelpingFriend();
			_hasUsedExtraDrop = false;
		}
	}
	
	public void SetFriendStateAsUsed() {
		if (sbFacebookManager.Instance.IsCurrentlySelectedDropFriendUsed()) {
			_hasUsedExtraDrop = true;
			(sbPowerUp.extraDrop).SetSelected (false);
			_hasUsedExtraDrop = true;
			this.EnablePowerUps ();
		}
	}
	
	void OnEnable(){
		sbLevel.Instance.loadLevelEvent += Initialize;
		sbLevel.Instance.onBubbleClickedEvent += HandleClickedCell;
		sbLevel.Instance.onEndOfTurnEvent += OnEndOfTurn;
	}
	
	void OnDisable(){
		sbLevel.Instance.loadLevelEvent -= Initialize;
		sbLevel.Instance.onBubbleClickedEvent -= HandleClickedCell;
		sbLevel.Instance.onEndOfTurnEvent -= OnEndOfTurn;
	}
	
	public void Initialize() {
		this.RefreshFriendView ();
		sbPowerUp.undo.SetEnabled(false);
		sbPowerUp.transmute.SetSelected(false);
		sbPowerUp.transmute.SetEnabled(true);
		sbPowerUp.extraDrop.SetSelected(false);
		sbPowerUp.extraDrop.SetEnabled(true);
		
		sbPowerUp.extraDrop.SetAddFriendButtonEnabled (true);
		
		// in order for rule #5 to be correct initialize to false only if there is any friend left
		// This is very important bug fix
		// if the user does not have any friends the user should have only 3 drops and not 4
		_hasUsedExtraDrop = !sbFacebookManager.Instance.HasAvailableDropFriends();

		// This flag allow us to determine if a level had powerups used (to avoid double win conditions)
		numOfPowerUpsUsedInLevel = 0;
	}
	
	public void EnablePowerUps(bool affectExtraDropPowerUp = true) {
		sbPowerUp.undo.SetEnabled(_isUndoAllowed);
		sbPowerUp.transmute.SetEnabled(true);
		if(affectExtraDropPowerUp) sbPowerUp.extraDrop.SetEnabled(true);
		
		sbPowerUp.extraDrop.SetAddFriendButtonEnabled (true);
	}
	
	public void DisabledPowerUps(bool affectExtraDropPowerUp = true) {
		if (sbPowerUp.transmute.isSelected) {
			sbPowerUp.transmute.SetSelected(false);
			sbLevel.Instance.isCellClickedAllowed = true;
		}
		if (sbPowerUp.extraDrop.isSelected && affectExtraDropPowerUp) {
			sbPowerUp.extraDrop.SetSelected(false);
		}
		
		sbPowerUp.undo.SetEnabled(false);
		sbPowerUp.transmute.SetEnabled(false);
		if(affectExtraDropPowerUp) sbPowerUp.extraDrop.SetEnabled(false);
		
		sbPowerUp.extraDrop.SetAddFriendButtonEnabled (false);
	}
	
	public void OnPowerupUndo() {
		if(sbPowerUp.undo.CanBuy() == false) return;
		if(onPowerUpClickEvent != null)
			onPowerUpClickEvent(sbPowerUp.undo);
		StartCoroutine(DoUndo());
	}
	
	public void OnPowerupExtraDrop() {
		sbPowerUp.extraDrop.SetSelected(!sbPowerUp.extraDrop.isSelected);
		if(sbPowerUp.extraDrop.isSelected && sbPowerUp.transmute.isSelected) {
			sbPowerUp.transmute.SetSelected(false);
			sbLevel.Instance.isCellClickedAllowed = true;
		}
		
		// originally this was on OnBubbleClicked but this power up can be applied outside of a clicked bubble situation
		numOfPowerUpsUsedInLevel += sbPowerUp.extraDrop.isSelected ? 1 : -1;
		
		if(onPowerUpClickEvent != null)
			onPowerUpClickEvent(sbPowerUp.extraDrop);
	}
	
	public void OnPowerupTransmute() {
		if(sbPowerUp.transmute.CanBuy() == false) return;
		sbPowerUp.transmute.SetSelected(!sbPowerUp.transmute.isSelected);
		sbLevel.Instance.isCellClickedAllowed = !sbPowerUp.transmute.isSelected;
		if(sbPowerUp.transmute.isSelected && sbPowerUp.extraDrop.isSelected) sbPowerUp.extraDrop.SetSelected(false);
		
		if(onPowerUpClickEvent != null)
			onPowerUpClickEvent(sbPowerUp.transmute);
	}
	
	void HandleClickedCell(sbBubble clickedBubble) {
		if(sbPowerUp.transmute.isSelected) {
			if(clickedBubble.bubbleType == sbBubble.BubbleType.bubbleNormal) {
				sbLevel.Instance.isCellClickedAllowed = false;
				sbPowerUp.transmute.SetSelected(false);
				StartCoroutine(DoTransmute(clickedBubble));
			}
			else {
				sbLevel.Instance.isCellClickedAllowed = false;
				NGUITools.PlaySound(sbSoundManager.Instance.GetAudioClip("Select_Negative_voice"));
				return;
			}
		}
		else if(sbPowerUp.extraDrop.isSelected) {
			sbLevel.Instance.ammo++;
			sbFacebookManager.Instance.CurrentlySelectedHelperIsUsed();
			sbPowerUp.extraDrop.SetSelected(false);
			_hasUsedExtraDrop = true;
			DisabledPowerUps();
		}
		
		DisabledPowerUps(false);

		// store score and ammo in memory (if the burst is about to happen)
		SetAmmoAndScore ();
	}

	public void SetAmmoAndScore(){
		if(sbLevel.Instance.numOfDrops == 0) {
			_previousAmmo = sbLevel.Instance.ammo;
			_previousScore = sbLevel.Instance.score;
		}
	}
	
	void OnEndOfTurn() {
		_isUndoAllowed = sbLevel.Instance.numOfTargets > 0;
		
		// the only way this can happen is non-enabling / disabling all powerups
		// in this case check if there are targets to enable undo
		if(sbLevel.Instance.numOfTargets > 0) {
			
			EnablePowerUps(false);
		}
		else {
			
			DisabledPowerUps();
		}
	}
	
	IEnumerator OnUseExtraDropPowerUp(sbBubble bubble){
		yield return new WaitForSeconds(1.0f);
		numOfPowerUpsUsedInLevel++;
	}
	
	IEnumerator DoUndo() {

		float minimumTime = 2.6f; //minimum time for the animation to run

		sbPowerUp.undo.Buy();
		DisabledPowerUps();
		sbLevel.Instance.isIdle = false;
		
		GameObject fx = NGUITools.AddChild(sbLevel.Instance.gameObject, Resources.Load<GameObject>("Game/FX-Undo"));

		float startTime = Time.realtimeSinceStartup;

		yield return new WaitForSeconds(0.2f);
		NGUITools.PlaySound(sbSoundManager.Instance.GetAudioClip("PWR_Undo"));		
		yield return new WaitForSeconds(1.0f);

		// rerturn the level to the way it was before the player clicked
		// previousScore and previousAmmo are set in SetAmmoAndScore
		sbLevel.Instance.score = _previousScore;
		sbLevel.Instance.ammo = _previousAmmo;
		sbHUDTank.Instance.UpdateAmmo(0.5f);
		sbLevel.Instance.currentTurnBurstAmount = 0;
		
		foreach(sbCell cell in sbLevel.Instance.cells) {
			if(cell.type == sbCell.Type.bubble) {
				yield return new WaitForSeconds(0.1f);
				((sbBubble)cell).StepBack();
			}
		}
		
		yield return new WaitForSeconds(0.2f);		
		while(Time.realtimeSinceStartup - startTime < minimumTime) yield return null;
		
		sbLevel.Instance.isIdle = true;
		
		Destroy(fx);
		
		numOfPowerUpsUsedInLevel++;

		_isUndoAllowed = false;
		EnablePowerUps();
	}
	
	IEnumerator DoTransmute(sbBubble bubble) {
		sbPowerUp.transmute.Buy();
		DisabledPowerUps(false);
		sbLevel.Instance.isIdle = false;
		
		GameObject fx = NGUITools.AddChild(bubble.gameObject, Resources.Load<GameObject>("Game/FX-Cloud"));
		
		NGUITools.PlaySound(sbSoundManager.Instance.GetAudioClip("PWR_Poof"));
		yield return new WaitForSeconds(0.2f);
		
		bubble.bubbleType = sbBubble.BubbleType.bubbleMulti;
		bubble.UpdateSprite("Init");
		sbBubbleColor.UpdateColor(bubble);
		
		yield return new WaitForSeconds(1.0f);
		sbLevel.Instance.OnEndOfTurn();
		
		sbLevel.Instance.isCellClickedAllowed = true;
		
		Destroy(fx);

		_isUndoAllowed = false;
		numOfPowerUpsUsedInLevel++;
		EnablePowerUps(false);	
	}
	
	public void OnAddFriends() {

		// when clicking the + do not enable powerups 
		// that's because the popup is created over the powerup which
		// causes us not to recieve an onMouseExit to retrack some of the enbaled state
		if(sbPowerUp.extraDrop.isEnabledForAddFriends) {
			sbHUDController.Instance.OnPauseButtonPressed();
			sbFacebookManager.Instance.OnSendInvites();
		}
	}
}
