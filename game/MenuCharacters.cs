/*
 * Runs the character carousel. It instantiates the selected prefab under CharacterParent, plays
 * its idle clip, shows its name and index dot, and reports ownership and price to InfoBoard. Next
 * and Previous destroy the current instance and wrap the index around Characters before
 * rebuilding. It also listens to UserData.OnDataChange to show the motor and jetpack only when
 * their levels are unlocked, and unsubscribes in OnDestroy.
 */
using UnityEngine;

public class MenuCharacters : SingletonBehaviour<MenuCharacters>
{
    /// <summary>
    /// Indexed by characterIndex together with Characters and CharactersPrice, so all three need
    /// matching lengths.
    /// </summary>
    public string[] CharacterNames={
		"Robo Pop",
		"Girl Robo",
		"Fatty Robo",
		"Military Robo",
		"Ninja Robo",
		"Football Robo"};


    public GameObject[] Characters;
    public int[] CharactersPrice;
    public TextMesh RoboNameText;
    public GameObject jetPack;
    public GameObject motor;
    public MeshRenderer[] Dots;

    public int characterIndex;
    public Transform CharacterParent;

    public ParticleSystem PuffEffect;
    public GameObject chosenCharater;
    /// <summary>
    /// Static, so the last selected prefab stays readable by other code that has no reference to
    /// this component.
    /// </summary>
    public static GameObject chosenPrefab;
    public float characterSize = 1;
    public string idleAnimationName = "run";
    public float animationSpeed = 1.5f;



    // Use this for initialization
    void Start()
    {
        characterIndex = UserData.chosenCharacterIndex;
        ChooseCharacter();
        UserData.OnDataChange += this.InfoChanged;
        InfoChanged();

    }

    // Update is called once per frame
    void Update()
    {

    }

    // Next Character
    public void Next()
    {
        Destroy(chosenCharater);
        // With six characters, index 5 wraps to 0, and Previous turns 0 into 5.
        characterIndex = (characterIndex < Characters.Length - 1) ? (characterIndex + 1) : 0;
        ChooseCharacter();

    }

    // Previous Character
    public void Previous()
    {
        Destroy(chosenCharater);
        characterIndex = (characterIndex > 0) ? (characterIndex - 1) : Characters.Length - 1;
        ChooseCharacter();
    }

    public void ChooseCharacter()
    {
        PuffEffect.Play();
        chosenPrefab = Characters[characterIndex];
        chosenCharater = Instantiate(Characters[characterIndex]) as GameObject;
        chosenCharater.transform.parent = CharacterParent;
        chosenCharater.transform.localPosition = Vector3.zero;
        chosenCharater.transform.localRotation = Quaternion.identity;
		// Stopping first clears any clip the prefab is already playing before it is scaled and the
		// idle clip starts at animationSpeed.
		chosenCharater.animation.Stop();

        chosenCharater.transform.localScale = new Vector3(characterSize, characterSize, characterSize);
        chosenCharater.animation.Play(idleAnimationName);
        chosenCharater.animation[idleAnimationName].normalizedSpeed = animationSpeed;
        // The index is stored in UserData straight away, so BuyRoboButton prices the character now
        // on screen.
        UserData.chosenCharacterIndex = characterIndex;
        RoboNameText.text = CharacterNames[characterIndex];

        // ustawia odpowiednie kropki poniżej
        for (int i = 0; i < Dots.Length; i++)
        {
            if (i == characterIndex)
            {
                Dots[i].enabled = true;
            }
            else
            {
                Dots[i].enabled = false;
            }

        }
        // InfoBoard receives true for the last character and false for every other one.
        if (characterIndex == Characters.Length - 1)
        {
            SingletonBehaviour<InfoBoard>.Instance.SetRobotInfo(UserData.IsCharacterOwned(), CharactersPrice[characterIndex], true);
        }
        else
        {
            SingletonBehaviour<InfoBoard>.Instance.SetRobotInfo(UserData.IsCharacterOwned(), CharactersPrice[characterIndex], false);
        }
    }

    private void OnDestroy()
    {
        UserData.OnDataChange -= this.InfoChanged;
    }
    public void InfoChanged()
    {
        // Each unlock flag is compared with 1; any other value hides the attachment.
        if (UserData.Level2unLocked == 1)
        {
            motor.SetActiveRecursively(true);
        }
        else
        {
            motor.SetActiveRecursively(false);
        }
        if (UserData.Level3unLocked == 1)
        {
            jetPack.SetActiveRecursively(true);
        }
        else
        {
            jetPack.SetActiveRecursively(false);
        }
        if (characterIndex == Characters.Length - 1)
        {
            SingletonBehaviour<InfoBoard>.Instance.SetRobotInfo(UserData.IsCharacterOwned(), CharactersPrice[characterIndex], true);
        }
        else
        {
            SingletonBehaviour<InfoBoard>.Instance.SetRobotInfo(UserData.IsCharacterOwned(), CharactersPrice[characterIndex], false);
        }
    }
}
