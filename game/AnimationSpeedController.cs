using System;
[System.Serializable]
public class AnimationSpeedController : UnityEngine.MonoBehaviour {
  UnityEngine.Animation _animation;
  // The start and end animation speed
  public float animationSpeed = 1f;

  // Applies the animation speed to the start and end animations
  public virtual void Start () {
    _animation = (UnityEngine.Animation) GetComponent (typeof (UnityEngine.Animation));
    // The Animation component must have clips named "start" and "end", or these lines throw.
    _animation["start"].speed = animationSpeed;
    _animation["end"].speed = animationSpeed;
  }

  public virtual void Main () {
  }
}
