/*
 * Marks itself and switches the menu to nextElement with the forward sound.
 */
using UnityEngine;

//Przełącza do następnego elementu menu.
[AddComponentMenu("Menu/Basics/Next Element")]
public class MenuNextElement : MenuButton {
	#region Public Variables
	public MenuElement nextElement;
	#endregion
	#region Public Functions
	//Kliknięcie
	public override void OnTouch()
	{
		Mark();
        MenuManager.SwitchElement(nextElement,ESoundType.EST_NEXT);
	}
	#endregion
}
