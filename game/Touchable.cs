using UnityEngine;

/// <summary>
/// An abstract class which holds OnTouch stuff. It has a boxcollider. The functions it contains are :
/// OnTouch()
/// OnTouchEnd()
/// OnTouch(Vector3)
/// OnHold()
/// OnHold(Vector3)
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public abstract class Touchable : MonoBehaviour
{
    // Touchable object can be locked
    public bool Locked;
	
    /// <summary>
    /// Subclasses must handle a plain touch; the position overloads fall back to the parameterless
    /// versions.
    /// </summary>
    public abstract void OnTouch();

    public virtual void OnTouchEnd() { }

    public virtual void OnTouch(Vector3 position)
    {
        OnTouch();
    }

    public virtual void OnHold() { }

    public virtual void OnHold(Vector3 position)
    {
        OnHold();
    }
}
