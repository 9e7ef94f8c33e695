/*
 * Turns Unity touches into per-finger state and frame-wide counts. Update, called each frame by
 * its owner, matches each touch to a FingerInfo by fingerId, creating one when new, and passes it
 * the phase and position. FingerInfo tracks the begin position, swipe direction, left or right
 * screen half, double taps and the object hit on the touchable layer. A finger that is no longer
 * touching is dropped unless it is still waiting for a double tap. The static InputCounter is then
 * rebuilt from the remaining fingers, and all distances are compared in viewport units against one
 * comfort zone.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchManager
{
	/// <summary>
	/// Static and shared by all instances; each constructor call replaces it.
	/// </summary>
	private static MouseToTouch mouse;

	/// <summary>
	/// Live fingers; an entry outlives its touch while its double-tap window is open.
	/// </summary>
	public List<FingerInfo> Fingers;

	#region Variable d'instance

	private int _touchCount;

	#endregion Variable d'instance

	#region Class FingerInfo

	/// <summary>
	/// State of one finger across frames, keyed by Unity's fingerId stored in Id.
	/// </summary>
	public class FingerInfo
	{
		public int Id;
		/// <summary>
		/// Set when a touch with this Id is seen during the current Update; cleared at the start of
		/// each Update.
		/// </summary>
		public bool IsDirty;
		public ScreenPart ScreenPartTouched = ScreenPart.None;
		
		public SwipeDirection SwipeDirection;
		/// <summary>
		/// Non-None only on the Moved frame where the direction first leaves None; otherwise None.
		/// </summary>
		public SwipeDirection SwipeDirectionBegin;
		/// <summary>
		/// When true, Moved uses the eight-way reader, and any movement at all yields a direction.
		/// </summary>
		public bool IsJoystickUsage;

		public Vector3 BeginTouchPosition = Vector3.zero;
		public Vector3 TouchPosition = Vector3.zero;

		public bool IsDoubleTap;
		/// <summary>
		/// Seconds left during which a new Began near DoubleTapPosition counts as a double tap.
		/// </summary>
		public float DoubleTapTimer;
		public Vector3 DoubleTapPosition = Vector3.zero;
		public GameObject touchedObject;
		public TouchPhase Phase;
		private float _beginTimer;
		private float _beginTime = 0.1f;
		private float xDistance;
		private float yDistance;
		/// <summary>
		/// Viewport distance from BeginTouchPosition, overwritten by each direction or screen-part
		/// check.
		/// </summary>
		private float flickDistance;
		public bool IsWaitingForDoubleTap
		{
			get
			{
				if (DoubleTapTimer > 0)
					return true;
				else
					return false;
			}
		}
		/// <summary>
		/// True for the first _beginTime seconds after Began; it feeds InputCounter.FingersAtBegin.
		/// </summary>
		public bool IsBeginZone
		{
			get
			{
				if (_beginTimer > 0)
					return true;
				else
					return false;
			}
		}

		/// <summary>
		/// Only counts down the double-tap window. It is also called on its own for lifted fingers,
		/// so their window still runs out.
		/// </summary>
		public void UpdateFingerInfo()
		{
			if (DoubleTapTimer > 0)
			{
				DoubleTapTimer -= Time.deltaTime;
			}
		}
		/// <summary>
		/// Per-frame update for a touch that is present: timers tick first, then the double tap and
		/// touched object are evaluated for this phase, then the switch updates positions and
		/// directions.
		/// </summary>
		public void UpdateFingerInfo(TouchPhase touchPhase, Vector3 touchPosition)
		{			
			UpdateFingerInfo();
			if (_beginTimer > 0)
			{
				_beginTimer -= Time.deltaTime;
				if (_beginTimer <= 0)
					DebugConsole.Log("Ends BeginZone: " + Id);
			}
			// Evaluated on every phase, but only Began can return true, so the flag lasts a single
			// frame.
			IsDoubleTap = UpdateDoubleTap(touchPhase, touchPosition);
			// The raycast runs for every phase, so touchedObject follows the finger and is null
			// when nothing on the layer is under it.
			touchedObject = UpdateTouchableObject(touchPhase, touchPosition);

			switch (touchPhase)
			{
				case TouchPhase.Began:
					// Opens the begin zone and makes this point the origin for swipe and
					// screen-part tests; with zero offset, the screen part is the half where the
					// finger landed.
					_beginTimer = _beginTime;
					BeginTouchPosition = touchPosition;
					ScreenPartTouched = GetTouchedScreenPart(touchPosition);
					break;

				case TouchPhase.Moved:
					TouchPosition = touchPosition;

					SwipeDirection oldDir = SwipeDirection;

					if (IsJoystickUsage)
						SwipeDirection = GetSwipeDirection(TouchPosition);
					else
						SwipeDirection = GetSwipeDirection(TouchPosition, true); // 2 Axis

					ScreenPartTouched = GetTouchedScreenPart(TouchPosition);

					// Flags the frame a swipe starts: None then Right yields Right for one frame,
					// Right then Right yields None, and Right then Up also yields None because the
					// old direction wasn't None.
					if (oldDir != SwipeDirection && oldDir == SwipeDirection.None)
						SwipeDirectionBegin = SwipeDirection;
					else
						SwipeDirectionBegin = SwipeDirection.None;

					break;

				case TouchPhase.Stationary:
					TouchPosition = touchPosition;
					break;

				case TouchPhase.Ended:
				case TouchPhase.Canceled:
					// Lifting clears direction, screen part and begin zone but keeps
					// DoubleTapTimer, so the finger can stay in the list for a second tap.
					_beginTimer = 0;
					ScreenPartTouched = ScreenPart.None;
					SwipeDirection = SwipeDirection.None;
					SwipeDirectionBegin = SwipeDirection.None;
					break;

				default:
					break;
			}

			Phase = touchPhase;
		}

		public void UpdateCollisionWithObject()
		{

		}
		/// <summary>
		/// Only Began matters. If a window is open, the tap counts as a double tap when it lies
		/// within the comfort zone of the stored tap, and the window closes either way; a miss, or
		/// no open window, opens a new window here. E.g. taps at viewport (0.50,0.50) then
		/// (0.51,0.52) within 0.5 s are ≈0.022 apart, under 0.03, so it is a double tap, and a
		/// third tap starts fresh.
		/// </summary>
		private bool UpdateDoubleTap(TouchPhase phase, Vector3 tapPosition)
		{
			bool doubleTap = false;
			if (phase == TouchPhase.Began) // Touch
			{
				if (DoubleTapTimer > 0f) // Already start, test if this is in the same region
				{
					float dist = GetScreenToViewPortDistance(DoubleTapPosition, tapPosition);
					if (dist < _comfortZone)
						doubleTap = true;
					DoubleTapTimer = 0f;
				}

				if (DoubleTapTimer <= 0 && !doubleTap)
				{
					DoubleTapTimer = DoubleTapTime;
					DoubleTapPosition = tapPosition;
				}
			}
			return doubleTap;
		}

		private GameObject UpdateTouchableObject(TouchPhase phase, Vector3 tapPosition)
		{
			GameObject _touchedObject = null;
				// Hits are also limited to 10 world units from the main camera.
				int layerMask = 1 << 14; // Look only for Touchable ( mask = 1 * 2^14 )
				Ray ray = Camera.main.ScreenPointToRay(tapPosition);
				RaycastHit hit;
				bool touch = Physics.Raycast(ray, out hit, 10f, layerMask);
				if (touch)
				{
					_touchedObject = hit.collider.gameObject;
				}
			return _touchedObject;
		}
		/// <summary>
		/// Reports a half only while the finger stays within the comfort zone of its begin point:
		/// viewport x above 0.5 is Right, otherwise Left, so exactly 0.5 is Left. Larger movement
		/// gives None, and Top or Bottom is never returned.
		/// </summary>
		public ScreenPart GetTouchedScreenPart(Vector2 touchPosition)
		{
			Vector3 tap1 = Camera.main.ScreenToViewportPoint(BeginTouchPosition);
			Vector3 tap2 = Camera.main.ScreenToViewportPoint(touchPosition);
			flickDistance = (tap2 - tap1).magnitude;
			if (flickDistance < _comfortZone)
			{
				if (tap2.x > 0.5)
					return ScreenPart.Right;
				else
					return ScreenPart.Left;
			}
			return ScreenPart.None;
		}
		/// <summary>
		/// Provide finger direction from begin tap, and tap position. It can be in 2 axis or 8 axis
		/// </summary>
		/// <param name="touchPosition">Touch position on screen</param>
		/// <param name="TwoAxis">is restrict in 2 axis ?</param>
		/// <returns>Swipe direction</returns>
		public SwipeDirection GetSwipeDirection(Vector2 touchPosition, bool TwoAxis)
		{
			Vector3 tap1 = Camera.main.ScreenToViewportPoint(BeginTouchPosition);
			Vector3 tap2 = Camera.main.ScreenToViewportPoint(touchPosition);

			flickDistance = (tap2 - tap1).magnitude;
			// Below the comfort zone there is no swipe. Beyond it the larger axis wins and ties go
			// vertical, e.g. an offset of (0.05,0.02) gives Right and (0.02,-0.02) gives Down.
			if (flickDistance > _comfortZone)
			{
				xDistance = Mathf.Abs(tap2.x - tap1.x);
				yDistance = Mathf.Abs(tap2.y - tap1.y);

				if (xDistance > yDistance)
				{
					if (tap2.x > tap1.x)
						return SwipeDirection.Right;
					else
						return SwipeDirection.Left;
				}
				else
				{
					if (tap2.y > tap1.y)
						return SwipeDirection.Up;
					else
						return SwipeDirection.Down;
				}
			}
			return SwipeDirection.None;
		}

		/// <summary>
		/// Provide finger direction from begin tap, and tap position
		/// </summary>
		/// <param name="touchPosition">Touch position on screen</param>
		/// <returns>Swipe direction</returns>
		public SwipeDirection GetSwipeDirection(Vector2 touchPosition)
		{
			Vector3 tap1 = Camera.main.ScreenToViewportPoint(BeginTouchPosition);
			Vector3 tap2 = Camera.main.ScreenToViewportPoint(touchPosition);
			Vector3 touchDirection = tap2 - tap1;

			flickDistance = touchDirection.magnitude;
			touchDirection.Normalize();

			// In joystick mode any offset counts; inside the comfort zone only the horizontal sign
			// is used, giving Right or Left, and an offset with no x change, including zero, gives
			// Left.
			if (flickDistance > _comfortZone || IsJoystickUsage)
			{
				xDistance = Mathf.Abs(tap2.x - tap1.x);
				yDistance = Mathf.Abs(tap2.y - tap1.y);

				if (tap2.x > tap1.x)
				{
					if (IsJoystickUsage && flickDistance > _comfortZone || !IsJoystickUsage)
					{
						// Components of the unit direction within 0.6 of each other mean a
						// diagonal, which covers about 20° to 70° from horizontal. E.g. (0.8,0.6)
						// differs by 0.2 and gives UpperRight when moving up, while (0.97,0.24)
						// differs by 0.73 and falls through to Right.
						if (Mathf.Abs(Mathf.Abs(touchDirection.x) - Mathf.Abs(touchDirection.y)) < 0.6f)
						{
							if (tap2.y > tap1.y)
								return SwipeDirection.UpperRight;
							else
								return SwipeDirection.BottomRight;
						}
						else
						{
							// Outside the diagonal band, the larger axis picks a straight
							// direction and ties go vertical.
							if (xDistance > yDistance)
								return SwipeDirection.Right;
							else
							{
								if (tap2.y > tap1.y)
									return SwipeDirection.Up;
								else
									return SwipeDirection.Down;
							}
						}
					}
					else
					{
						return SwipeDirection.Right;
					}
				}
				else
				{
					// Mirrors the right-hand branch; it is also taken when x is unchanged, so a
					// purely vertical move, direction (0,1), ends as Up or Down.
					if (IsJoystickUsage && flickDistance > _comfortZone || !IsJoystickUsage)
					{
						if (Mathf.Abs(Mathf.Abs(touchDirection.x) - Mathf.Abs(touchDirection.y)) < 0.6f)
						{
							if (tap2.y > tap1.y)
								return SwipeDirection.UpperLeft;
							else
								return SwipeDirection.BottomLeft;
						}
						else
						{
							if (xDistance > yDistance)
								return SwipeDirection.Left;
							else
							{
								if (tap2.y > tap1.y)
									return SwipeDirection.Up;
								else
									return SwipeDirection.Down;
							}
						}
					}
					else
					{
						return SwipeDirection.Left;
					}
				}
				
			}
			return SwipeDirection.None;
		}

		/// <summary>
		/// Resets the gesture state; Id, TouchPosition, touchedObject, Phase and IsJoystickUsage
		/// are kept.
		/// </summary>
		public void CleanInfo()
		{
			IsDirty = false;
			BeginTouchPosition = Vector3.zero;
			DoubleTapPosition = Vector3.zero;
			ScreenPartTouched = ScreenPart.None;
			SwipeDirection = SwipeDirection.None;
			SwipeDirectionBegin = SwipeDirection.None;
			IsDoubleTap = false;
			DoubleTapTimer = 0f;
			_beginTimer = 0f;
		}
		/// <summary>
		/// Reuses this object for another fingerId with all tracked gesture state cleared.
		/// </summary>
		public void ResetFinger(int fingerId)
		{
			Id = fingerId;
			CleanInfo();
		}
	}
	#endregion Class FingerInfo

	#region Class InputCounter

	/// <summary>
	/// Static totals over all live fingers, shared by every TouchManager, zeroed and refilled at
	/// the end of each Update, so they describe the last processed frame.
	/// </summary>
	public static class InputCounter
	{
		public static int ScreenLeftPartTouched = 0;
		public static int ScreenRightPartTouched;
		public static int FingersAtBegin;
		public static int SwipeUp;
		public static int SwipeDown;
		public static int SwipeLeft;
		public static int SwipeRight;
		public static ScreenPart LastFingerTouched;
		public static SwipeDirection LastFingerSwipe;
		public static ScreenPart FirstFingerTouched;
		public static SwipeDirection FirstFingerSwipe;
		public static bool IsDoubleTap = false;

		public static void CleanCounter()
		{
			ScreenLeftPartTouched = 0;
			ScreenRightPartTouched = 0;
			FingersAtBegin = 0;
			SwipeUp = 0;
			SwipeDown = 0;
			SwipeLeft = 0;
			SwipeRight = 0;
			LastFingerTouched = ScreenPart.None;
			LastFingerSwipe = SwipeDirection.None;
			FirstFingerTouched = ScreenPart.None;
			FirstFingerSwipe = SwipeDirection.None;
			IsDoubleTap = false;
		}
		/// <summary>
		/// Top and Bottom are accepted but never counted. LastFingerTouched and IsDoubleTap come
		/// from the last finger in list order that has a screen part.
		/// </summary>
		public static void UpdateCounter(ScreenPart partTouched, bool doubleTap, bool beginning)
		{
			switch (partTouched)
			{
				case ScreenPart.Left:
					ScreenLeftPartTouched++;
					break;
				case ScreenPart.Right:
					ScreenRightPartTouched++;
					break;
				case ScreenPart.Top:
					break;
				case ScreenPart.Bottom:
					break;
				default:
					break;
			}

			if (partTouched != ScreenPart.None)
			{
				LastFingerTouched = partTouched;
				IsDoubleTap = doubleTap;
			}

			// A None value gets overwritten by the next finger, so this ends up as the first
			// non-None part in list order.
			if (FirstFingerTouched == ScreenPart.None)
			{
				FirstFingerTouched = partTouched;
			}

			// The caller passes IsBeginZone, so this counts fingers still inside their begin zone.
			if (beginning)
			{
				FingersAtBegin++;
			}
		}
		/// <summary>
		/// Diagonals add to no total but still set LastFingerSwipe and, as the first non-None,
		/// FirstFingerSwipe.
		/// </summary>
		public static void UpdateCounter(SwipeDirection direction)
		{
			switch (direction)
			{
				case SwipeDirection.Left:
					SwipeLeft++;
					break;
				case SwipeDirection.Right:
					SwipeRight++;
					break;
				case SwipeDirection.Up:
					SwipeUp++;
					break;
				case SwipeDirection.Down:
					SwipeDown++;
					break;
				default:
					break;
			}

			if (direction != SwipeDirection.None)
			{
				LastFingerSwipe = direction;
			}

			if (FirstFingerSwipe == SwipeDirection.None)
			{
				FirstFingerSwipe = direction;
			}
		}
	}
	#endregion Class InputCounter

	#region Variable de class

	public enum ScreenPart
	{
		None,
		Left,
		Right,
		Top,
		Bottom
	}

	public enum SwipeDirection
	{
		None,
		Left,
		Right,
		Up,
		Down,
		UpperLeft,
		UpperRight,
		BottomLeft,
		BottomRight
	}

	public static int MAX_FINGERS = 3;
	public static bool TouchEnabled = true;
	/// <summary>
	/// How long a tap waits for a second one, which is also how long a lifted finger stays in
	/// Fingers.
	/// </summary>
	private static float DoubleTapTime = 0.5f;
	// Must be viewport unit
	private static float _comfortZone = 0.03f;

	#endregion Variable de class

	#region Constructeur

	public TouchManager()
	{
		mouse = new MouseToTouch();

		Fingers = new List<FingerInfo>();
	}
	
	#endregion Constructeur

	#region Méthodes d'instance

	public void Update()
	{
		#region Ecoute des entrées utilisateurs

		_touchCount = Input.touchCount;

		// Clean unused finger
		foreach(var finger in Fingers)
		{
			// Cleared first, so any finger not seen this frame stays false and can be removed
			// below.
			finger.IsDirty = false;
		}

		if (_touchCount > 0)
		{
			// Update all fingers
			for (int i = 0; i < _touchCount; i++)
			{
				Touch t = Input.touches[i];

				// Recuperation des infos des touchés
				Vector2 _touchPosition = t.position;
				TouchPhase _touchPhase = t.phase;
				int fingerId = t.fingerId;

				bool fingerFound = false;

				// Entries are only added when no match exists, so each Id has one entry.
				foreach (FingerInfo finger in Fingers)
				{
					if (fingerId == finger.Id)
					{
						finger.IsDirty = true;
						finger.UpdateFingerInfo(_touchPhase, _touchPosition);
						fingerFound = true;
					}
				}

				if (fingerFound == false)
				{	
					// The new entry receives the same first update, so a Began seen now opens its
					// begin zone and double-tap window.
					FingerInfo info = new FingerInfo();
					info.Id = fingerId;
					info.IsDirty = true;
					Fingers.Add(info);
					DebugConsole.Log("Add Finger: " + fingerId + " Count: " + Fingers.Count);
					info.UpdateFingerInfo(_touchPhase, _touchPosition);
				}

				// A touch with fingerId 2 beginning toggles the debug console.
				if (fingerId == 2 && _touchPhase == TouchPhase.Began)
					DebugConsole.IsOpen = !DebugConsole.IsOpen;

			}
		}
		int countFinger = Fingers.Count;
		// Removes fingers not seen this frame unless their double-tap window is open, so a later
		// touch reporting the same fingerId finds the kept entry.
		Fingers.RemoveAll(NotDirtyFinger);
		if (Fingers.Count != countFinger)
		{
			DebugConsole.Log("-Count Fingers: " + countFinger + " ->> " + Fingers.Count);
		}
		{
			// Counters cover only the current frame, so they are zeroed and rebuilt from every
			// remaining finger.
			InputCounter.CleanCounter();
			foreach (FingerInfo finger in Fingers)
			{
				// Lifted fingers get no touch update, so their window is ticked here; once it runs
				// out, a later frame removes them.
				if (!finger.IsDirty && finger.IsWaitingForDoubleTap)
				{
					finger.UpdateFingerInfo();
				}
				if (finger.IsDoubleTap)
					DebugConsole.Log("DOUBLE_TAP Id: " + finger.Id);
				InputCounter.UpdateCounter(finger.SwipeDirection);
				InputCounter.UpdateCounter(finger.ScreenPartTouched, finger.IsDoubleTap, finger.IsBeginZone);

			}
		}
		#endregion
	}
	#endregion Méthodes d'instance

	#region Méthodes de class 

	/// <summary>
	/// RemoveAll predicate: true for a finger not touched this frame whose double-tap window has
	/// run out.
	/// </summary>
	private static bool NotDirtyFinger(FingerInfo finger)
	{
		if (!finger.IsDirty && !finger.IsWaitingForDoubleTap)
			DebugConsole.Log("Remove Finger: " + finger.Id);

		return (!finger.IsDirty && !finger.IsWaitingForDoubleTap);
	}
	
	/// <summary>
	/// Measures in viewport units so thresholds don't depend on resolution, e.g. 30 pixels across a
	/// 1000-pixel-wide screen is 0.03.
	/// </summary>
	private static float GetScreenToViewPortDistance(Vector3 position1, Vector3 position2)
	{
		Vector3 tap1 = Camera.main.ScreenToViewportPoint(position1);
		Vector3 tap2 = Camera.main.ScreenToViewportPoint(position2);
		return (tap1 - tap2).magnitude;
	}

	#endregion Méthodes de class 

}
