using UnityEngine;

//Kolejny przycisk menu.
[AddComponentMenu("Menu/Basics/Switch Button")]
public class MenuButtonSwitch : MenuButton
{

	// Use this for initialization
	void Start ()
    {
	
	}

    #region Public functions
    /// <summary>
    /// This toggles the mark. Marking can still unmark the previously marked button.
    /// </summary>
    public override void OnTouch()
    {
        //Przełącza aktywność.
        if (!Marked)
        {
            Mark();
        }
        else
        {
            Unmark();
        }
    }
    #endregion
    #region Private functions
    #endregion
}
