/*
 * Shows the level's ammo as a drop level inside a tank on the HUD, and also runs a combo meter.
 * UpdateAmmo and EmptyTank set Animator states, update the label and compute a target height.
 * Update then eases dropsLevel toward that height for dropAnimIterationTime seconds after
 * _startTime. SetupTankMarks places a mark at each whole-drop height. SurplusEffect schedules one
 * coin per surplus drop, 0.1 s apart. The combo meter counts up until CloseComboMeter resets it.
 */
using UnityEngine;

public class sbHUDTank :  SingletonMonoBehaviour<sbHUDTank>
{
	// Tank from 0.00018360934 meters from the ground until 6.498269 meters
	private const float _maxDistance = 420;		//Max distance between the ground and the top of the tank
	private const float _tankBottomPos = -3f;	//Tank y position when its drops are at 0
	private const float _tankHeight = 6.415108f;			//Tank height wich will contain the drops

	public Animator animator;
	public Transform dropsLevel;
	public TextMesh dropsLabel;

	public float dropAnimIterationTime = 0.5f;
	private float _startTime;
	/// <summary>
	/// Starting at -1 makes the first UpdateAmmo see a change, so the label and the height are set
	/// on that first call.
	/// </summary>
	private int _ammoCount = -1;
	private Vector3 nextPosition;

	public TextMesh comboMeterLabel;
	public Animator comboMeterAnimator;
	
	private int _currentComboAmount;

	private void Start()
	{
		SetupTankMarks();
	}

	public void UpdateAmmo(float in_dropAnimIterationTime = 0.5f)
	{
		dropAnimIterationTime = in_dropAnimIterationTime;
		if (_ammoCount != SingletonMonoBehaviour<sbLevel>.Instance.ammo)
		{
			_startTime = Time.time;
			if (_ammoCount < SingletonMonoBehaviour<sbLevel>.Instance.ammo)
			{
				animator.SetTrigger("GainDrop");
			}
			else
			{
				// A spend that leaves more than one drop clears LastDrop. A spend that leaves one
				// or fewer sets it and plays a warning sound before SpendDrop fires.
				if (SingletonMonoBehaviour<sbLevel>.Instance.ammo > 1)
				{
					animator.SetBool("LastDrop", false);
				}
				else
				{
					animator.SetBool("LastDrop", true);
					NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("LastDrop_1"));
				}
				animator.SetTrigger("SpendDrop");
			}
			_ammoCount = SingletonMonoBehaviour<sbLevel>.Instance.ammo;

			nextPosition = dropsLevel.localPosition;
			//Calculate the new height of the drops
			float maxAmmo = SingletonMonoBehaviour<sbLevel>.Instance.maxAmmo;
			// Full is the cap. With maxAmmo 10 and ammo 5: -3 + 6.415108 * 0.5 ≈ 0.21. Ammo 12 is
			// capped to 10, which puts the level at the top, about 3.42.
			nextPosition.y = _tankBottomPos + _tankHeight * (Mathf.Min(maxAmmo, _ammoCount) / maxAmmo);

			dropsLabel.text = _ammoCount.ToString( );
		}
	}

	public void EmptyTank(float in_dropAnimIterationTime = 0.5f)
	{
		dropAnimIterationTime = in_dropAnimIterationTime;
		_startTime = Time.time;
		// Writes zero back into the level's ammo, not just the display, and fires no Animator
		// trigger.
		SingletonMonoBehaviour<sbLevel>.Instance.ammo = 0;		
		_ammoCount = SingletonMonoBehaviour<sbLevel>.Instance.ammo;

		nextPosition = dropsLevel.localPosition;
		//Calculate the new height of the drops
		float maxAmmo = SingletonMonoBehaviour<sbLevel>.Instance.maxAmmo;
		nextPosition.y = _tankBottomPos + _tankHeight * (Mathf.Min(maxAmmo, _ammoCount) / maxAmmo);

		dropsLabel.text = _ammoCount.ToString( );
	}


	public void SetupTankMarks()
	{
		// When this object is inactive, no marks are created.
		if(!gameObject.activeSelf)
			return;
		// Marks go at drops 1 to maxAmmo-1, so a 5-drop tank gets 4 marks. For i = 1, y = 6.415108
		// * 0.2 + 0.284 ≈ 1.567. Scale and x then grow linearly with y.
		for(int i = 1; i < SingletonMonoBehaviour<sbLevel>.Instance.maxAmmo; ++i)
		{
			Vector3 vPos = new Vector3();
			vPos.y = _tankHeight* ((float)i / (float)SingletonMonoBehaviour<sbLevel>.Instance.maxAmmo) + (0.284f);
			// Every mark is parented to the scene object named FrontSprite, which is looked up by
			// name on each iteration.
			GameObject go = NGUITools.AddChild(GameObject.Find("FrontSprite").gameObject, Resources.Load("Game/HUD-TankMark") as GameObject);
			float scale = 0.78557f + 0.023f * vPos.y ;
			vPos.x = 0.00797f * vPos.y - 0.00738f;
			go.transform.localScale = new Vector3(scale, scale);
			go.transform.localPosition = vPos;
		}
	}

	public void SurplusEffect(int surplusAmount)
	{
		for (int i = 0; i < surplusAmount ; i++) 
		{
			// Calls are scheduled by name at 0, 0.1, 0.2 s and so on, so surplusAmount 3 gives
			// coins at 0, 0.1 and 0.2 s.
			Invoke("CreateSurplusCoin",  i * 0.1f);
		}
		
	}

	private void CreateSurplusCoin()
	{
		// In editor play no coins are awarded and no notificator spawns; otherwise each call adds
		// exactly one coin.
		if(SingletonMonoBehaviour<sbLevel>.Instance.levelType != sbLevel.LevelType.editorPlay)
		{
			//Update the user coins
			sbGameData.Instance.UpdateCoins(1);
			NGUITools.AddChild(gameObject, Resources.Load("Prefabs/SurplusNotificator") as GameObject);
		}
	}

	public void IncrementComboMeter(int comboCount = 1)
	{
		if(!gameObject.activeSelf)
			return;
		_currentComboAmount += comboCount;
		comboMeterLabel.text = _currentComboAmount.ToString();

		// The first increment while the meter is hidden only shows it. Later increments play the
		// add-one cue and trigger only when the running total is above 1.
		if(!comboMeterAnimator.GetBool("ShowComboMeter"))
		{
			NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Drops_Gain_Animation"));
			comboMeterAnimator.SetBool("ShowComboMeter", true);
		}
		else
		{
			if(_currentComboAmount > 1)
			{
				NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Drops_Gain_Add_One"));
				comboMeterAnimator.SetTrigger("PlusOneDropTrigger");
			}
		}
	}

	public void CloseComboMeter()
	{
		_currentComboAmount = 0;
		comboMeterAnimator.SetBool("ShowComboMeter", false);
	}

	// Update is called once per frame
	void Update () 
	{
		// The lerp factor grows from 0 toward 1 across the window and is applied to the current
		// position each frame, so the level closes on the target faster than a linear move would.
		if(Time.time - _startTime < dropAnimIterationTime)
		{
			float lerp = (Time.time - _startTime) / dropAnimIterationTime;
			dropsLevel.localPosition = Vector3.Lerp(dropsLevel.localPosition, nextPosition, lerp);
		}
	}
}
