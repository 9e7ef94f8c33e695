/*
 * Confirms a new player: when the name is non-empty it saves UserData, marks itself and moves to
 * NextMenuElement.
 */
using UnityEngine;

public class SaveNewPlayer : MenuButton {
	
    public MenuElement NextMenuElement;		
	
    public override void OnTouch()
    {
		if(UserData.playerName.Length == 0)
			return;

		UserData.Save();
		Mark();
        MenuManager.SwitchElement(NextMenuElement);
    }
}
