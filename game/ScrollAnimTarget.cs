using UnityEngine;

// Animations Data Storage object
public class ScrollAnimTarget : MonoBehaviour
{
    public string currentAnimationName;
}
