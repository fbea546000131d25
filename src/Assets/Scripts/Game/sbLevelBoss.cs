using System;
using System.Xml;
using UnityEngine;

/// <summary>
/// A boss level: survival stages, each won by beating the boss cell with drops while it eats the creatures around it
/// </summary>
public class sbLevelBoss : sbLevelSurvival
{
	/// The bonus goal: the boss eats no more creatures than this
	public int bossMonsterEatLimit { get; private set; }
	public int monstersEaten { get; private set; }
	/// The boss cell of the current stage
	public sbBoss boss { get; private set; }
	
	public event Action onBossRegainLife;
	public event Action onBossNextLevel;
	
	public static new sbLevelBoss Instance {
		get { return (sbLevelBoss)sbLevel.Instance; }
	}
	
	public override LevelType levelType {
		get { return LevelType.boss; }
	}
	
	public override void LoadFromXml(XmlNode levelNode)
	{
		base.LoadFromXml(levelNode);
		bossMonsterEatLimit = int.Parse(levelNode.Attributes.GetNamedItem("bossMonstersEatLimit").Value);
		monstersEaten = 0;
	}
	
	public override void LoadLevel(string levelData)
	{
		base.LoadLevel(levelData);
		boss = Array.Find(cells, cell => cell is sbBoss) as sbBoss;
	}
	
	/// Called by the boss when it ate creatures (and so regained life)
	public void OnBossAte(int count)
	{
		monstersEaten += count;
		if(onBossRegainLife != null)
		{
			onBossRegainLife();
		}
	}
	
	public override void OnEndOfTurn()
	{
		base.OnEndOfTurn();
		
		// The stage ends once the boss is beaten, or when no creature is left to burst
		if(ammo > 0 && (boss.life <= 0 || numOfTargets == 0))
		{
			isIdle = false;
			Invoke("OnLevelFailed", 1.0f);
		}
	}
	
	public override void OnLevelFailed()
	{
		if(boss.life <= 0)
		{
			OnLevelComplete();
		}
		else if(numOfTargets > 0 || sbMainController.Instance.isLoading)
		{
			base.OnLevelFailed();
		}
		else
		{
			// Nothing left to burst: the boss got away
			levelStatus = LevelStatus.completed;
			isIdle = false;
			sbHUDController.Instance.OnFail();
		}
	}
	
	public override void OnLevelComplete()
	{
		if(sbMainController.Instance.isLoading) return;
		
		if(levelXml.ChildNodes.Count > _stageId)
		{
			if(onBossNextLevel != null)
			{
				onBossNextLevel();
			}
			StartTransition();
		}
		else
		{
			levelStatus = LevelStatus.completed;
			sbHUDController.Instance.OnComplete(bossMonsterEatLimit >= monstersEaten ? 2 : 1);
		}
	}
}
