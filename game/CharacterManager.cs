/*
 * Sets up and drives the player character. On Awake it derives life, double-points duration and
 * immortality charges from saved upgrade levels, swaps in the model chosen in the menu, and
 * attaches trails, fire effects and the jetpack or motor tool to that model's bones. Each frame it
 * counts down the immortality and double-points timers, which pause during bonus levels, and
 * updates the HUD. In the UFO sequence, StartUfo detaches the tool, IsUfoPlaying hands the model
 * to the moving UFO trail, and ResetModel puts it back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// This Script handles the Player Character
/// Character-specific logic belongs in here
/// </summary>
[AddComponentMenu("")]
public class CharacterManager : SingletonBehaviour<CharacterManager>
{
    //All player characters
    public GameObject[] characters;

    //Different Characters, different transform to parent
    public GameObject Ufo;
    public GameObject SpaceUfo;
    public GameObject Model;
    public Transform UfoTrail;
    public Transform SpaceUfoTrail;

    //Characters
    public GameObject chosenCharacter;

    //Jet Pack
    public Transform JetPackParent;
    public Transform JetPackTool;
    public ParticleSystem[] jetPackParticle;

    //Tools
    public Transform MotorTool;

    //Tools current parent
    Transform chosenTool;
    /// <summary>
    /// Local pose of chosenTool recorded in Awake. ShowTool restores it after StartUfo has moved
    /// the tool to another parent.
    /// </summary>
    Vector3 chosenToolPosition;
    Quaternion chosenToolRotation;

    //Activated Character ID
    public int activeCharacter;

    //Animations
    public CharacterAnimations Animations;

    public Upgrades CharacterUpgrades;

    //The following variables are stored for the character after first calulcation of value
    public int Life = 5;
    /// <summary>
    /// Awake overwrites this with BaseMaxLife + MaxLifePerLevel × energy upgrade level, e.g. 2 + 1
    /// × 3 = 5, and fills Life up to it.
    /// </summary>
    public int MaxLife = 5;
    public int BaseMaxLife = 2;
    public int MaxLifePerLevel = 1;

    /// <summary>
    /// Remaining immortality uses. Awake loads it from the saved upgrade level, and each use
    /// decrements it and writes it back.
    /// </summary>
    public int ImmortalityNumber = 100;

    public float BaseMultiplierTime = 5.0f;
    public float BaseMultiplierPerLevel = 1.5f;
    public float MultiplierTime = 10;

    private float _MultiplierTimer = 0;

    public float ImmortalTime = 10f;
    /// <summary>
    /// Seconds of immortality left; a positive value means immortality is active. Update counts it
    /// down and RemoveImmortal zeroes it.
    /// </summary>
    public float _ImmortalTimer = 0;

	private PlayerMove CharacterMovment;

    public GameObject TrailLeft;
    public GameObject TrailRigt;

    public ParticleSystem FireLeft;
    public ParticleSystem FireRight;
    public ParticleSystem Energy;

    public ParticleSystem LifeUp;


    void Awake()
    {
        MaxLife = BaseMaxLife + MaxLifePerLevel * UserData.upgradeLevel_energy;

        // E.g. multiplier upgrade level 2 gives 5 + 1.5 × 2 = 8 seconds.
        MultiplierTime = BaseMultiplierTime + BaseMultiplierPerLevel * UserData.upgradeLevel_multiplier;

        ImmortalityNumber = UserData.upgradeLevel_immortal;

        Animations = GetComponent<CharacterAnimations>();
        SetCharacter();
        Life = MaxLife;
        Hud.UpdatePlayerStats(false, Life, MaxLife);

        CharacterMovment = PlayerMove.Instance;

        SetImmortalEffects(false);
        Ufo.SetActiveRecursively(false);
        // Must come after SetCharacter and after CharacterMovment is assigned. It reads the
        // jetpack flag and parents the tool onto bones of chosenCharacter.
        SetTools();

        //Saving Start-Positions
        if (chosenTool != null)
        {
            // Recorded after SetTools has parented the tool, so the saved pose is relative to that
            // bone or to the model.
            chosenToolPosition = chosenTool.localPosition;
            chosenToolRotation = chosenTool.localRotation;
        }
    }

    void Start()
    {
    }

    void Update()
    {
        // Both timers freeze while a bonus level is running and resume afterwards.
        if (_ImmortalTimer > 0 && !GameManager.IsBonusLevel)
        {
            _ImmortalTimer -= Time.deltaTime;

            // Reaching zero ends the power-up; otherwise the HUD shows the time left.
            if (_ImmortalTimer <= 0)
            {
                RemoveImmortal();
            }
            else
            {
                Hud.SetTimer(CollectableManager.PowerUpType.Immortality, _ImmortalTimer);
            }
        }

        if (_MultiplierTimer > 0 && !GameManager.IsBonusLevel)
        {
            _MultiplierTimer -= Time.deltaTime;

            if (_MultiplierTimer <= 0)
            {
                Hud.RemovePowerUp(CollectableManager.PowerUpType.DoublePoints);
                // Restores normal scoring after AddPowerUp had set the multiplier to 2.
                GameManager.Instance.PointMultiplier = 1;
            }
            else
            {
                Hud.SetTimer(CollectableManager.PowerUpType.DoublePoints, _MultiplierTimer);
            }
        }
    }

    public void SetCharacter()
    {
        // A menu-chosen prefab replaces the Model's default first child, which is only
        // deactivated, not destroyed.
        if (MenuCharacters.chosenPrefab != null)
        {
            chosenCharacter = Model.transform.GetChild(0).gameObject;
            chosenCharacter.SetActiveRecursively(false);

            chosenCharacter = GameObject.Instantiate(MenuCharacters.chosenPrefab) as GameObject;
            chosenCharacter.transform.parent = Model.transform;
            chosenCharacter.transform.localPosition = Vector3.zero;
            chosenCharacter.transform.localRotation = Quaternion.identity;
            chosenCharacter.transform.localScale = new Vector3(1,1,1);
            // Only the first SkinnedMeshRenderer found gets the Character layer.
            chosenCharacter.GetComponentInChildren<SkinnedMeshRenderer>().gameObject.layer = LayerMask.NameToLayer("Character");
        }
        else
        {
            chosenCharacter = Model.transform.GetChild(0).gameObject;
        }
      
		// Each effect is re-parented to the first bone whose name ends with the given suffix, so
		// it follows that limb. If the model has no such bone, the effect keeps its previous
		// parent.
		GameObject[] jetpackHelper = chosenCharacter.GetComponentsInChildren<Transform>().Where(t => t.name.EndsWith("LArm2")).Select(j => j.gameObject).ToArray();
		
		if(jetpackHelper.Length > 0)
			TrailLeft.transform.parent = jetpackHelper[0].transform;

		jetpackHelper = chosenCharacter.GetComponentsInChildren<Transform>().Where(t => t.name.EndsWith("RArm2")).Select(j => j.gameObject).ToArray();
		if(jetpackHelper.Length > 0)
        	TrailRigt.transform.parent = jetpackHelper[0].transform;

		jetpackHelper = chosenCharacter.GetComponentsInChildren<Transform>().Where(t => t.name.EndsWith("LArmPalm")).Select(j => j.gameObject).ToArray();
		if(jetpackHelper.Length > 0)
			FireLeft.transform.parent = jetpackHelper[0].transform;

		jetpackHelper = chosenCharacter.GetComponentsInChildren<Transform>().Where(t => t.name.EndsWith("RArmPalm")).Select(j => j.gameObject).ToArray();
		if(jetpackHelper.Length > 0)
        	FireRight.transform.parent = jetpackHelper[0].transform;

        // Animations are initialised last, once the final model is in place.
        GetComponent<CharacterAnimations>().Init();
    }

    void ShowCharacter(int id)
    {
        characters[id].renderer.enabled = true;
    }

    void HideCharacter(int id)
    {
        characters[id].renderer.enabled = false;
    }

    /// <summary>
    /// Adds or removes one life, clamped to 0..MaxLife, and returns whether any life remains. E.g.
    /// removing at Life 1 gives 0, tells the HUD no life is left and returns false. Adding at
    /// MaxLife leaves Life unchanged but still calls Hud.AddHeart.
    /// </summary>
    public bool UpdateLife(bool remove, Transform heart = null)
    {
        if (!remove) // add life
        {
            Life = Mathf.Min(Life + 1, MaxLife);
            Hud.AddHeart(heart, false);
        }
        else // Remove Life
        {
           Life = Mathf.Max(Life - 1, 0);
           Hud.RemoveHeart();
        }

        bool noLifeLeft = Life == 0;
        Hud.UpdatePlayerStats(noLifeLeft, Life, MaxLife);
        return !noLifeLeft;
    }

    public void MovePlayerUp()
    {
        // Started by name so that StopPlayerUp can stop it with StopCoroutine using the same name.
        StartCoroutine("PlayerUp");
    }

    IEnumerator PlayerUp()
    {
        // Rises 20 units per second with no end condition, so only StopPlayerUp ends it.
        while (true)
        {
            this.transform.position += Vector3.up * 20.0f * Time.deltaTime;
            yield return 0;
        }
    }

    public void StopPlayerUp()
    {
        StopCoroutine("PlayerUp");
    }

    public void AddPowerUp(CollectableManager.PowerUpType powerUp)
    {
        switch (powerUp)
        {
            case CollectableManager.PowerUpType.BonusLevel:
                Hud.AddPowerUp(powerUp, GameManager.Instance.BonusLevelTime);
                break;
            case CollectableManager.PowerUpType.DoublePoints:
                // A second pickup while active refills the timer to the full MultiplierTime rather
                // than adding to it. The HUD icon is added only once.
                if (_MultiplierTimer <= 0)
                {
                    Hud.AddPowerUp(powerUp, MultiplierTime);
                }
                _MultiplierTimer = MultiplierTime;
                GameManager.Instance.PointMultiplier = 2;
                break;
            case CollectableManager.PowerUpType.Immortality:
                // Does nothing when no charges remain. Each use costs one charge, which is saved
                // at once, and resets the timer to ImmortalTime rather than extending it.
                if (ImmortalityNumber > 0)
                {
                    Audio.Instance.DoubleTap.Play();
                    ScoreScript.Instance.AchivmentOnImmortalityUse();
                    if (_ImmortalTimer <= 0)
                    {
                        Hud.AddPowerUp(powerUp, ImmortalTime);
                    }
                    SetImmortalEffects(true);
					_ImmortalTimer = ImmortalTime;
					ImmortalityNumber--;
                    UserData.upgradeLevel_immortal = ImmortalityNumber;
					UserData.Save();
					// PlayerMove reads this flag; RemoveImmortal clears it again.
					CharacterMovment.IsImmortal = true;
                }
                break;
        }
    }

    public void RemoveImmortal()
    {
        Hud.RemovePowerUp(CollectableManager.PowerUpType.Immortality);
        CharacterMovment.IsImmortal = false;
        SetImmortalEffects(false);
        _ImmortalTimer = 0;
    }

    /// <summary>
    /// The arm trails and palm fire particles together form the visible immortality effect.
    /// </summary>
    void SetImmortalEffects(bool enable)
    {
        TrailLeft.active = enable;
        TrailRigt.active = enable;

        FireLeft.gameObject.SetActiveRecursively(enable);
        FireRight.gameObject.SetActiveRecursively(enable);
    }

    public void PlayRespawnEffect()
    {
        LifeUp.Play();
    }

    public void StartUfo()
    {
        // A hit player gets the Ufo; otherwise the SpaceUfo plays.
        if (PlayerMove.Instance.isHit)
        {
            Ufo.SetActiveRecursively(true);
            Ufo.GetComponent<Animation>().Play();
            Debug.Log("Start Ufo");
        }
        else
        {
            SpaceUfo.SetActiveRecursively(true);
            SpaceUfo.GetComponent<Animation>().Play();
            Debug.Log("Start Space Ufo");
        }


        Audio.Instance.UfoLandingSound.Play();

        if (chosenTool != null)
        {
            // Detaches the tool from the character model so it does not follow the model when
            // IsUfoPlaying re-parents it. ShowTool later restores the tool's parent and pose.
            chosenTool.parent = transform;
        }
    }

    /// <summary>
    /// Polled while the sequence runs. Besides reporting whether the active UFO animation is
    /// playing, it re-parents the Model to that UFO's trail once the trail's local position passes
    /// a fixed threshold, so the model then moves with the UFO.
    /// </summary>
    public bool IsUfoPlaying()
    {
        bool isPlay = false;
        if (PlayerMove.Instance.isHit)
        {
            Debug.Log("Ufo Playing");
            isPlay = Ufo.GetComponent<Animation>().isPlaying;
            if (UfoTrail.localPosition.y >= 0.0000001f)
            {
                Model.transform.parent = UfoTrail;
            }
        }
        else
        {
            Debug.Log("Space Ufo Playing");
            isPlay = SpaceUfo.GetComponent<Animation>().isPlaying;
            if (SpaceUfoTrail.localPosition.z <= -4.302978f)
            {
                Model.transform.parent = SpaceUfoTrail;
            }
        }

        return isPlay;
    }

    public void ResetModel()
    {
        // Puts the Model back under the Ufo's parent, then offsets it by mode: zero with
        // animations enabled, 0.2 up with the jetpack, and 0.4 up otherwise.
        Model.transform.parent = Ufo.transform.parent;

        if (!WorldManager.Instance.DisableAnimations)
        {
            Model.transform.localPosition = Vector3.zero;
        }
        else if (PlayerMove.instance.isJetPack)
        {
            Model.transform.localPosition = new Vector3(0, 0.2f, 0);
        }
        else
        {
            Model.transform.localPosition = new Vector3(0, 0.4f, 0);
        }

        Model.transform.localRotation = Quaternion.identity;
        Ufo.SetActiveRecursively(false);

        Audio.Instance.UfoLandingSound.Stop();
    }

    public void HideTool()
    {
        if (chosenTool != null)
        {
            chosenTool.gameObject.SetActiveRecursively(false);
        }
    }

    public void ShowTool()
    {
        if (chosenTool != null)
        {
            chosenTool.gameObject.SetActiveRecursively(true);
			// SetTools re-parents the tool for the current mode before the saved local pose is
			// applied.
			SetTools();
            chosenTool.localPosition = chosenToolPosition;
            chosenTool.localRotation = chosenToolRotation;
        }
    }

    void SetTools()
    {
        // Jetpack mode takes precedence over disabled animations. In the last branch both tools
        // are hidden and chosenTool keeps its previous value.
        if (CharacterMovment.isJetPack)
        {
            JetPackTool.gameObject.SetActiveRecursively(true);
            MotorTool.gameObject.SetActiveRecursively(false);

            // Takes the first bone ending in Spine2; indexing with [0] throws if the model has no
            // such bone.
            JetPackTool.parent = chosenCharacter.GetComponentsInChildren<Transform>().Where(t => t.name.EndsWith("Spine2")).Select(j => j.transform).ToArray()[0];
            chosenTool = JetPackTool;
        }
        else if(WorldManager.Instance.DisableAnimations)
        {
            JetPackTool.gameObject.SetActiveRecursively(false);
            MotorTool.gameObject.SetActiveRecursively(true);

            MotorTool.parent = chosenCharacter.transform;
            chosenTool = MotorTool;

        }
        else
        {
            JetPackTool.gameObject.SetActiveRecursively(false);
            MotorTool.gameObject.SetActiveRecursively(false);
        }
    }

    public void SetJetpackEffect(bool enable)
    {
        foreach (ParticleSystem particle in jetPackParticle)
        {
            particle.gameObject.SetActiveRecursively(enable);
        }
    }
}
