/*
 * Implements a grid cell holding a bubble creature that grows one size step each time a drop
 * enters it and bursts once it would pass maxBubbleDrops, firing new drops in fixed directions.
 * Create builds the object from a prefab plus an animated model, then sbBubbleColor tints it and
 * UpdateSprite passes size and type to the Animator and resizes the hit circle. Start registers
 * live bubbles with the level's target counters, and OnEndOfTurn records a one-turn size history
 * that StepBack uses to undo. Armor bubbles flip a shield flag on turns in which they neither grew
 * nor burst, and while it is set they ignore growth. When bubbleState is killedByBoss, Update
 * flies the model toward the boss.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Xml;

public class sbBubble : sbCell
{
    public enum BubbleType
    {
        bubbleNormal,
        bubbleDouble,
        bubbleMulti,
        bubbleArmor,
        bubbleGift,
        bubbleTarget
    }

    public enum BubbleState
    {
        normal,
        killedByBoss
    }

    /// <summary>
    /// Largest size a bubble can reach; an increase that would pass it bursts the bubble instead,
    /// e.g. size 4 plus one drop.
    /// </summary>
    public const int maxBubbleDrops = 4;

    public BubbleState bubbleState;
    public int bubbleSize;
    public BubbleType bubbleType;
    public Animator animator;
    public sbBubbleParts bubbleParts;
    public Color bubbleColor;
    /// <summary>
    /// Armor shield flag flipped by ToggleArmorBubble; while true an armor bubble ignores
    /// IncreaseBubbleSize.
    /// </summary>
    public bool specialProperty;

    /// <summary>
    /// _currentBubbleSize is the size recorded at the last end of turn and _prevBubbleSize the one
    /// before it; StepBack restores the latter.
    /// </summary>
    private int _currentBubbleSize;
    private int _prevBubbleSize;

    /// <summary>
    /// Time.time at which the boss capture started; Update measures flight progress from it.
    /// </summary>
    public float killedByBossTimeStamp;

    public float spinSpeed = 800.0f;
    /// <summary>
    /// Added to the boss's world position to give the point the captured bubble flies to.
    /// </summary>
    public Vector3 offset = new Vector3(64,-60) * 0.001812f;
    /// <summary>
    /// Seconds until the capture flight reaches the boss target; Update divides elapsed time by it.
    /// </summary>
    public float killedByBossTranslationTime = 1.0f;

    /// <summary>
    /// Set whenever IncreaseBubbleSize grows or bursts the bubble, so OnEndOfTurn skips the armor
    /// toggle for that turn; cleared at every end of turn.
    /// </summary>
    private bool _evolvedThisTurn;

    public static sbCell Create(GameObject parent, XmlAttributeCollection cellParams)
    {
        // Reads the type by enum member name and the size as an integer from the level XML; a
        // missing attribute or an unparsable value throws here.
        BubbleType type = (BubbleType)Enum.Parse(typeof(BubbleType), cellParams.GetNamedItem("bubbleType").Value);
        int size = int.Parse(cellParams.GetNamedItem("bubbleSize").Value);

        return Create(parent, type, size);
    }

    public static sbCell Create(GameObject parent, BubbleType bubbleType, int bubbleSize)
    {
        sbBubble bubble = sbBubble.LoadPrefab<sbBubble>(parent, Type.bubble);
        bubble.bubbleType = bubbleType;
        bubble.bubbleSize = bubbleSize;

        // The animated model is a child scaled up by 100 and lowered slightly within the cell; its
        // Animator and parts drive all later visuals.
        GameObject model = NGUITools.AddChild(bubble.gameObject, Resources.Load("Game/Bubble") as GameObject);
        
        model.transform.localScale = new Vector3(100, 100, 1);
        model.transform.localPosition = new Vector3(0, -20, 0);
        
        bubble.animator = (model.GetComponent<Animator>());

        // Box collider covers one full grid cell, separate from the circle hitCollider taken from
        // the model below.
        BoxCollider boxCollider = bubble.gameObject.AddComponent<BoxCollider>();
        boxCollider.size = new Vector3(sbLevel.cellSize, sbLevel.cellSize, 1);

        bubble.bubbleParts = bubble.animator.GetComponent<sbBubbleParts>();

        // Coloring reads bubbleParts, so it must follow the assignment above.
        sbBubbleColor.UpdateColor(bubble);

        if (bubbleType == BubbleType.bubbleTarget)
        {
            NGUITools.AddChild(bubble.gameObject, Resources.Load("Game/Target") as GameObject);
        }

        // UpdateSprite casts hitCollider to CircleCollider2D and resizes it, so it has to be set
        // before either branch below runs.
        bubble.hitCollider = model.GetComponent<CircleCollider2D>();

        // At play time the first Init trigger is delayed by RandomizeAnim; outside play mode it
        // fires immediately.
        if (Application.isPlaying)
        {
            bubble.StartCoroutine("RandomizeAnim");
        }
        else
        {
            bubble.UpdateSprite("Init");
        }

        return bubble;
    }

    protected virtual IEnumerator RandomizeAnim()
    {
		// Outside the editor the wait is random between 0.1 and 1.0 seconds, so bubbles spawned
		// together start their animation at different moments; editor levels use a fixed 0.1
		// seconds.
		if(sbLevel.Instance.levelType != sbLevel.LevelType.editor)
		{
        yield return new WaitForSeconds(UnityEngine.Random.Range(10.0f, 100.0f) / 100.0f);
        }
		else
		{
			yield return new WaitForSeconds(0.1f);
		}

        UpdateSprite("Init");
    }

    public static sbCell Clone(sbCell cell)
    {
        sbCell clone;

        // Only a bubble source keeps its type and size; any other cell becomes a normal size-1
        // bubble, and in both cases parent, position, name and id are copied.
        if (cell.type == Type.bubble)
        {
            clone = sbBubble.Create(cell.transform.parent.gameObject, ((sbBubble)cell).bubbleType, ((sbBubble)cell).bubbleSize);
        }
        else
        {
            clone = sbBubble.Create(cell.transform.parent.gameObject, BubbleType.bubbleNormal, 1);
        }
        clone.transform.localPosition = cell.transform.localPosition;
        clone.name = cell.name;
        clone.id = cell.id;

        return clone;
    }

    void Start()
    {
        _currentBubbleSize = bubbleSize;
        _prevBubbleSize = 0;

        // Only bubbles alive at start count toward the level's remaining and total target
        // counters; a size-0 bubble adds nothing.
        if (_currentBubbleSize > 0)
        {
            sbLevel.Instance.numOfTargets += 1;
            sbLevel.Instance.maxNumOfTargets += 1;
        }

		// Normal bubbles in real play (not tutorial, editor or editor play) get a 1% chance to
		// become gift bubbles, re-triggering Init and recoloring for the new type.
		if( (sbLevel.Instance.isTutorial() == false) && (sbLevel.Instance.levelType != sbLevel.LevelType.editor && sbLevel.Instance.levelType != sbLevel.LevelType.editorPlay) && (bubbleType == BubbleType.bubbleNormal) )
		{
	        BubbleType t = BubbleGiftRandomizer();
	        if (t == BubbleType.bubbleGift)
	        {
	            bubbleType = t;
	            UpdateSprite("Init");
	            sbBubbleColor.UpdateColor(this);
	        }
		}
        // For an armor bubble this flips the shield flag once before the first turn.
        ToggleArmorBubble();
    }

    public virtual void UpdateSprite(string trigger)
    {
        base.UpdateSprite();

        animator.SetTrigger(trigger);
        animator.SetInteger("Size", bubbleSize);
        animator.SetInteger("Type", (int)bubbleType);

        CircleCollider2D circleCollider = (CircleCollider2D) hitCollider;
		// Radius grows 0.15 per size step with a 0.15 floor: size 0 or 1 gives 0.15, size 4 gives
		// 0.6.
		circleCollider.radius = Mathf.Max(15,bubbleSize *15) /100.0f;
    }
    
    public void IncreaseBubbleSize(int incSize = 1)
    {
        // A shielded armor bubble ignores the increase entirely, and _evolvedThisTurn stays unset
        // so its shield still flips at end of turn.
        if ((bubbleType == BubbleType.bubbleArmor) && (specialProperty == true))
            return;

        // Any step past maxBubbleDrops bursts, e.g. size 3 with incSize 2 gives 5 and bursts.
        if ((bubbleSize + incSize) <= maxBubbleDrops)
        {
            bubbleSize += incSize;

            NGUITools.PlaySound(sbSoundManager.Instance.GetAudioClip("Monster_Touch_or_Hit_Grow"));
        }
        else
        {
            // End-game effects run only for the last remaining target on a non-boss level, and
            // only if the world is not 0 or no sbTutorial instance exists; every other burst just
            // plays a splash sound.
            if (sbLevel.Instance.numOfTargets == 1 && !(sbLevel.Instance is sbLevelBoss))
            {
                if ((sbGameData.Instance.currentWorldId != 0) || (sbTutorial.Instance == null))
                {
                    // Stores this bubble's color on the level and tints every particle system of
                    // the end-game effect with it.
                    sbLevel.Instance.currentLevelBubbleColor = this.bubbleColor;
                    // End game golden effect
                    GameObject endGameCreatureFx = NGUITools.AddChild(this.gameObject, Resources.Load<GameObject>("Game/FX-EndGameCreature"));
                    ParticleSystem[] effects = endGameCreatureFx.GetComponentsInChildren<ParticleSystem>();

                    foreach (ParticleSystem effect in effects)
                    {
                        effect.startColor = bubbleColor;
                    }

                    // Speedlines and a zoom onto this cell play when the turn's burst count plus
                    // this one equals the level's total targets, e.g. 5 targets with 4 earlier
                    // bursts this turn.
                    if (sbLevel.Instance.maxNumOfTargets == (sbLevel.Instance.currentTurnBurstAmount + 1))
                    {
                        GameObject endGameSpeedlineFx = NGUITools.AddChild(this.gameObject, Resources.Load<GameObject>("Game/FX-endGameSpeedlines"));
                        sbLevel.Instance.ZoomInOnCell(transform.localPosition);
                    }
                    else
                    {
                        NGUITools.PlaySound(sbSoundManager.Instance.GetRandomAudioClipFromGroup(sbSoundManager.SoundGroup.SPLASH));
                    }
               }
                else
                {
                    NGUITools.PlaySound(sbSoundManager.Instance.GetRandomAudioClipFromGroup(sbSoundManager.SoundGroup.SPLASH));
                }
            }
            else
            {
                NGUITools.PlaySound(sbSoundManager.Instance.GetRandomAudioClipFromGroup(sbSoundManager.SoundGroup.SPLASH));
            }

            // Size 0 marks the cell as burst: OnClick ignores it and OnDropEnter passes drops on.
            bubbleSize = 0;

            // Each type reports a burst value and fires drops: single types give 4 with drops at
            // 0, 90, 180 and 270 degrees, double gives 8 with two drops per direction (0.2 and
            // 0.4), multi gives 8 with drops every 45 degrees.
            switch (bubbleType)
            {
                case BubbleType.bubbleNormal:
                case BubbleType.bubbleTarget:
                    sbLevel.Instance.OnBurst(4, this);

                    for (float dir = 0.0f; dir < 360.0f; dir += 45 * 2)
                    {
                        sbDrop.SetDrop(this, dir, 0.2f);
                    }
                    break;

                case BubbleType.bubbleArmor:
                    sbLevel.Instance.OnBurst(4, this);

                    for (float dir = 0.0f; dir < 360.0f; dir += 45 * 2)
                    {
                        sbDrop.SetDrop(this, dir, 0.2f);
                    }

                    GameServiceManager.UpdateAchievement("specialKiller", 1);

                    break;

                case BubbleType.bubbleGift:
                    sbLevel.Instance.OnBurst(4, this);

                    for (float dir = 0.0f; dir < 360.0f; dir += 45 * 2)
                    {
                        sbDrop.SetDrop(this, dir, 0.2f);
                    }

                    // The gift payout follows the drops.
                    GetGift();

                    GameServiceManager.UpdateAchievement("specialKiller", 1);

                    break;

                case BubbleType.bubbleDouble:
                    sbLevel.Instance.OnBurst(4 * 2, this);

                    for (float dir = 0.0f; dir < 360.0f; dir += 45 * 2)
                    {
                        sbDrop.SetDrop(this, dir, 0.2f);
                        sbDrop.SetDrop(this, dir, 0.4f);
                    }

                    GameServiceManager.UpdateAchievement("specialKiller", 1);

                    break;

                case BubbleType.bubbleMulti:
                    sbLevel.Instance.OnBurst(4 * 2, this);

                    for (float dir = 0.0f; dir < 360.0f; dir += 45)
                    {
                        sbDrop.SetDrop(this, dir, 0.2f);
                    }

                    GameServiceManager.UpdateAchievement("specialKiller", 1);

                    break;
            }

            // Every burst, whatever its type, counts toward the kill achievement and the burst
            // statistic.
            GameServiceManager.UpdateAchievement("killMonsters", 1);
            sbGameData.Instance.statsMonsterBurst++;
        }

        // Runs on both growth and burst so the animator shows the new size, including 0.
        UpdateSprite("Grow");

        _evolvedThisTurn = true;
    }

    protected override void OnClick()
    {
        base.OnClick();

        // Target bubbles, burst bubbles and clicks while the level is busy are ignored.
        if ((bubbleType != BubbleType.bubbleTarget) && (bubbleSize > 0) && (sbLevel.Instance.isIdle))
        {
            sbLevel.Instance.OnBubbleClicked(this);
        }
    }

    public void StepBack()
    {
        // A bubble alive at the previous end of turn but burst now is revived by the undo, so it
        // counts again as a remaining target.
        if ((_prevBubbleSize > 0) && (bubbleSize == 0))
            sbLevel.Instance.numOfTargets += 1;

        // Only one turn of history is kept: after the restore current equals previous, so a second
        // StepBack without an end of turn changes nothing.
        if (_currentBubbleSize != _prevBubbleSize)
        {
            _currentBubbleSize = _prevBubbleSize;
            bubbleSize = _prevBubbleSize;

            UpdateSprite("Init");
        }
    }

    public override void OnEndOfTurn()
    {
        // Shifts the history, e.g. sizes 2 at the last end of turn and 3 now give prev 2, current
        // 3.
        _prevBubbleSize = _currentBubbleSize;
        _currentBubbleSize = bubbleSize;

        // Only bubbles that neither grew nor burst this turn flip armor; the SpecialOn or
        // SpecialOff trigger is then sent for every bubble type.
        if (!_evolvedThisTurn)
        {
            ToggleArmorBubble();

            if (specialProperty == true)
                UpdateSprite("SpecialOn");
            else
                UpdateSprite("SpecialOff");
        }

        _evolvedThisTurn = false;
    }

    private void ToggleArmorBubble()
    {
        if (bubbleType == BubbleType.bubbleArmor)
            specialProperty = !specialProperty;
    }

    private static BubbleType BubbleGiftRandomizer()
    {
        // Random.value lies in [0,1], so about 1 call in 100 returns a gift.
        bool doGift = UnityEngine.Random.value >= 0.99f;
        return doGift ? BubbleType.bubbleGift : BubbleType.bubbleNormal;
    }

    private void GetGift()
    {
        if (this.bubbleType == BubbleType.bubbleGift)
        {
            // Even chance of 50 coins or one extra level drop, each with its own effect prefab
            // spawned on this bubble.
            bool goldOrArrow = UnityEngine.Random.value >= 0.5f;

            if (goldOrArrow)
            {
                int gold = 50;
                sbGameData.Instance.UpdateCoins(gold);
                NGUITools.AddChild(this.gameObject,
                                   Resources.Load("Prefabs/GiftCoin") as GameObject);
            }
            else
            {
                int giftDrop = 1;
                sbLevel.Instance.GainExtraDrop(giftDrop);
                NGUITools.AddChild(this.gameObject,
                                   Resources.Load("Prefabs/GiftDrop") as GameObject);
            }
        }
    }

    public override void OnDropEnter(sbDrop drop)
    {
        // A live bubble absorbs the drop and grows; a burst cell instead gives the drop this
        // cell's id and its current position.
        if (bubbleSize > 0)
        {
            IncreaseBubbleSize();

            drop.Splash();
        }
        else
        {
            drop.SetPosition(id, drop.transform.localPosition);
        }
    }

	public override void Update()
	{
		base.Update();

		if (bubbleState == BubbleState.killedByBoss)
		{
			// r reaches 1 after killedByBossTranslationTime seconds; Lerp clamps t above 1, so the
			// bubble then sits on the target.
			float timePassed = ((Time.time - killedByBossTimeStamp));
			float r = timePassed / killedByBossTranslationTime;

			Vector3 targetPos = sbLevelBoss.Instance.boss.transform.position + offset;

			// Lerping from the current position each frame covers a growing share of the remaining
			// distance while the model shrinks toward 0.1 and spins spinSpeed degrees per second.
			animator.transform.position = Vector3.Lerp(animator.transform.position,targetPos,r);
			animator.transform.localScale = Vector3.Lerp(animator.transform.localScale,new Vector3(0.1f,0.1f,animator.transform.localScale.z),r);
			animator.transform.Rotate(0,0,spinSpeed * Time.deltaTime);
		}
	}
}
