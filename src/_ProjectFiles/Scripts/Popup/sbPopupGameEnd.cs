/*
 * Fills in the end-of-level popup for a win or a loss. It picks the title, sound and goal texts
 * according to whether the current level is a puzzle, boss or survival level. Setup works out two
 * flags, main goal met and bonus goal met, and two coroutines later read these flags to light one
 * or two bulbs and spawn effects. Non-survival wins start the bulb sequence right away. Survival
 * levels wait until the animated score counter reports it has finished. The back and restart
 * buttons swap so that a restart needs a second, confirming press.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

public class sbPopupGameEnd : sbPopup
{
	public UILabel					mainGoal;
	public UILabel					bonusGoal;


	public Animator					lightBulb1;
	public Animator					lightBulb2;

	public UILabel					scoreTitle;
	public UILabel					scoreValue;
	public UILabel					coinsGained;

	public UILabel					dropCostLabel;

	public enum Type
	{
		complete,
		fail
	}

	private bool					_hasMainGoal;
	private bool					_hasBonusGoal;
	private int						_coinsGained;

	// EndGame Screen 2 Buttons
	public GameObject				buttonBack;
	public GameObject				buttonContinue;
	public GameObject				buttonRestart1;
	public GameObject				buttonRestart2;

	public GameObject							contentObject;



	/// <summary>
	/// Setup must be called before the popup is used, because it also subscribes to the score
	/// counter. The reward passed in is only displayed, and this method does not add it to the
	/// player's coins.
	/// </summary>
	public void Setup(Type type, int reward)
	{
		_coinsGained = reward;

		// Music is muted for the end screen and set back to full volume only in OnRestart.
		SingletonMonoBehaviour<sbSoundManager>.Instance.SetMusicVolume(0f);

		if(type == Type.complete)
		{
			_title.text = Localization.instance.Get("adventure_win");
			
			NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Win"));
		}
		else
		{
			if(SingletonMonoBehaviour<sbLevel>.Instance is sbLevelBoss)
			{
				_title.text = Localization.instance.Get("boss_fail");
			}
			else
			{
				_title.text = Localization.instance.Get("adventure_fail");
			}
			
			NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Lose"));
		}

		scoreValue.GetComponent<sbLabelUpdater>().onTextUpdateFinished += OnTextUpdateFinished;

		dropCostLabel.text = SingletonMonoBehaviour<sbLevel>.Instance.maxAmmo.ToString();
		
		if(SingletonMonoBehaviour<sbLevel>.Instance is sbLevelPuzzle)
		{	
			mainGoal.gameObject.SetActive(true);
			mainGoal.text = Localization.instance.Get("adventure_goal_puzzle");
			
			// The bonus goal's enum value plus one, written as two digits, forms the localization
			// key, so goal value 0 gives "adventure_secondGoal01". Ammo and bubbles goals add "_1"
			// or "_2" depending on whether the bonus value is exactly 1.
			string goalString = "adventure_secondGoal"+((int)sbLevelPuzzle.Instance.bonusGoal+1).ToString("D2");
			if(sbLevelPuzzle.Instance.bonusGoal == sbLevelPuzzle.Goal.ammo || 
			   sbLevelPuzzle.Instance.bonusGoal == sbLevelPuzzle.Goal.bubbles)
			{
				if(sbLevelPuzzle.Instance.bonusValue == 1)
				{
					bonusGoal.text = Localization.instance.Get(goalString + "_1");
				}
				else
				{
					bonusGoal.text = string.Format(Localization.instance.Get(goalString + "_2"),sbLevelPuzzle.Instance.bonusValue);
				}
			}
			else if(sbLevelPuzzle.Instance.bonusGoal == sbLevelPuzzle.Goal.combo)
			{
				bonusGoal.text = string.Format(Localization.instance.Get(goalString),sbLevelPuzzle.Instance.bonusValue);
			}
			else
			{
				bonusGoal.text = Localization.instance.Get(goalString);
			}
			
			if (type == Type.complete || type == Type.fail)
			{
				_hasMainGoal = (type == Type.complete);
				// The bonus counts only when the main goal was met, so a failed puzzle never
				// lights the second bulb.
				_hasBonusGoal = _hasMainGoal && sbLevelPuzzle.Instance.HasAccomplishedBonusGoal();
			}

		}
		else if (SingletonMonoBehaviour<sbLevel>.Instance is sbLevelBoss)
		{
			mainGoal.gameObject.SetActive(true);
			mainGoal.text = Localization.instance.Get("adventure_goal_boss");
			bonusGoal.text = string.Format(Localization.instance.Get("adventure_secondGoalBoss"),sbLevelBoss.Instance.bossMonsterEatLimit);

			if(type == Type.complete || type == Type.fail) 
			{
				_hasMainGoal = (type == Type.complete);	
				// The boss bonus is met when the monsters eaten do not exceed the limit. For
				// example, limit 3 and 2 eaten gives true. This check does not depend on whether
				// the level was completed.
				_hasBonusGoal = (sbLevelBoss.Instance.bossMonsterEatLimit >= sbLevelBoss.Instance.monstersEaten);
			}
		}
		else if (SingletonMonoBehaviour<sbLevel>.Instance is sbLevelSurvival)
		{
			scoreTitle.gameObject.SetActive(true);

			scoreValue.gameObject.SetActive(true);
			scoreValue.GetComponent<sbLabelUpdater>().Set(scoreValue, 0, sbLevelSurvival.Instance.score, 2.0f, "N0");
			_hasMainGoal = (type == Type.complete);
			_hasBonusGoal = (sbLevelSurvival.Instance.score >= sbLevelSurvival.Instance.bonusScore);

			// Both values are integers, so the coin award rounds down. For example, a score of
			// 2550 with 100 score per coin adds 25. The award is added both to the displayed total
			// and to the player's saved coins.
			_coinsGained += sbLevelSurvival.Instance.score / sbGameData.scorePerCoin;
			sbGameData.Instance.UpdateCoins(sbLevelSurvival.Instance.score / sbGameData.scorePerCoin);

			bonusGoal.text = sbLevelSurvival.Instance.bonusScore.ToString("N0");
		}

		// Counting coins up and lighting bulbs happen only on a win. Survival levels are left out
		// of UpdateLightBulbs here because their bulbs are lit by
		// HandleSurvivalEndGamePopupEffects once the score counter finishes.
		if(type == Type.complete)
		{
			
			if(_coinsGained > 0)
			{
				coinsGained.gameObject.SetActive(true);

				coinsGained.GetComponent<sbLabelUpdater>().Set(coinsGained, 0, _coinsGained, 2.0f, "N0");
			}
			
			if(SingletonMonoBehaviour<sbLevel>.Instance.levelType != sbLevel.LevelType.survival)
			{
				StartCoroutine("UpdateLightBulbs");
			}
		}
	}

	private void OnTextUpdateFinished()
	{

		StartCoroutine("HandleSurvivalEndGamePopupEffects");
	}

	/// <summary>
	/// The main bulb and score effect fire at once, the bonus bulb follows 1 s later, and the
	/// speedlines effect appears 0.5 s after that. The score effect on the text is added whatever
	/// the goal results.
	/// </summary>
	private IEnumerator HandleSurvivalEndGamePopupEffects()
	{

		AddScoreFXToText(scoreValue.gameObject);
		
		if(_hasMainGoal)
		{
			lightBulb1.enabled = true;
			lightBulb1.SetTrigger("TurnONBulb");
			
			// Special Score Increase Effect
			contentObject.GetComponent<Animator>().SetTrigger("ScoreValueTrigger");
			
		}
		
		yield return new WaitForSeconds(1.0f);
		
		if (_hasBonusGoal)
		{
			AddScoreFXToText(bonusGoal.gameObject);
			
			lightBulb2.enabled = true;
			lightBulb2.SetTrigger("TurnONBulb");
			contentObject.GetComponent<Animator>().SetTrigger("BonusValueTrigger");
			
			
		}
		yield return new WaitForSeconds(0.5f); // FX-endGameMenu(Burst) should appear shortly after lighting up the bulb
		
		
		NGUITools.AddChild(base.gameObject, Resources.Load<GameObject>("Game/FX-endGameMenuSpeedlines"));
	}
	
	/// <summary>
	/// This expects the effect prefab to hold three "Particle System" children, each nested inside
	/// the one before. A queue of 3500 draws them after Unity's standard transparent queue of 3000,
	/// so they appear over the popup.
	/// </summary>
	private void AddScoreFXToText(GameObject textGameObject)
	{
		GameObject textFXgameObject = NGUITools.AddChild(textGameObject, Resources.Load<GameObject>("Game/FX-Score"));
		ParticleSystem textFX1 = textFXgameObject.transform.FindChild("Particle System").gameObject.GetComponent<ParticleSystem>();
		textFX1.renderer.material.renderQueue = 3500;
		
		ParticleSystem textFX2 = textFX1.transform.FindChild("Particle System").gameObject.GetComponent<ParticleSystem>();
		textFX2.renderer.material.renderQueue = 3500;
		
		ParticleSystem textFX3 = textFX2.transform.FindChild("Particle System").gameObject.GetComponent<ParticleSystem>();
		textFX3.renderer.material.renderQueue = 3500;
	}
	
	
	/// <summary>
	/// This is the same timing as the survival sequence, but it has a 1 s lead-in and no score
	/// effects.
	/// </summary>
	private IEnumerator UpdateLightBulbs()
	{
		yield return new WaitForSeconds(1.0f);
		
		if(_hasMainGoal)
		{
			lightBulb1.enabled = true;
			lightBulb1.SetTrigger("TurnONBulb");
		}
		
		yield return new WaitForSeconds(1.0f);
		
		if (_hasBonusGoal)
		{
			lightBulb2.enabled = true;
			lightBulb2.SetTrigger("TurnONBulb");
		}
		
		yield return new WaitForSeconds(0.5f); // FX-endGameMenu(Burst) should appear shortly after lighting up the bulb
		
		
		NGUITools.AddChild(base.gameObject, Resources.Load<GameObject>("Game/FX-endGameMenuSpeedlines"));
		
	}
	
	
	/// <summary>
	/// The first restart press only swaps in the back button and the confirming restart button.
	/// OnBack swaps them back.
	/// </summary>
	private void OnShowRestart()
	{
		buttonBack.SetActive(true);
		buttonContinue.SetActive(false);		
		buttonRestart1.SetActive(false);
		buttonRestart2.SetActive(true);
	}
	
	private void OnBack()
	{
		buttonBack.SetActive(false);
		buttonContinue.SetActive(true);		
		buttonRestart1.SetActive(true);
		buttonRestart2.SetActive(false);

		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Negative_voice"));
	}
	
	/// <summary>
	/// The popup is destroyed and the music restored only when the HUD controller accepts the
	/// restart.
	/// </summary>
	private void OnRestart()
	{
		if (SingletonMonoBehaviour<sbHUDController>.Instance.OnRestart("briretec:globlins:game win"))
		{
			Destroy(gameObject);
			SingletonMonoBehaviour<sbSoundManager>.Instance.SetMusicVolume(1f);
		}
	}


	/// <summary>
	/// This removes the handler that Setup added. Without it, the score counter would keep calling
	/// into a popup that has been disabled.
	/// </summary>
	void OnDisable()
	{
		scoreValue.GetComponent<sbLabelUpdater>().onTextUpdateFinished -= OnTextUpdateFinished;
	}

	/// <summary>
	/// While the restart confirmation is showing, closing cancels it, and otherwise closing only
	/// plays the negative voice clip.
	/// </summary>
	public override void OnClose()
	{
		if(buttonBack.activeSelf)
		{
			OnBack();
		}
		else
		{
			NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Negative_voice"));
		}
	}
}
