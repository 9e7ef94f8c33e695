/*
 * Imitates touch input with the mouse, turning pressed buttons into a finger count and the cursor
 * into a touch position and phase.
 */
using UnityEngine;

public class MouseToTouch {
  public struct pos {
    public Vector2 position;
    public TouchPhase phase;
  }

  public MouseToTouch() {
  }

  public int touchCount {
    get {
      // Left, right and middle buttons count as 1, 2 and 3 fingers; the release frame still
      // counts, so Ended gets reported.
      if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
        return 1;
      else if (Input.GetMouseButton(1) || Input.GetMouseButtonUp(1))
        return 2;
      else if (Input.GetMouseButton(2) || Input.GetMouseButtonUp(2))
        return 3;
      return 0;
    }
  }

  public bool IsDoubleTap { get; set;  }

  public pos GetTouch(int i) {
    pos res = new pos();
    res.position = Input.mousePosition;
    if (Input.GetMouseButtonDown(i))
      res.phase = TouchPhase.Began;
    else if (Input.GetMouseButton(i))
      res.phase = TouchPhase.Moved;
    // Checked last so a release wins; with no button activity the phase stays at its default,
    // Began.
    if (Input.GetMouseButtonUp(i))
      res.phase = TouchPhase.Ended;
    return res;
  }
}
