/*
 * Steps the character carousel forward or backward on touch and lights a glow that turns itself
 * off after a delay. OnTouch starts a countdown, and Update drains it each frame through
 * updateClick, which then hides the glow and unmarks the button.
 */
using UnityEngine;

public class CharacterChangeButton : MenuButton
{
    private MenuCharacters characters;
    public ScrollAnimTarget animDataHolder;
    public Animation target;
    public string[] animNames;
    public ChangeDirection type;
    public bool requiredIncrement;
    private float timeToUnclick=0;
    public float defaultUnclickTime = 1;
    public GameObject Glow;


    void Awake()
    {
        // The carousel is read from the parent object, so this button must sit directly under the
        // MenuCharacters object.
        characters = transform.parent.GetComponent<MenuCharacters>();
        Glow.active = false;
    }
    public void updateClick()
    {
        // Zero means no countdown is running. With defaultUnclickTime 1 at 60 frames per second,
        // the glow clears about 60 frames after the touch.
        if (timeToUnclick == 0)
        {
            return;
        }
        timeToUnclick -= Time.deltaTime;
        if (timeToUnclick < 0)
        {
            Glow.active = false;
            timeToUnclick = 0;
            Unmark();
        }
    }
    public void Update()
    {
        updateClick();
    }

    public override void OnTouch()
    {
        timeToUnclick = defaultUnclickTime;
        Mark();
        Glow.active = true;





        if (type == ChangeDirection.EAT_FORWARD)
        {
            characters.Next();

        }
        else
        {
            characters.Previous();
        }


    }
}
