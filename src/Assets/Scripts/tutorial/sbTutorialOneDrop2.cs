/*
 * Second extra-drop lesson. It makes the power-up free and shows a popup until the first action.
 * After that, it shows a second popup only if sbGameData reports the user is old enough, and keeps
 * the power-up no longer free. Any bubble click, end of turn or extraDrop click advances the
 * state.
 */
using UnityEngine;
public class sbTutorialOneDrop2 : sbTutorial
{
    int _startingAmmo;
	
	void Start()
	{
		sbPowerUp.extraDrop.SetToFakeFriend (sbFacebookManager.FAKE_SONIA_ID);
		sbPowerUp.extraDrop.SetFree (true);
	}

    void Update()
    {
        switch (_state)
        {
            case 0:
                // Re-shown every frame, and the state is never incremented here, so this step ends
                // only on a click or an event.
                SetText("tuto_drop_04", true);
                break;

            case 1:
                if (sbGameData.Instance.isUserOldEnough())
                    SetText("tuto_drop_05", true);
                // Applied every frame while in state 1, whichever branch the age check takes.
                sbPowerUp.extraDrop.SetFree(false);
                break;
        }
    }

    protected override void OnBubbleClicked(sbBubble bubble)
    {
        HideAll();
        ++_state;
    }

    protected override void OnEndOfTurn()
    {
        HideAll();
        ++_state;
    }

    protected override void OnPowerUpClicked(sbPowerUp powerUp)
    {
        if (powerUp.type == sbPowerUp.Type.extraDrop)
        {
			sbPowerUp.transmute.obj.GetComponent<ImageButton>().isDisabled = true;
            HideAll();
            ++_state;
        }
    }
}
