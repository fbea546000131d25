/*
 * Runs the first boss tutorial. It shows an intro popup, points at cell 26 after the popup is
 * clicked, and then shows a second popup with the game paused when the boss regains life. The boss
 * events come from sbLevelBoss, in addition to the base subscriptions.
 */
using UnityEngine;

public class sbTutorialBoss : sbTutorial
{
    void FixedUpdate()
    {
        switch (_state)
        {
            case 0:
                SetText("tuto_boss_01", true);
                ++_state;
                break;

            // State 2 is reached when OnClick dismisses the intro.
            case 2:
                SetHandOnCell(26);
                ++_state;
                break;
        }
    }

    protected override void OnBubbleClicked(sbBubble bubble)
    {
        // Increments in any state, so a bubble click before the hand appears also moves the
        // sequence.
        HideAll();
        ++_state;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // sbLevelBoss.Instance must exist whenever this object is enabled or disabled.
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
        // Paused with a click-anywhere popup, so the next OnClick resumes play.
        SetPause(true);
        SetText("tuto_boss_03", true);
        ++_state;
    }

    void OnBossNextlevel()
    {
    }
}
