/*
 * Holds the player's progress and settings in static fields and persists them through PlayerPrefs.
 * Save writes every field under a fixed key, saves achievements, flushes to disk, then raises
 * OnDataChange. Load reads the same keys back and derives firstTime from the player name. Reset
 * restores defaults and round-trips them through Save and Load. The character and item helpers map
 * indices and item types onto these fields, and UseItem persists each change at once.
 */
using UnityEngine;
using System.Text;

public class UserData : MonoBehaviour 
{
	public delegate void DataChangeHandler();
	
	static private event DataChangeHandler onDataChange;
	
	static public event DataChangeHandler OnDataChange{
		// Removing before adding means a handler subscribed twice is still called only once per
		// change.
		add{
			onDataChange -= value;
			onDataChange += value;
		}
		remove{
			onDataChange -= value;
		}
	}
	
	public static int coins = 0;
	public static int raceCoins = 0;
	public static int globalPoints = 0;
	public static int chosenCharacterIndex = 0;
	
	public static bool raceVictory = false;
	public static int racePoints = 0;
	public static float raceTime = 0;
	
	public static float SFXVolume = 1.0f;
	public static float BGSVolume = 1.0f;
	
	public static string playerName;
	
	public static int upgradeLevel_energy   = 0;
	public static int upgradeLevel_bonusLevel = 0;
	public static int upgradeLevel_multiplier = 0;
	public static int upgradeLevel_immortal  = 0;
	
	public static bool girlRobo = false;
	public static bool fattyRobo = false;
	public static bool militaryRobo = false;
	public static bool ninjaRobo = false;
	public static bool nflRobo = false;
	
	public static bool firstTime = true;
	
	public static int Level1unLocked = 1;
	public static int Level2unLocked = 0;
	public static int Level3unLocked = 0;
	
	
	public static EDeviceMode deviceMode = EDeviceMode.EDM_HUD;
	
	#region  Outfits
	public static int Coins
	{
		get { return coins; }
		// Caps the total at 9,999,999. For example, 9,990,000 + 15,000 stores 9,999,999. Writes to
		// the coins field directly skip this cap.
		set { coins = Mathf.Min(value, 9999999); }
	}
	
	/// <summary>
	/// Length 3 matches the loops in Save and Load.
	/// </summary>
	public static bool[] owned_hat    = new bool[3];
	public static bool[] owned_assCovers  = new bool[3];
	public static bool[] owned_cover = new bool[3];
	public static bool[] owned_roller = new bool[3];
	
	
	
	#endregion
	static public void Save()
	{
		PlayerPrefs.SetInt("coins", coins);
		PlayerPrefs.SetInt("raceCoins", raceCoins);
		PlayerPrefs.SetInt("chosenCharacterIndex", chosenCharacterIndex);
		PlayerPrefs.SetInt("score", globalPoints);
		PlayerPrefs.SetFloat("SFXVolume", SFXVolume);
		PlayerPrefs.SetFloat("BGSVolume", BGSVolume);
		PlayerPrefs.SetString("playerName", playerName);
		
		PlayerPrefs.SetInt("upgradeLevel_energy", upgradeLevel_energy);
		PlayerPrefs.SetInt("upgradeLevel_bonusLevel", upgradeLevel_bonusLevel);
		PlayerPrefs.SetInt("upgradeLevel_multiplier", upgradeLevel_multiplier);
		PlayerPrefs.SetInt("upgradeLevel_immortal", upgradeLevel_immortal);


		PlayerPrefs.SetInt("girlRobo", girlRobo ? 1 : 0);
		PlayerPrefs.SetInt("fattyRobo", fattyRobo ? 1 : 0);
		PlayerPrefs.SetInt("militaryRobo", militaryRobo ? 1 : 0);
		PlayerPrefs.SetInt("ninjaRobo", ninjaRobo ? 1 : 0);
		PlayerPrefs.SetInt("nflRobo", nflRobo ? 1 : 0);
		
		PlayerPrefs.SetInt("Level1unLocked", Level1unLocked);
		PlayerPrefs.SetInt("Level2unLocked", Level2unLocked);
		PlayerPrefs.SetInt("Level3unLocked", Level3unLocked);

		
		PlayerPrefs.SetInt("deviceMode", (int)deviceMode);
		
		for(int i = 0; i < 3; i++)
		{
			// Keys take the form "owned_hat0" through "owned_hat2".
			PlayerPrefs.SetInt("owned_hat" + i, owned_hat[i] ? 1 : 0);
			PlayerPrefs.SetInt("owned_assCovers" + i, owned_assCovers[i] ? 1 : 0);
			PlayerPrefs.SetInt("owned_cover" + i, owned_cover[i] ? 1 : 0);
			PlayerPrefs.SetInt("owned_roller" + i, owned_roller[i] ? 1 : 0);
		}
		
		AchievementLibrary.Save();
		PlayerPrefs.Save();
		Debug.Log("PlayerPrefs SAVE: " +SFXVolume);
		// Raised only after the data has been flushed, so listeners see stored values.
		if( onDataChange != null)
			onDataChange();
	}
	
	static public void Load()
	{
		// Keys that were never saved read back as 0 or an empty string, not as the field
		// initializers above.
		coins = PlayerPrefs.GetInt("coins");
		raceCoins = PlayerPrefs.GetInt("raceCoins");
		chosenCharacterIndex = PlayerPrefs.GetInt("chosenCharacterIndex");
		globalPoints = PlayerPrefs.GetInt("score");
		
		SFXVolume = PlayerPrefs.GetFloat("SFXVolume");
		BGSVolume = PlayerPrefs.GetFloat("BGSVolume");
		playerName = PlayerPrefs.GetString("playerName");
		
		upgradeLevel_energy   = PlayerPrefs.GetInt("upgradeLevel_energy");
		upgradeLevel_bonusLevel = PlayerPrefs.GetInt("upgradeLevel_bonusLevel");
		upgradeLevel_multiplier = PlayerPrefs.GetInt("upgradeLevel_multiplier");
		upgradeLevel_immortal  = PlayerPrefs.GetInt("upgradeLevel_immortal");
		
		girlRobo = PlayerPrefs.GetInt("girlRobo") == 1;
		fattyRobo = PlayerPrefs.GetInt("fattyRobo") == 1;
		militaryRobo = PlayerPrefs.GetInt("militaryRobo") == 1;
		ninjaRobo = PlayerPrefs.GetInt("ninjaRobo") == 1;
		nflRobo = PlayerPrefs.GetInt("nflRobo") == 1;
		
		Level1unLocked = PlayerPrefs.GetInt("Level1unLocked");
		Level2unLocked = PlayerPrefs.GetInt("Level2unLocked");
		Level3unLocked = PlayerPrefs.GetInt("Level3unLocked");
		
		deviceMode = (EDeviceMode)PlayerPrefs.GetInt("deviceMode");
		
		for(int i = 0; i < 3; i++)
		{
			owned_hat[i] = PlayerPrefs.GetInt("owned_hat" + i) != 0;	
			owned_assCovers[i] = PlayerPrefs.GetInt("owned_assCovers" + i) != 0;	
			owned_cover[i] = PlayerPrefs.GetInt("owned_cover" + i) != 0;	
			owned_roller[i] = PlayerPrefs.GetInt("owned_roller" + i) != 0;	
		}
		
		Debug.Log("PlayerPrefs LOAD: " +SFXVolume);
		AchievementLibrary.Load();
		// An empty name, including a name never saved, marks a first run.
		if(playerName.Length == 0)
			firstTime = true;
		else
			firstTime = false;
	}

	public static float getFloatByName(string paramName)
	{
		return PlayerPrefs.GetFloat(paramName);
	}

	public static int getIntByName(string paramName)
	{
		return PlayerPrefs.GetInt(paramName);
	}

	public static string getStrByName(string paramName)
	{
		return PlayerPrefs.GetString(paramName);
	}

	static public void Reset()
	{
		// The second pair of assignments wins, so both volumes end at 1.0.
		SFXVolume = 0.5f;
		BGSVolume = 0.5f;
		playerName = string.Empty;
		
		SFXVolume = 1.0f;
		BGSVolume = 1.0f;
		
		upgradeLevel_energy   = 0;
		upgradeLevel_bonusLevel = 0;
		upgradeLevel_multiplier = 0;
		upgradeLevel_immortal  = 0;
		
		girlRobo = false;
		fattyRobo = false;
		militaryRobo = false;
		ninjaRobo = false;
		nflRobo = false;
		
		Level1unLocked = 1;
		Level2unLocked = 0;
		Level3unLocked = 0;
		
		coins = 0;
		raceCoins = 0;
		globalPoints = 0;
		chosenCharacterIndex = 0;
		// Outfits and deviceMode are not reset, so Save writes their current values. Load then
		// reads everything back before achievements are reset.
		Save();
		Load();
		Debug.Log("PlayerPrefs Reset: " +SFXVolume);
		AchievementLibrary.Reset();
		firstTime = true;
	}

	
	/// <summary>
	/// Index 0 always counts as owned. An index outside 0 to 5 counts as not owned.
	/// </summary>
	public static bool IsCharacterOwned()
	{
		bool ok = false;
		
		switch(chosenCharacterIndex)
		{
			case 0:
			ok = true;
			break;
		case 1:
			ok = girlRobo;
			break;
		case 2:
			ok = fattyRobo;
			break;
		case 3:
			ok = militaryRobo;
			break;
		
		case 4:
			ok = ninjaRobo;
			break;
		case 5:
			ok = nflRobo;
			break;
		}
		return ok;
	}
	
	public static void OwnCharacter()
	{
		// Index 0 and indices outside 1 to 5 change nothing.
		switch(chosenCharacterIndex)
		{
		case 1:
			girlRobo = true;
			break;
		case 2:
			fattyRobo = true;
			break;
		case 3:
			militaryRobo = true;
			break;
		
		case 4:
			ninjaRobo = true;
			break;
		case 5:
			nflRobo = true;
			break;
		}
	}
	
	public static bool IsItemUsed(EItemType itemType, int itemLevel)
	{
		// True when the item's current level equals itemLevel. For example, a coin pack at level 0
		// is always reported as used, because GetItemLevel returns 0 for it.
		return GetItemLevel(itemType) == itemLevel;
	}
	
	public static void ResetEvent()
	{
		// Drops every subscriber at once, including any added through OnDataChange.
		onDataChange = null;
	}
	
	/// <summary>
	/// Upgrades store the given level, the aqua gear and jetpack unlock levels 2 and 3, and the
	/// coin packs add coins through the capped Coins setter. Every path ends in Save, which also
	/// raises OnDataChange.
	/// </summary>
	public static void UseItem(EItemType itemType, int itemLevel)
	{	
		switch (itemType)
		{
			case EItemType.EIT_ENERGY : 
				upgradeLevel_energy = itemLevel;
				break;
		
			case EItemType.EIT_BONUSLEVEL : 
				upgradeLevel_bonusLevel = itemLevel;
				break;
			
			case EItemType.EIT_MULTIPLIER : 
				upgradeLevel_multiplier = itemLevel;
				break;
			
			case EItemType.EIT_IMMORTAL : 
				upgradeLevel_immortal = itemLevel;
				break;			

			case EItemType.EIT_AQUAGEAR : 
				Level2unLocked = 1;
				break;
			
			case EItemType.EIT_JETPACK : 
				Level3unLocked = 1;
				break;

			case EItemType.EIT_COINPACK_1 : 
				Debug.Log("COinsUsed");
				Coins += 15000;
			break;
			
			case EItemType.EIT_COINPACK_2 : 
				Coins += 80000;
			break;

			case EItemType.EIT_COINPACK_3 : 
				Coins += 200000;
			break;

			case EItemType.EIT_COINPACK_4 : 
				Coins += 500000;
			break;
		}

		Save();

	}
	
	public static int GetItemLevel(EItemType itemType)
	{
		int result = 0;
		
		switch (itemType)
		{
		case EItemType.EIT_ENERGY : 
			result = upgradeLevel_energy;
			break;
		
		case EItemType.EIT_BONUSLEVEL : 
			result = upgradeLevel_bonusLevel;
			break;
		
		case EItemType.EIT_MULTIPLIER : 
			result = upgradeLevel_multiplier;
			break;
		
		case EItemType.EIT_IMMORTAL : 
			result = upgradeLevel_immortal;
			break;

		case EItemType.EIT_AQUAGEAR : 
			result = Level2unLocked;
			break;
			
		case EItemType.EIT_JETPACK : 
			result = Level3unLocked;
			break;

		case EItemType.EIT_COINPACK_1 : 
			result = 0;
			break;
			
		case EItemType.EIT_COINPACK_2 : 
			result = 0;
			break;
			
		case EItemType.EIT_COINPACK_3 : 
			result = 0;
			break;
			
		case EItemType.EIT_COINPACK_4 : 
			result = 0;
			break;
		}
		
		return result;
	}
	
	public static bool IsItemOwned(EItemType itemType, int itemLevel)
	{
		// The key joins the enum member's name and the level, for example "owned_EIT_ENERGY2".
		// These keys are not touched by Save, Load or Reset.
		return PlayerPrefs.GetInt("owned_" + itemType + itemLevel) == 1;
	}
	
	public static void OwnItem(EItemType itemType, int itemLevel)
	{
		// Only writes the key; it reaches disk at the next PlayerPrefs.Save, such as the one in
		// UserData.Save.
		PlayerPrefs.SetInt("owned_" + itemType + itemLevel, 1);
	}
}
