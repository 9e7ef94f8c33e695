using UnityEngine;

[AddComponentMenu("Menu/Element & m e")]
[RequireComponent(typeof(MenuShowHide))]
public class MenuElement : MonoBehaviour
{
    public MenuElement previous { get; set; }
    public MenuShowHide menuShowHide { get; set; }

    void Start()
    {
        // Start resets the link, so a value set before Start runs is lost.
        previous = null;
        menuShowHide = gameObject.GetComponent<MenuShowHide>();
    }
}
