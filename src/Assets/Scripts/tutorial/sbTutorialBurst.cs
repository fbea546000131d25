/*
 * Shows an opening story popup. After the first bubble click and a two-second wait, it shows a
 * follow-up popup.
 */
using UnityEngine;

public class sbTutorialBurst : sbTutorial
{
    void FixedUpdate()
    {
        switch (_state)
        {
            case 0:
                // Not click-anywhere, so only a bubble click moves past state 1.
                SetText("tuto_storysetup_01", false);
                ++_state;
                break;

            case 2:
                // Re-shows the text on every physics step after the delay, until a later click
                // moves the state past 2.
                if (Time.time - _startTime > 2)
                {
                    SetText("tuto_storysetup_02", false);
                }
                break;
        }
    }

    protected override void OnBubbleClicked(sbBubble bubble)
    {
        // Only early clicks clear the overlay and restart the timer. Later clicks just advance the
        // state.
        if (_state < 2)
        {
            HideAll();
            _startTime = Time.time;
        }
    
        ++_state;
    }
}
