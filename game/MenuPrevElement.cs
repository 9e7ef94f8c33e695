/*
 * Marks itself and switches back to the active element's previous element with the back sound.
 */
using UnityEngine;

//Przełącza do poprzedniego elementu.
[AddComponentMenu("Menu/Basics/Previous Element")]
public class MenuPrevElement : MenuButton {
	#region Public Functions
	//Kliknięcie
	public override void OnTouch()
	{
		Mark();
        MenuManager.SwitchElement(MenuManager.ActiveElement.previous, ESoundType.EST_BACK);
	}
	#endregion
}
