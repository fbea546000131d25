/*
 * Teaches the extra-drop power-up. It drops ammo to 1 and shows two popups. It points at the free
 * power-up, then at cell 21, and later requires a press on cell 20 or 21. At the end, it restores
 * the original ammo and records that the player has seen this tutorial. State moves on popup
 * clicks, on extraDrop clicks and on every end of turn.
 */
using UnityEngine;

public class sbTutorialOneDrop : sbTutorial
{
    int _startingAmmo;
	
	void Start()
	{
		// Start makes the power-up free and sets it to a fake friend before Update shows anything.
		sbPowerUp.extraDrop.SetToFakeFriend (sbFacebookManager.FAKE_ZEE_ID);
		sbPowerUp.extraDrop.SetFree (true);
	}

    void Update()
    {
        switch (_state)
        {
            case 0:
                // Saves the real ammo so state 9 can put it back.
                _startingAmmo = SingletonMonoBehaviour<sbLevel>.Instance.ammo;
                SingletonMonoBehaviour<sbLevel>.Instance.ammo = 1;
                SingletonMonoBehaviour<sbHUDTank>.Instance.UpdateAmmo(0.5f);

                SetText("tuto_drop_01", true);
                ++_state;
                break;

            case 2:
                SetText("tuto_drop_02", true);
                ++_state;
                break;

            case 4:
                // Repeated every frame, so the hand follows the price label until the power-up
                // click moves to state 5.
                SetHandAtPosition(sbPowerUp.extraDrop.priceLabel.transform.position, false);
                break;

            case 5:
                // Re-applied every frame, so a bubble click's HideAll during state 5 is undone on
                // the next frame.
                SetHandOnCell(21);
                break;

            case 6:
                // Passes straight on to 7, so state 6 does not wait for any event.
                ++_state;
                break;

            case 9:
                SingletonMonoBehaviour<sbLevel>.Instance.ammo = _startingAmmo;
                ++_state;
                sbGameData.Instance.HasUserSeenExtraDropTutorial (true);
                break;
        }
    }

    protected override void OnBubbleClicked(sbBubble bubble)
    {
        // Only state 8 checks the target. Cells 20 and 21 are both accepted.
        if (_state == 8 && bubble.id != 20 && bubble.id != 21)
        {
            SetText("tuto_undo_03", false);
            SetHandOnCell(21);
            SingletonMonoBehaviour<sbLevel>.Instance.isCellClickedAllowed = false;
        }
        else if (_state == 8)
        {
            SingletonMonoBehaviour<sbLevel>.Instance.isCellClickedAllowed = true;
            HideAll();
            ++_state;
        }
        else
        {
            // Outside state 8, a bubble click only clears the overlay and never moves the state.
            HideAll();
        }
    }

    protected override void OnEndOfTurn()
    {
        HideAll();
        // Moves the state on every turn end, whatever the current step.
        ++_state;
    }

    protected override void OnPowerUpClicked(sbPowerUp powerUp)
    {        
        if (powerUp.type == sbPowerUp.Type.extraDrop)
        {
			// Disables the transmute button, so the player cannot use it during this lesson.
			sbPowerUp.transmute.obj.GetComponent<ImageButton>().isDisabled = true;
            HideAll();
            ++_state;
        }
    }
}
