/*
 * Shows a dismissable intro popup. It then asks the player to press cell 8, reacting to at most
 * four bubble clicks in all.
 */
using UnityEngine;

public class sbTutorialFirst8 : sbTutorial
{
    void FixedUpdate()
    {
        switch (_state)
        {
            case 0:
                SetText("tuto_first8_01", true);
                ++_state;
                break;

            case 2:
                SetText("tuto_first8_02", false);
                SetHandOnCell(8);
                ++_state;
                break;
        }
    }

    protected override void OnBubbleClicked(sbBubble bubble)
    {
        // Clicks from state 4 on are ignored, which ends the sequence.
        if (_state < 4)
        {
            HideAll();
            // For a bubble smaller than 4, SetHandOnCell(0) also hides the hand and disables every
            // bubble collider whose id is not 0.
            if (bubble.bubbleSize < 4)
                SetHandOnCell(0);

            _startTime = Time.time;
            ++_state;
        }
    }
}
