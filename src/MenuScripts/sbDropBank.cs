/*
 * Shows the player's banked drops and, while the bank is below the cap, a mm:ss countdown to the
 * next recharge; both are read from sbGameData each frame. TriggerDropBankAnimation waits 1.5 s,
 * then SetAnimationBoolean starts a 133-unit upward slide. When the slide finishes, Update snaps
 * the object back to its start and deactivates it.
 */
using UnityEngine;

public class sbDropBank : MonoBehaviour 
{
	public UILabel dropsLabel;
	public UILabel timeLabel;

	public Animator animator;
	
	private int _dropsInBank = -1;

	private const float _animationDuration = 1.5f;
	bool _animateDropBank = false;
	float _animationStartTime;

	private const float _animIncrement = 133;
	Vector3 _initialLocalPos;

	// Use this for initialization
	void Start () 
	{
		_dropsInBank = sbGameData.Instance.dropsInBank;
		dropsLabel.text = _dropsInBank.ToString();

		timeLabel.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( _dropsInBank != sbGameData.Instance.dropsInBank )
		{
			if(Time.timeScale > 0.0f)
			{
				GetComponent<sbLabelUpdater>().Set(dropsLabel, _dropsInBank, sbGameData.Instance.dropsInBank, 0.5f, "N0");
			}
			else
			{
				dropsLabel.text = sbGameData.Instance.dropsInBank.ToString();
			}

			_dropsInBank = sbGameData.Instance.dropsInBank;

			timeLabel.gameObject.SetActive(false);
		}

		if(_dropsInBank < sbGameData.maxDropsInBank)
		{
			//This will make sure it does no change its value immediately after
			long dropRemainingTime = 1 + ((sbGameData.dropRechargeTicks - (System.DateTime.Now.Ticks - sbGameData.Instance.lastDropRechargeTime)) / System.TimeSpan.TicksPerSecond);
			// Because division truncates toward zero, the label stays visible (showing 00:00 or
			// 00:01) until the recharge is at least 2 s overdue.
			timeLabel.gameObject.SetActive(dropRemainingTime >= 0);
			timeLabel.text = (dropRemainingTime / 60).ToString("00") + ":" + (dropRemainingTime % 60).ToString("00");
		}

		if(_animateDropBank)
		{
			Vector3 targetPos = transform.localPosition;
			targetPos.y += _animIncrement;
			// The factor passes 1 after 1.5 s, and the target is always 133 above the current
			// position, so the slide speeds up until it crosses the start y + 133.
			float lerp = (Time.time - _animationStartTime) / _animationDuration;
			transform.localPosition = Vector3.Lerp(transform.localPosition, targetPos, lerp);

			if(transform.localPosition.y >= _initialLocalPos.y + _animIncrement)
			{
				_animateDropBank = false;
				transform.localPosition = _initialLocalPos;
				gameObject.SetActive(false);
			}
		}
	}

	public void TriggerDropBankAnimation()
	{
		Invoke("SetAnimationBoolean", _animationDuration);
	}

	public void SetAnimationBoolean()
	{
		_initialLocalPos = transform.localPosition;

		_animationStartTime = Time.time;
		_animateDropBank = true;
	}
}
