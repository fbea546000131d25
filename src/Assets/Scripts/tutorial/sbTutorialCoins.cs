/*
 * Explains the coin display at the start of the level, and points to it again with the game paused
 * when every monster is dead. The end-of-level part jumps straight to state 100. Its popup click
 * gives 101, where play is resumed.
 */
using UnityEngine;

public class sbTutorialCoins : sbTutorial
{
    /// <summary>
    /// Set far above the opening states, so the end branch never collides with them.
    /// </summary>
    const int endOfLevelState = 100;

    void FixedUpdate()
    {
        switch (_state)
        {
            case 0:
                SingletonMonoBehaviour<sbHUDTank>.Instance.UpdateAmmo(0.5f);
                SetText("tuto_coins_01", true);
                ShowTutorialBackdrop();
                ++_state;
                break;

            case endOfLevelState + 1:
                // Runs on every physics step while the state stays 101.
                SetPause(false);
                break;
        }
    }

    protected override void OnBubbleClicked(sbBubble bubble)
    {
        HideAll();
        _startTime = Time.time;
        ++_state;
    }

    protected override void onAllMonstersDead()
    {
        SetPause(true);
        _state = endOfLevelState;
        SetText("tuto_coins_02", true);
        ShowTutorialBackdrop();

        Vector3 arrowPosition;
        arrowPosition = SingletonMonoBehaviour<sbHUDTank>.Instance.transform.position;
        // Offset from the tank HUD: the arrow sits 0.7 units left of it and 0.65 units above it.
        arrowPosition.x -= 0.7f;
        arrowPosition.y += 0.65f;

        SetGreenArrowAtPosition(arrowPosition);
    }
}
