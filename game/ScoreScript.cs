/*
 * Turns gameplay events into per-round trick counts and achievement unlocks. AddScore keeps a
 * count for each trick name in dict, and FinishCombo clears those counts on collisions, so the "in
 * one round" checks compare these counts. Lifetime goals instead raise Value on the shared
 * AchievementLibrary entries. Each check calls ShowInfo before callAchievement, because ShowInfo
 * shows text only while the entry is not yet Done. callAchievement marks the entry Done, grants
 * rewards and saves the library, while Update counts down the gate timer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

public class ScoreScript : SingletonBehaviour<ScoreScript> {
	static public event OnAchievement Achievement;

	public delegate void OnAchievement(Achievement a);

	public event OnScoreAdded ScoreAdded;

	public delegate void OnScoreAdded(string name);

	public Dictionary<System.Guid, List<string> >Combos;

	public GameObject player;
	public GameObject worldManager;
	public GameObject fireWorks;

	private float comboTimeLeft = 0.0f;

	public float Achiv17Height = 50f;
	public float Achiv34Height = 75f;
	public float Achiv47Height = 125f;
	public float Achiv59Height = 175f;
	public float Achiv26Speed = 50f;
	public float Achiv40Speed = 100f;

	/// <summary>
	/// Records, per instance, the ids that callAchievement has already handled; it is indexed by
	/// achievement id, so ids must be below 64.
	/// </summary>
	private bool[] doneAchievements = new bool[64];

	private bool resetShoal = true;

	public float StopComboTime = 5.0f;

	private bool underwaterGame = false;
	private bool flawlessGame = true;

	public AudioSource Effects;

	public AudioClip Sound_BonusRing;
	public AudioClip Sound_Spaceship;
	public AudioClip Sound_Fireworks;
	public AudioClip Sound_Cheer;
	public AudioClip Sound_BigWaveSplash;
	public AudioClip Sound_StartRound;
	public AudioClip Sound_EndRound;
	public AudioClip Sound_Asteroid;

	bool playgameend = true;

	/// <summary>
	/// The share of a roll's total time, in percent, that one side must exceed for water_Roller to
	/// count the roll.
	/// </summary>
	private float RollerTimePercentage = 95.0f;

	int jumpCount = 0;
	int flipCnt = 0;
	int ringCnt = 0;
	int moonCnt = 0;
	bool aboveMoon = false;
	float timeInSpace = 0;

	public float TimeBetweenRings = 2.0f;

	bool uring = false;
	bool aring = false;
	float ringtime;

	/// <summary>
	/// Per-round counts keyed by trick name; AddScore fills it and FinishCombo empties it on
	/// collisions.
	/// </summary>
	Dictionary<string, int> dict;
	public void gameStart() {
	}
	/// <summary>
	/// The end-round sound plays only on the first call, but the achievement checks run on every
	/// call.
	/// </summary>
	public void gameEnd() {
		if (playgameend) {
			Effects.clip = Sound_EndRound;
			Effects.Play ();
			playgameend = false;
		}

		if (underwaterGame) {
			callAchievement(2);
		}
		if (flawlessGame && jumpCount >= 20) {
			callAchievement(51);
		}
	}
	// Use this for initialization
	void Start() {
		Combos = new Dictionary<System.Guid, List<string>> ();
		dict = new Dictionary<string, int> ();
	}

	void AchivmentOnJump(System.Guid sequence, float value) {
		callAchievement (43);

		AddScore ("Jump");

		jumpCount++;
	}

	public void AchivmentOnPoints() {
		var a = "Points";
		AddScore (a);

		// dict counts calls, so this matches only on the call that makes the count exactly 2000,
		// that is, the 2000th points event since the last collision.
		switch (dict [a]) {
		case 2000:
			ShowInfo (6);
			callAchievement (6);
			break;
		case 10000:
			ShowInfo (7);
			callAchievement (7);
			break;
		case 100000:
			ShowInfo (8);
			callAchievement (8);
			break;
		case 500000:
			ShowInfo (9);
			callAchievement (9);
			break;
		case 1000000:
			ShowInfo (10);
			callAchievement (10);
			break;
		}
	}

	public void AchivmentOnCoin() {
		AddScore ("Coins");

		// All five coin tiers are raised together and only tier 1 is read, so each tier fires when
		// that count hits its threshold exactly; for example, going from 499 to 500 announces and
		// unlocks id 1.
		AchievementLibrary.dict [1].Value++;
		AchievementLibrary.dict [2].Value++;
		AchievementLibrary.dict [3].Value++;
		AchievementLibrary.dict [4].Value++;
		AchievementLibrary.dict [5].Value++;

		switch (AchievementLibrary.dict [1].Value) {
		case 500:
			ShowInfo (1);
			callAchievement (1);
			break;
		case 5000:
			ShowInfo (2);
			callAchievement (2);
			break;
		case 10000:
			ShowInfo (3);
			callAchievement (3);
			break;
		case 50000:
			ShowInfo (4);
			callAchievement (4);
			break;
		case 1000000:
			ShowInfo (5);
			callAchievement (5);
			break;
		}
	}

	public void AchivmentOnJump() {
		var a = "Jump";
		AddScore (a);

		// The per-round goal uses the dict count, which a collision resets, while the lifetime
		// goal below uses Value, which is kept across sessions by Save and Load.
		if (dict [a] == 20) {
			ShowInfo (17);
			callAchievement (17);
		}
		//JumpTimes

		AchievementLibrary.dict [18].Value++;
			if (AchievementLibrary.dict [18].Value == 100) {
				ShowInfo (18);
				callAchievement (18);
			}
	}

	public void AchivmentOnRoll() {
		var a = "Roll";
		AddScore (a);

		if (dict [a] == 20) {
			ShowInfo (15);
			callAchievement (15);
		}
		//FllyRoller
		AchievementLibrary.dict [16].Value++;
			if (AchievementLibrary.dict [16].Value == 100) {
				ShowInfo (16);
				callAchievement (16);
			}
	}

	public void AchivmentOnAirRoll() {
		var a = "AirRoll";
		AddScore (a);

		if (dict [a] == 20) {
			ShowInfo (21);
			callAchievement (21);
		}

		AchievementLibrary.dict [22].Value++;
			if (AchievementLibrary.dict [22].Value == 100) {
				ShowInfo (22);
				callAchievement (22);
			}
	}

	public void AchivmentOnDoubleJump() {
		var a = "DoubleJump";
		AddScore (a);

		if (dict [a] == 10) {
			ShowInfo (13);
			callAchievement (13);
		}
	}

	public void AchivmentOnChangeLineInAir() {
		var a = "ChangeLine";
		AddScore (a);

		if (dict [a] == 20) {
			ShowInfo (19);
			callAchievement (19);
		}
		AchievementLibrary.dict [20].Value++;
		if (AchievementLibrary.dict [20].Value == 100) 
		{
			ShowInfo (20);
			callAchievement (20);
		}
	}

	public void AchivmentOnBonusLevel() {
		var a = "BonusLevel";
		AddScore (a);

		if (dict [a] == 5) {
			ShowInfo (14);
			callAchievement (14);
		}
	}

	public void AchivmentOnPowerupCollect() {
		var a = "PowerUp";
		AddScore (a);

		if (dict [a] == 50) {
			ShowInfo (11);
			callAchievement (11);
		}
		//Hot Air Balloon
		AchievementLibrary.dict [12].Value++;
			if (AchievementLibrary.dict [12].Value == 500) {
				ShowInfo (12);
				callAchievement (12);
			}
	}

	// achievements

	public void AchivmentOnImmortalityUse() {
		var a = "Immortality";
		AddScore (a);

		if (dict[a]==5) {
			ShowInfo (23);
			callAchievement (23);
		}
		Debug.Log ("Immortality use");
		AchievementLibrary.dict [24].Value++;
			if (AchievementLibrary.dict [24].Value == 20) {
				ShowInfo (24);
				callAchievement (24);
			}
	}

	public void AchivmentOnFacebookPost() {
		var a = "FacebookPost";
		AddScore (a);

		// The count is per round, so the next post after a collision matches again, but
		// callAchievement does nothing for an entry that is already Done.
		if (dict [a] == 1) {
			callAchievement (25);
		}
	}

	public void AchivmentOnRoboBuy() {
		var a = "RoboBuy";
		AddScore (a);

		if (dict [a] == 1) {
			callAchievement (26);
		}

		AchievementLibrary.dict [27].Value++;
		if (AchievementLibrary.dict [27].Value == 4) {
			callAchievement (27);
		}
	}

	public void AchivmentOnUpgrade() {
		AddScore ("Upgrade");

		AchievementLibrary.dict [28].Value++;
			if (AchievementLibrary.dict [28].Value == 5) {
				callAchievement (28);
			}
	}

	/// <summary>
	/// Both goals count the same event: the first full upgrade unlocks 29 and the third unlocks 30.
	/// </summary>
	public void AchivmentOnFullUpgrade() {
		AddScore ("FullUpgrade");

		AchievementLibrary.dict [29].Value++;
			if (AchievementLibrary.dict [29].Value == 1) {
				callAchievement (29);
			}

		AchievementLibrary.dict [30].Value++;
			if (AchievementLibrary.dict [30].Value == 3) {
				callAchievement (30);
			}
	}

	/// <summary>
	/// Must run before callAchievement for the same id, because that call sets Done and this would
	/// then show nothing.
	/// </summary>
	private void ShowInfo(int index) {
		if (!AchievementLibrary.get (index).Done) {
			Hud.SetText (GetAchivmentString(index));
		}
	}

	private string GetAchivmentString(int index) {
		return "Achievement Complete!!!\n" + AchievementLibrary.dict [index].Description;
	}

	private void pls_FrontRewind(System.Guid sequence, float value) {
		AddScore ("Front Rewind");

		// Each trick handler raises jumpCount, which gameEnd compares with 20 for the
		// flawless-round unlock.
		jumpCount++;
	}

	private void pls_BackRewind(System.Guid sequence, float value) {
		AddScore ("Back Rewind");

		jumpCount++;
	}

	private void pls_Reverse(System.Guid sequence, float value) {
		AddScore ("Reverse");

		jumpCount++;
	}

	private void pls_Tailslide(System.Guid sequence, float value) {
		callAchievement (14);

		AddScore ("Tailsurf");

		jumpCount++;
	}

	void pls_HiddenPenguinCollision() {
		callAchievement (38);
	}
	void pls_SeaGullCollision() {
		callAchievement (27);
	}
	private void pls_BarellRoll(System.Guid sequence, float value) {
		callAchievement (3);

		jumpCount++;
		AddScore ("Barell Roll");
	}

	void wrl_GateDestroyed(bool air) {
		Effects.clip = Sound_BonusRing;
		Effects.Play ();

		AddScore ("Boost");

		ringCnt++;
		if (air) {
			aring = true;
		} else {
			uring = true;
		}

		// Nothing here clears aring or uring, so once one gate of each kind has been destroyed,
		// every later gate also passes this check.
		if (aring && uring) {
			callAchievement (32);
		}
		// Update counts ringtime down from TimeBetweenRings, and it starts at 0, so the first gate
		// never passes. For example, with 2 s between rings, a gate 1.5 s after the last one sees
		// 0.5 and passes.
		if (ringtime > 0) {
			callAchievement (48);
		}
		// A gate destroyed within TimeBetweenRings of the last one counts as a quick follow-up.
		ringtime = TimeBetweenRings;

	}

	void water_Roller(float left, float right, float allTime) {
		// Each side's time is taken as a fraction of allTime; for example, left 9.6 out of allTime
		// 10 gives 0.96, which is above 0.95.
		if (left / allTime > RollerTimePercentage / 100 || right / allTime > RollerTimePercentage / 100) {
			callAchievement (16);
			AddScore ("Fly Roll");
		}
	}

	void wrl_HeightReached(string objectname, float height) {
		if (objectname == "Balloon") {
			Effects.clip = Sound_Spaceship;
			Effects.Play ();
			callAchievement(12);
		}
		else if (objectname == "Moon") {
			AddScore ("Moonwalker");

			callAchievement (15);
			moonCnt++;
		} else if (objectname == "Mars") {
			AddScore ("Red Planet");

			callAchievement (28);
		} else if (objectname == "Jupiter") {
			AddScore ("Thundergod");

			callAchievement (33);
		} else if (objectname == "Saturn") {
			AddScore ("Ice Ring");

			callAchievement (37);
		} else if (objectname == "Uranus") {
			AddScore ("U+2646");

			callAchievement (39);
		} else if (objectname == "BlacHole") {
			AddScore ("Blac Hole");

			callAchievement (41);
		} else if (objectname == "Neptune") {
			callAchievement (43);
		} else if (objectname == "Pluto") {
			AddScore ("Midget");

			callAchievement (45);
		} else if (objectname == "Meteor") {
			Effects.clip = Sound_Asteroid;
			Effects.Play ();
			callAchievement (49);
		} else if (objectname == "TriangleSpaceship") {
			callAchievement (55);
			Effects.clip = Sound_Spaceship;
			Effects.Play ();
		} else if (objectname == "XStarship") {
			AddScore ("X wing");

			callAchievement (60);
		} else if (objectname == "PenguinFamily") {
			callAchievement (62);
		} else if (objectname == "Fireworks") {
			Effects.clip = Sound_Fireworks;
			Effects.Play ();
			AddScore ("Fireworks");

			GameObject firework = Instantiate (fireWorks) as GameObject;
			firework.transform.position = player.transform.position;
		}
	}

	// Score comboing
	private void pls_ObstacleCollision() {
		// Any obstacle hit ends the per-round counts and rules out the flawless unlock in gameEnd.
		FinishCombo ();
		flawlessGame = false;
	}
	private void FinishCombo() {
		dict.Clear ();
	}
	
	void water_HardCollision(bool belly) {
		FinishCombo();

		if (belly) {
			callAchievement (7);
		} else {
			callAchievement (6);
		}

		flawlessGame = false;

		Effects.clip = Sound_BigWaveSplash;
		Effects.Play ();
	}

	void water_MediumCollision() {
		FinishCombo();
	}
	
	/// <summary>
	/// Groups trick names by sequence Guid, creating the list on the first trick of each sequence.
	/// </summary>
	private void AddCombo(System.Guid g, string name) {
		if (Combos.ContainsKey (g)) {
			Combos [g].Add (name);
		} else {
			Combos.Add (g, new List<string>());
			Combos [g].Add (name);
		}

		if (Combos [g].Where (f => f.Contains ("Back Flip") && f.Contains("Front Flip")).Count () > 0) {
			callAchievement (4);
		}
	}

	private void buildComboText()
	{
		var sb = new StringBuilder();

		for (int i = 0; i < dict.Count; ++i)
		{
			var c = dict.ElementAt(i);
			var key = c.Key;
			var val = c.Value;
			sb.Append(key);
			sb.Append(" x ");
			sb.Append(val);
			if (i + 1 < dict.Count)
			{
				sb.Append(" + ");
			}
		}
	}

	void water_SmoothCollision(bool fromWater) {
		if (!fromWater) {
			AddScore ("Great Dive");
		} else {
			AddScore ("Tailed");
		}

		if (!fromWater) {
			callAchievement (5);
		}
	}
	
	void pls_BackFlip(System.Guid sequence, float value) {
		AddScore ("Backflip");
		AddCombo(sequence, "Back Flip");

		callAchievement (1);

		flipCnt++;
		jumpCount++;
	}

	void pls_Circle(System.Guid sequence, float value) {
		AddScore ("Circle");
		AddCombo(sequence, "Circle");

		callAchievement (8);

		jumpCount++;
	}
	

	void pls_ForeFlip(System.Guid sequence, float value) {
		AddScore ("Frontflip");
		AddCombo(sequence, "Front Flip");
		flipCnt++;
		jumpCount++;
	}



	//Managing achivments and progress
	private void AddScore(string competition) {
		// Restarts the combo timer, raises this name's count (a new name starts at 1) and notifies
		// ScoreAdded listeners. The AchivmentOn methods read dict[name] right after this call,
		// which depends on the key always being created here.
		comboTimeLeft = StopComboTime;

		if (dict.ContainsKey (competition)) {
			dict [competition]++;
		} else {
			dict [competition] = 1;
		}

		buildComboText ();
		if (ScoreAdded != null) {
			ScoreAdded (competition);
		}
	}

	/// <summary>
	/// Returns true only when this call unlocks the entry. On that call it sets Done and the local
	/// flag, adds 5000 coins for id 25, sets UserData.nflRobo once every entry is Done, and saves
	/// the library. i must be a library id below 64.
	/// </summary>
	public bool callAchievement(int i) {
		var res = false;
		var achievement = AchievementLibrary.get (i);
		if (!achievement.Done && !doneAchievements[i]) {
			UnityEngine.Debug.Log("Done " + i);
			doneAchievements [i] = true;
			achievement.Done = true;
			res = true;

			if (i == 25) {
				UserData.Coins += 5000;
				UserData.Save ();
			}

			if (AchievementLibrary.IsComplete ()) {
				UserData.nflRobo = true;
				UserData.Save ();
			}

			AchievementLibrary.Save ();
		}



		// An entry already Done before this instance saw it, for example from loaded progress, is
		// recorded locally as well.
		if (achievement.Done && !doneAchievements[i]) {
			doneAchievements [i] = true;
		}
		return res;
	}

	// Update is called once per frame
	void Update () {
		// The timer keeps falling below zero; wrl_GateDestroyed only checks whether it is
		// positive.
		ringtime -= Time.deltaTime;
	}
}
