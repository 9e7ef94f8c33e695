/*
 * Level start button. It checks that the level and the current character are unlocked and shows a
 * message through MenuManager.SetText if not. Otherwise it flies the object named "Character"
 * upward for FlyTime seconds, then loads scene LevelIndex.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Play : MenuButton {
	
	public MenuElement NewPlayerMenuElement;
	public MenuElement CharacterMenuElement;
	public GameObject Loading;
	
	public int LevelIndex;

	private GameObject character;
	public float FlyTime = 1.0f;
	private void Awake()
	{
		character = GameObject.Find("Character");
	}
		
	public void Start () {
		UserData.Load();

		// A Level1unLocked value of 0 triggers UserData.Reset.
		if(UserData.Level1unLocked == 0)
			UserData.Reset();
	}

    public override void OnTouch()
    {
		if((UserData.Level2unLocked == 0 && LevelIndex == 2) ||
			(UserData.Level3unLocked == 0 && LevelIndex == 3))
		{
			LoadFailed();
		}
		else if(!UserData.IsCharacterOwned())
		{
			PlayerLoadFailed();
		}
		else
		{
		    StartCoroutine("PlayerStart");
			if(Loading != null)
				Loading.animation.Play();
		}
    }
	
	private void LoadFailed(){
		if(LevelIndex == 2)
        	MenuManager.SetText("Buy AquaGear");
		else if(LevelIndex == 3)
        	MenuManager.SetText("Buy JetPack");
	}
	
	private void PlayerLoadFailed(){
        MenuManager.SetText("Character locked");
	}

	private IEnumerator PlayerStart()
	{
        // Moves 20 units per second, so with FlyTime 1 the character rises about 20 units. FlyTime
        // is used up and not restored, so a second start in the same scene skips the flight.
        while (FlyTime > 0)
        {
            character.transform.position += 
                Vector3.up * 20 * Time.deltaTime;
            FlyTime -= Time.deltaTime;
            yield return 0;
        }
	    Application.LoadLevel(LevelIndex);
	}
}
