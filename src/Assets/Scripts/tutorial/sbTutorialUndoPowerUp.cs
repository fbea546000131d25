/*
 * Undo power-up lesson. It raises ammo to at least sbLevel.minimunSafeDropAmount and hides undo.
 * It points at cell 24, then after a turn ends makes undo visible and free and points at it. Two
 * seconds after undo is used, it requires a press on cell 22.
 */
using UnityEngine;

public class sbTutorialUndoPowerUp : sbTutorial
{
	void FixedUpdate()
	{
		switch (_state)
		{
		case 0:
			// Ammo only goes up to the minimum. A higher value is kept.
			if (SingletonMonoBehaviour<sbLevel>.Instance.ammo < sbLevel.minimunSafeDropAmount)
			{
				SingletonMonoBehaviour<sbLevel>.Instance.ammo = sbLevel.minimunSafeDropAmount;
				SingletonMonoBehaviour<sbHUDTank>.Instance.UpdateAmmo(0.5f);
			}
			// Hidden at first, so the player cannot use undo before state 2 reveals it.
			sbPowerUp.undo.SetVisible(false);
            SetText("tuto_undo_01", false);
            SetHandOnCell(24);
            ++_state;
			break;
			
		case 2:
			SetText("tuto_undo_02", false);
			sbPowerUp.undo.SetVisible(true);
			sbPowerUp.undo.SetFree(true);
			SetHandAtPosition(sbPowerUp.undo.priceLabel.transform.position, false);
			++_state;
			break;
			
		case 4:
			// After 2 seconds, the state moves to 5, which has no hand or text until a wrong click
			// shows them.
			if (Time.time - _startTime > 2)
			{
                ++_state;
			}
			break;
		}
	}
	
	protected override void OnBubbleClicked(sbBubble bubble)
	{
		if (_state < 5)
		{
			HideAll();
		}
		else if (_state < 6)
		{
			// In state 5, only cell 22 is accepted. A wrong bubble is blocked and the hand points
			// at 22.
			if (bubble.id != 22)
			{
				SingletonMonoBehaviour<sbLevel>.Instance.isCellClickedAllowed = false;
				SetText("tuto_undo_03", false);
				SetHandOnCell(22);
			}
			else
			{
				HideAll();
				++_state;
				SingletonMonoBehaviour<sbLevel>.Instance.isCellClickedAllowed = true;
			}
		}
	}
	
	protected override void OnEndOfTurn()
	{
		// Turn ends only move the state before 4.
		if (_state < 4)
		{
			HideAll();
			++_state;
		}
	}
	
	protected override void OnPowerUpClicked(sbPowerUp powerUp)
	{
		if (powerUp.type == sbPowerUp.Type.undo)
		{
			_startTime = Time.time;
			HideAll();
			++_state;
		}
	}
}
