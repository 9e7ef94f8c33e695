/*
 * Base for menu parts that react to swipes only while their menu element is shown. Start registers
 * show and hide actions on the element that add and remove OnSwipe on the static
 * TalvemexInputManager.Swipe delegate, and OnDestroy removes it as well.
 */
using UnityEngine;

public abstract class MenuSwipe : MonoBehaviour
{
	#region Public Variables
	public MenuElement parentElement;
	#endregion
	#region Private Variables
	#endregion
	#region Public Functions
	#endregion
	#region Private Functions
	protected abstract void OnSwipe(TalvemexInputManager.ESwipeDirection swipeDirection);
	#endregion
	// Use this for initialization
	void Start ()
	{
		if (parentElement == null)
		{
			parentElement = gameObject.GetComponent<MenuElement>();
		}
		parentElement.menuShowHide.onShowActions.Add("SubscribeSwipeEvent", SubscribeSwipeEvent);
        parentElement.menuShowHide.onHideActions.Add("UnsubscribeSwipeEvent", UnsubscribeSwipeEvent);
	}

	private void SubscribeSwipeEvent()
    {
		Debug.Log("Sub");
		TalvemexInputManager.Swipe+=OnSwipe;
    }
    private void UnsubscribeSwipeEvent()
    {
		Debug.Log("Unsub");
		TalvemexInputManager.Swipe-=OnSwipe;
    }
    void OnDestroy()
    {
        UnsubscribeSwipeEvent();
    }
	#region Virtual Functions
	#endregion
}
