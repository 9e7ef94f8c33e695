/*
 * Turns touch input into calls on Touchable components and into swipe events. Each frame, Update
 * first counts down any timed lock and skips all input while items are locked. Otherwise every
 * touch is raycast from the main camera, and each unlocked Touchable it hits gets OnTouch, OnHold
 * or OnTouchEnd by phase. Finger 0 also records its start point on Began and compares it with its
 * end point on Ended to raise Swipe.
 */
using UnityEngine;

[AddComponentMenu("Input/Manager")]
public class TalvemexInputManager : MonoBehaviour
{
    public enum ESwipeDirection
    {
        NONE = 0,
        UP,
        DOWN,
        RIGHT,
        LEFT,
        COUNT
    }
	public delegate void OnSwipe ( ESwipeDirection swipeDirection );
	#region Public Variables
	public float swipeTreshholdX = 1.0f;
	public float swipeTreshholdY = 1.0f;
	#endregion
	#region Private Variables
	/// <summary>
	/// The lock state is static and shared across the scene; ItemController clears it when a
	/// purchase consume ends.
	/// </summary>
	private static bool itemsLocked = false;
	private Vector3 begSwipePosition;
	private static float itemLockTime = 0;
	private static bool itemLockTimeEnabled = false;
	public static OnSwipe Swipe;
	#endregion
	#region Public Functions
	#region Locking operations
	public static void LockAllItems()
	{
		itemsLocked = true;
	}
	public static void UnlockAllItems()
	{
		itemsLocked = false;
	}
	public static bool ItemsLocked
	{
		get
		{
			return itemsLocked;
		}
	}
	/// <summary>
	/// Example: the default of 0.75 locks input, and UpdateTimeLock unlocks it on the first frame
	/// where the remaining time is no longer positive.
	/// </summary>
	public static void LockAllItemForTime(float sec=0.75f)
	{
		LockAllItems();
		itemLockTimeEnabled = true;
		itemLockTime = sec;
	}
    private static void UpdateTimeLock()
    {
        if (!itemLockTimeEnabled)
            return;
        itemLockTime -= Time.deltaTime;

        if (itemLockTime > 0) return;

        itemLockTime = 0;
        itemLockTimeEnabled = false;
        UnlockAllItems();
    }
	#endregion
	// Use this for initialization
	void Start()
	{
        Util.CheckIfUniqueObject(typeof(TalvemexInputManager));
	}

	// Update is called once per frame
	void Update()
	{
        UpdateTimeLock();
		if (ItemsLocked) 
		{
            Debug.Log("LOCKED");
			return;
		}
		UpdateInput();
	}
	#endregion
	#region Private Functions
	// Updates the touch input
	void UpdateInput()
	{
        foreach(Touch touch in Input.touches)
        {   
            Debug.Log("phase" + touch.phase + " " + touch.fingerId);
            // Cancelled touches match none of these branches, so they neither end a touch nor
            // finish a swipe.
            if(touch.phase == TouchPhase.Began)
            {
                UpdateTouch(touch.position);

                if(touch.fingerId == 0) {UpdateSwipeBegin(touch.position);}
            }
            else if(touch.phase == TouchPhase.Stationary)
            {
                UpdateHold(touch.position);
            }
            else if(touch.phase == TouchPhase.Moved)
            {
                UpdateHold(touch.position);
            }
            else if(touch.phase == TouchPhase.Ended)
            {
                UpdateTouchEnd(touch.position);
                // Only finger 0 drives swipes. Its positions are in screen pixels, the same units
                // as the swipe thresholds.
                if(touch.fingerId == 0) {UpdateSwipeEnd(touch.position);}
            }
        }
	}
	// Updates the touch input position
	void UpdateTouch(Vector3 position)
	{
		Touchable[] touchables = FindTouchable(position);
		
		foreach (Touchable touchable in touchables)
		{
			if(!touchable.Locked)
			{
				touchable.OnTouch(position);
				// OnItemClicked and OnLockedItemClicked are empty hooks here, called once per
				// Touchable hit.
				OnItemClicked();
			}
			else
			{
				OnLockedItemClicked();
			}
		}
	}
	void UpdateTouchEnd(Vector3 position)
	{
		Touchable[] touchables = FindTouchable(position);
        
		foreach (Touchable touchable in touchables)
		{
			if(!touchable.Locked)
			{
				touchable.OnTouchEnd();
				OnItemClicked();
			}
			else
			{
				OnLockedItemClicked();
			}
		}
	}
	// Updates the hold state
	void UpdateHold(Vector3 position)
	{
		Touchable[] touchables = FindTouchable(position);
		
		foreach (Touchable touchable in touchables)
		{
			if(!touchable.Locked)
			{
				touchable.OnHold(position);
			}
		}
	}
	void UpdateSwipeBegin(Vector3 position)
	{
		begSwipePosition = position;
	}
	void UpdateSwipeEnd(Vector3 endSwipePosition)
	{
		float finalX = endSwipePosition.x;
		float finalY = endSwipePosition.y;
		
		float beginX = begSwipePosition.x;
		float beginY = begSwipePosition.y;
		
		float deltaX = (finalX - beginX);
		float deltaY = (finalY - beginY);
		
		// Horizontal and vertical are tested separately, so a diagonal drag past both thresholds
		// raises two events, horizontal first. With the default thresholds of 1, a drag of 40
		// pixels right and 3 down raises RIGHT, then DOWN.
		if (Mathf.Abs(deltaX) >= swipeTreshholdX)
		{
			if (deltaX > 0)
			{
				if (Swipe != null) { Swipe(ESwipeDirection.RIGHT); }
			}
			else
			{
				if (Swipe != null) { Swipe(ESwipeDirection.LEFT); }
			}
		}
		if (Mathf.Abs(deltaY) >= swipeTreshholdY)
		{
			if (deltaY > 0)
			{
				if (Swipe != null) { Swipe(ESwipeDirection.UP); }
			}
			else
			{
				if (Swipe != null) { Swipe(ESwipeDirection.DOWN); }
			}
		}
	}
	// Finds all Touchable items under the position
	Touchable[] FindTouchable(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit[] hits = Physics.RaycastAll(ray);
		Touchable[] touchables = new Touchable[hits.Length];
		for(int i = 0; i < hits.Length; i ++)
		{
			// A hit without a Touchable gives null, and those nulls are filtered out below.
			touchables[i] = (Touchable)hits[i].transform.gameObject.GetComponent(typeof(Touchable));
		}
		return System.Array.FindAll(touchables, t => t != null);
	}
	#endregion
	#region Virtual Functions
	public virtual void OnLockedItemClicked()
	{
		
	}
	public virtual void OnItemClicked()
	{
		
	}
	#endregion
}
