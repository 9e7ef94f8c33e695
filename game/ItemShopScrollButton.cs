/*
 * Scrolls the item shop through an ordered list of animation clips, with animDataHolder holding
 * the name of the current page. A forward touch plays the current clip and raises
 * requiredIncrement, so the next Update advances the stored name. A backward touch plays the
 * previous clip in reverse and moves the name at once. The mark clears itself after
 * defaultUnclickTime.
 */
using UnityEngine;


public class ItemShopScrollButton : MenuButton
{
    public ScrollAnimTarget animDataHolder;
    public Animation target;
    public string[] animNames;
    public EAnimsType type;
    public bool requiredIncrement;

    /// <summary>
    /// Zero means no unmark countdown is running.
    /// </summary>
    private float timeToUnclick;
    public float defaultUnclickTime = 1;

    

    public void updateClick()
    {
        if (timeToUnclick == 0)
        {
            return;
        }
        timeToUnclick -= Time.deltaTime;
        if (timeToUnclick < 0)
        {
            timeToUnclick = 0;
            Unmark();
        }
    }

    private void updateAnim()
    {
        if (!requiredIncrement) return;
        // The loop stops one short of the end because the last name has no successor to advance
        // to.
        for (int i = 0; i < animNames.Length - 1; i++)
        {
            Debug.Log("anime " + animNames[i] + " and " + animDataHolder.currentAnimationName);
            if (!animNames[i].Equals(animDataHolder.currentAnimationName)) continue;

            animDataHolder.currentAnimationName = animNames[i + 1];
            break;
        }
        requiredIncrement = false;
    }
    public void Update()
    {
        updateClick();
        updateAnim();
    }


    public override void OnTouch()
    {
        timeToUnclick = defaultUnclickTime;
        Mark();

        for (int i = 0; i < animNames.Length; i++)
        {
            if (animNames[i].Equals(animDataHolder.currentAnimationName))
            {
                if (type == EAnimsType.EAT_FORWARD)
                {
                    // There is no page after the last clip, so a forward touch there only plays
                    // the block sound.
                    if (i == animNames.Length - 1)
                    {
                        MenuManager.playSound(ESoundType.EST_BLOCK);
                        break;
                    }
                    // Setting normalized time for scrolling animation
                    target[animNames[i]].normalizedSpeed = 1.0f;
                    target[animNames[i]].normalizedTime = 0.0f;

                    // Playing animation
                    target.Play(animNames[i]);

                    // Raising flag
                    requiredIncrement = true;
                    MenuManager.playSound(ESoundType.EST_NEXT);
                }
                else
                {
                    if (i == 0)
                    {
                        MenuManager.playSound(ESoundType.EST_BLOCK);
                        break;
                    }
                    // Setting normalized time for scrolling animation
                    target[animNames[i - 1]].normalizedSpeed = -1;
                    // Clip i moves from page i to page i+1, so going back plays clip i-1 from its
                    // end at speed -1. For example, from page 2, clip 1 runs reversed and becomes
                    // the current name.
                    target[animNames[i - 1]].normalizedTime = 1.0f;

                    // Playing animation
                    target.Play(animNames[i - 1]);
                    animDataHolder.currentAnimationName = animNames[i-1];

                    MenuManager.playSound(ESoundType.EST_BACK);
                }

                break;
            }
        }
    }
}
