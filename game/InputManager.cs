/*
 * Turns each frame's touch state into game actions: one finger on an object goes to the HUD,
 * otherwise it becomes a swipe for the character, and double taps and the finger count are passed
 * on separately.
 */
using UnityEngine;

public class InputManager : SingletonBehaviour<InputManager> {
  private CharacterController Controller = null;

  private TouchManager TouchInfo { get; set; }

  // Use this for initialization
  void Awake() {
    TouchInfo = new TouchManager();
    Controller = CharacterController.Instance;
  }

  void Start() {
  }

  // Update is called once per frame
  void Update() {
    // Must run first so Fingers reflects this frame.
    TouchInfo.Update();

    if (TouchInfo.Fingers.Count == 1) {
      if (TouchInfo.Fingers[0].touchedObject != null) {
        Hud.HudInput(TouchInfo.Fingers[0].touchedObject, TouchInfo.Fingers[0].Phase);
      }
      else {
        Controller.OnSwipe(TouchInfo.Fingers[0].SwipeDirectionBegin);
      }
    }
    if (TouchManager.InputCounter.IsDoubleTap) {
      Controller.OnDoubleTap();
      Debug.Log("DOuble Tap");
    }
    Hud.ScreenTouched(TouchInfo.Fingers.Count);
  }
}
