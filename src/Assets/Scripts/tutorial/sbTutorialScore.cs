/*
 * Explains the score display. It rotates the green arrow and keeps it beside the tank HUD until
 * the first click. When every monster is dead, it pauses and points there again. It uses the same
 * end-of-level states 100 and 101 as the coins tutorial.
 */
using UnityEngine;

public class sbTutorialScore : sbTutorial
{
    const int endOfLevelState = 100;
	
    void FixedUpdate()
    {
        switch (_state)
        {
            case 0:
                SingletonMonoBehaviour<sbHUDTank>.Instance.gameObject.SetActive(true);
                SingletonMonoBehaviour<sbHUDTank>.Instance.UpdateAmmo(0.5f);
                SetText("tuto_score_01", true);
                ShowTutorialBackdrop();
				// Runs once, in state 0. Rotate is relative, so running it again would turn the
				// arrow further.
				SetGreenArrowRotation(new Vector3 (1, 1, -90));
                ++_state;
                break;
				
			case 1:
				// Repositions the arrow every frame while the intro waits for its click: 0.2 units
				// left of the tank HUD and 0.6 units below it.
				Vector3 arrowPosition;
				arrowPosition = SingletonMonoBehaviour<sbHUDTank>.Instance.transform.position;
				arrowPosition.x -= 0.2f;
				arrowPosition.y -= 0.6f;

				SetGreenArrowAtPosition(arrowPosition);				
				break;
				
            case endOfLevelState + 1:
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
        // Jumps straight to 100, whatever step was active. OnClick then gives 101, where play is
        // resumed.
        _state = endOfLevelState;
        SetText("tuto_score_02", true);
        ShowTutorialBackdrop();
		Vector3 arrowPosition;
		arrowPosition = SingletonMonoBehaviour<sbHUDTank>.Instance.transform.position;
		arrowPosition.x -= 0.2f;
		arrowPosition.y -= 0.6f;
		
		SetGreenArrowAtPosition(arrowPosition);
    }
}
