/*
 * Buys the character currently shown in the menu when this button is touched. It checks the price
 * against coins and ownership, then deducts the coins, records ownership, saves and refreshes the
 * achievement board.
 */
using UnityEngine;


public class BuyRoboButton : MenuButton
{
    // Use this for initialization
    void Start()
    {



    }

    // Update is called once per frame
    void Update()
    {

    }

    public override void OnTouch()
    {
        bool isOwned = UserData.IsCharacterOwned();
        // The price is looked up at the index stored in UserData. MenuCharacters sets that index
        // whenever it shows a character, so this is the character on screen.
        int price = SingletonBehaviour<MenuCharacters>.Instance.CharactersPrice[UserData.chosenCharacterIndex];
        // A negative price means the character cannot be bought with coins. An owned character
        // with a non-negative price returns here with no message.
        if (price > UserData.coins || price < 0 || isOwned)
        {
            if (price < 0)
            {
                //Wyświetlanie informacji o braku osiągnięć
                MenuManager.SetText("Complete Achievements");
            }
            else if (price > UserData.coins && !isOwned)
            {
                MenuManager.SetText("Not Enough Batteries");
            }
            return;
        }
        UserData.coins -= price;
        SingletonBehaviour<ScoreScript>.Instance.AchivmentOnRoboBuy();
        UserData.OwnCharacter();
		UserData.Save();
		SingletonBehaviour<MenuAchivments>.Instance.setAchivments();
        MenuManager.playSound(ESoundType.EST_NEXT);

    }
}
