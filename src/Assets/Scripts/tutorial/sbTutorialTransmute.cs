/*
 * Teaches the transmute power-up. It sets ammo to 1 and keeps the transmute button disabled until
 * the second popup. It then makes the power-up visible and free, points at it, and points at cell
 * 31. It requires a press on cell 31 and finally restores the original ammo. The state moves on
 * popup clicks, on transmute clicks and on every end of turn.
 */
using UnityEngine;

public class sbTutorialTransmute : sbTutorial
{
    int _startingAmmo;

    void Update()
    {
        switch (_state)
        {
            case 0:
                // Saved so state 7 can restore the real ammo after the lesson.
                _startingAmmo = SingletonMonoBehaviour<sbLevel>.Instance.ammo;
                SingletonMonoBehaviour<sbLevel>.Instance.ammo = 1;
                SingletonMonoBehaviour<sbHUDTank>.Instance.UpdateAmmo(0.5f);

                // Locked here, and unlocked in state 2 once the hand points at the power-up.
                sbPowerUp.transmute.obj.GetComponent<ImageButton>().isDisabled = true;
                SetText("tuto_transmute_01", true);
                ++_state;
                break;

            case 2:
                SetText("tuto_transmute_02", false);
                sbPowerUp.transmute.SetVisible(true);
                sbPowerUp.transmute.SetFree(true);
                // SetHandAtPosition disables all bubble colliders, so the power-up is the only
                // target.
                SetHandAtPosition(sbPowerUp.transmute.priceLabel.transform.position, false);
                sbPowerUp.transmute.obj.GetComponent<ImageButton>().isDisabled = false;
                ++_state;
               break;

            case 4:
                SetText("tuto_transmute_03", false);
                // Not click-anywhere. The state moves from 5 to 6 only through OnEndOfTurn.
                SetHandOnCell(31);
                ++_state;
                break;

            case 7:
                SingletonMonoBehaviour<sbLevel>.Instance.ammo = _startingAmmo;
                ++_state;
                break;
        }
    }

    protected override void OnBubbleClicked(sbBubble bubble)
    {
        // From state 6 on, only cell 31 is accepted. Other bubbles get the prompt and are blocked
        // from acting.
        if (_state == 6 && bubble.id != 31)
        {
            SetText("tuto_undo_03", false);
            SetHandOnCell(31);
            SingletonMonoBehaviour<sbLevel>.Instance.isCellClickedAllowed = false;
        }
        else if (_state == 6)
        {
            SingletonMonoBehaviour<sbLevel>.Instance.isCellClickedAllowed = true;
            HideAll();
            ++_state;
        }
        else
        {
            // In any other state, a click clears the overlay and leaves the state unchanged.
            HideAll();
        }
    }

    protected override void OnEndOfTurn()
    {
        HideAll();
        ++_state;
    }

    protected override void OnPowerUpClicked(sbPowerUp powerUp)
    {        
        if (powerUp.type == sbPowerUp.Type.transmute)
        {
			// Disables the button again right after use, so the power-up cannot be used a second
			// time during this lesson.
			sbPowerUp.transmute.obj.GetComponent<ImageButton>().isDisabled = true;
            HideAll();
            ++_state;
        }
    }
}
