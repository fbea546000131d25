/*
 * Points at cell 10 to teach growing a bubble. While the state is 2 to 4, a growth popup appears
 * 0.8 seconds after the most recent timer reset.
 */
using UnityEngine;

public class sbTutorialGrow : sbTutorial
{
    void FixedUpdate()
    {
        switch (_state)
        {
            case 0:
                SetText("tuto_storysetup_03", false);
				SetHandOnCell(10);	
                ++_state;
                break;

            case 2:
            case 3:
            case 4:
                if (Time.time - _startTime > 0.8f)
                {
                    SetText("tuto_grow_01", false);
                }
                break;
        }
    }

    protected override void OnBubbleClicked(sbBubble bubble)
    {
        // Trace: a click at state 1 gives state 2 and resets the timer. Clicks at states 2 and 3
        // give 4 without a reset. A click at state 4 clears the overlay and gives 5, which has no
        // case.
        if (_state < 2 || _state >= 4)
        {
            HideAll();
            _startTime = Time.time;
        }
    
        ++_state;
    }
}
