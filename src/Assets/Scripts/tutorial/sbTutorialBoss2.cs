/*
 * Runs the second boss tutorial by pointing the hand at cells 56, 79, 63 and 40 in turn. Each even
 * state places the hand and waits. Any bubble click clears the overlay and moves to the next even
 * state. When the boss reaches its next level, the game is paused and a closing popup is shown.
 */
using UnityEngine;

public class sbTutorialBoss2 : sbTutorial
{
    void FixedUpdate()
    {
        switch (_state)
        {
            case 0:
                HideTextPopup();
                SetHandOnCell(56);
                ++_state;
                break;

            case 2:
                HideTextPopup();
                SetHandOnCell(79);
                ++_state;
                break;

            case 4:
                HideTextPopup();
                SetHandOnCell(63);
                ++_state;
                break;

            case 6:
                HideTextPopup();
                SetHandOnCell(40);
                ++_state;
                break;
        }
    }

    protected override void OnBubbleClicked(sbBubble bubble)
    {
        // Any bubble counts, not only the indicated one, because the colliders of other bubbles
        // are already disabled.
        HideAll();
        ++_state;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        sbLevelBoss.Instance.onBossRegainLife += OnBossRegainLife;
        sbLevelBoss.Instance.onBossNextLevel += OnBossNextlevel;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        sbLevelBoss.Instance.onBossRegainLife -= OnBossRegainLife;
        sbLevelBoss.Instance.onBossNextLevel -= OnBossNextlevel;
    }

    void OnBossRegainLife()
    { 
    }

    void OnBossNextlevel()
    {
        // Moves the state by one from wherever it is. OnClick then resumes play.
        SetPause(true);
        SetText("tuto_boss_08", true);
        ++_state;
    }
}
