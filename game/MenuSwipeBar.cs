/*
 * Shows the bar on a right swipe and hides it on a left swipe, acting only when the bar is not
 * already in that state; up and down swipes are ignored.
 */
using UnityEngine;

public class MenuSwipeBar : MenuSwipe
{
	#region Public Variables
    public MenuShowHide bar;

	#endregion
	#region Private Variables
	#endregion
	#region Public Functions
	#endregion
	#region Private Functions
	#endregion
	#region Virtual Functions
	protected override void OnSwipe(TalvemexInputManager.ESwipeDirection swipeDirection)
	{
        if (swipeDirection == TalvemexInputManager.ESwipeDirection.RIGHT)
        {
			if(!bar.Shown)
			{
            	bar.Show();
			}
        }
        else if (swipeDirection == TalvemexInputManager.ESwipeDirection.LEFT)
        {
			if(bar.Shown)
			{
				bar.Hide();
			}
        }
	}
	#endregion
}
