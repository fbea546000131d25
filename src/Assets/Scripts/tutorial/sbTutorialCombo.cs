/*
 * Teaches combos. It sets ammo to 8 and points at cell 17. After that bubble is clicked and 1.5
 * seconds pass, it pauses the game and shows the combo popup with an arrow near the tank HUD.
 */
using UnityEngine;

public class sbTutorialCombo : sbTutorial
{
    void FixedUpdate()
    {
        switch (_state)
        {
            case 0:
                SingletonMonoBehaviour<sbLevel>.Instance.ammo = 8;
                SingletonMonoBehaviour<sbHUDTank>.Instance.gameObject.SetActive(true);
                // Refreshes the ammo display. 0.5 is passed through as an unexplained argument.
                SingletonMonoBehaviour<sbHUDTank>.Instance.UpdateAmmo(0.5f);
                HideAll();
                SetHandOnCell(17);
                ++_state;
                break;

            case 2:    
                // Counts from the bubble click, because OnBubbleClicked set _startTime.
                if (Time.time - _startTime > 1.5f)
                    ++_state;
                break;

            case 3:
                SetText("tuto_combo_01", true);
                SetPause(true);
                ShowTutorialBackdrop();

                Vector3 arrowPosition;
                arrowPosition = SingletonMonoBehaviour<sbHUDTank>.Instance.transform.position;
                arrowPosition.x -= 0.68f;
                arrowPosition.y += 0.64f;

                SetGreenArrowAtPosition(arrowPosition);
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
