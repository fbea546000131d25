/*
 * Introduces the tank. It sets ammo to 7, shows a popup with an arrow beside the tank HUD, and
 * then asks for a press on cell 8. After that bubble is clicked and 3.6 seconds pass, it pauses
 * the game and shows the combo popup with its arrow.
 */
using UnityEngine;

public class sbTutorialTank : sbTutorial
{
    void FixedUpdate()
    {
        switch (_state)
        {
            case 0:
				
                SingletonMonoBehaviour<sbLevel>.Instance.ammo = 7;
                SingletonMonoBehaviour<sbHUDTank>.Instance.gameObject.SetActive(true);
                SingletonMonoBehaviour<sbHUDTank>.Instance.UpdateAmmo(0.5f);
                SetText("tuto_tank_01", true);
                ShowTutorialBackdrop();
                ++_state;
                break;

            case 1:
				// Kept 0.55 units left of the tank HUD on every frame until the popup click gives
				// state 2.
				Vector3 arrowPosition;
				arrowPosition = SingletonMonoBehaviour<sbHUDTank>.Instance.transform.position;
				arrowPosition.x -= 0.55f;
				
				SetGreenArrowAtPosition(arrowPosition);	
                break;

            case 2:
                SetText("tuto_tank_02", false);
                SetHandOnCell(8);
                ++_state;
                break;

            case 4:
                // Counts from the press on cell 8, which set _startTime and moved to state 4.
                if (Time.time - _startTime > 3.6f)
                    ++_state;
                break;

            case 5:
                SetText("tuto_combo_01", true);
                SetPause(true);
                ShowTutorialBackdrop();

                Vector3 arrowPositionCombo;
				arrowPositionCombo = SingletonMonoBehaviour<sbHUDTank>.Instance.transform.position;
				// Same offset as in the combo tutorial: 0.68 units left of the HUD and 0.64 units
				// above it.
				arrowPositionCombo.x -= 0.68f;
				arrowPositionCombo.y += 0.64f;
				
				SetGreenArrowAtPosition(arrowPositionCombo);
				++_state;

                break;
        }
    }

    protected override void OnBubbleClicked(sbBubble bubble)
    {
        HideAll();
        _startTime = Time.time;
        ++_state;
    }
}
