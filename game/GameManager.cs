/*
 * Runs a game session. It speeds the player up in steps, counts down the bonus level, and stores
 * coins and score when the scene is destroyed. Entering or leaving a bonus level and respawning
 * each fade the screen out, wait, then call PrepareLevel to set up the normal or bonus level with
 * collisions off. The screen then fades back in, and RunLevel turns collisions on again.
 * IsBonusLevel is static and other components, such as CharacterManager, read it to pause their
 * timers.
 */
using UnityEngine;
using System.Collections;
using System;

//Class to handle Player Speed Boost during a game session
[System.Serializable]
public class SpeedUp
{
    /// <summary>
    /// Seconds of running between speed steps. Each step raises speed by BoostFactor over
    /// SpeedUpTime seconds.
    /// </summary>
    public float BosstTime = 60.0f; //Time after player gets a little faster
    public float SpeedUpTime = 1.0f; //Time frame in which player movement speed is getting faster
    public float BoostFactor = 1.0f; //Movement speed boost factor
    public float _boostTimer;
    public float _speedUpTimer;
    /// <summary>
    /// Speed captured when a step begins, used as the starting point of the ramp.
    /// </summary>
    public float CurrentSpeed;
}

/// <summary>
/// Singleton GameManager which stores various information about player stats and manages bonuslevel and other power-ups
/// </summary>
public class GameManager : SingletonBehaviour<GameManager>
{
    PlayerMove _playerMovment;
    CharacterManager _playerManager;
    WorldManager _world;

    public SpeedUp PlayerSpeedUp;

    float _bonusLevelTimer;
    public int PointMultiplier = 1;

    /// <summary>
    /// Static so other scripts can read it without a reference. Awake resets it because a static
    /// value outlives a scene reload.
    /// </summary>
    public static bool IsBonusLevel = false;

    public float BonusLevelTimePerLevel = 1.5f;
    public float BonusLevelBaseTime = 6.0f;
    public float BonusLevelTime = 10.0f;

    void Awake()
    {
        IsBonusLevel = false;
        // E.g. bonus upgrade level 2 gives 6 + 1.5 × 2 = 9 seconds.
        BonusLevelTime = BonusLevelBaseTime + BonusLevelTimePerLevel * UserData.upgradeLevel_bonusLevel;
    }

    // Use this for initialization
    void Start()
    {
        _playerMovment = PlayerMove.Instance;
        _playerManager = CharacterManager.Instance;
        _world = WorldManager.Instance;

        PlayerSpeedUp._boostTimer = PlayerSpeedUp.BosstTime;
    }

    // Update is called once per frame
    void Update()
    {
        UpdateSpeed();

        //Timer handling bonus level
        if (_bonusLevelTimer > 0)
        {
            _bonusLevelTimer -= Time.deltaTime;

            // When the timer runs out the world leaves the bonus level; otherwise the HUD shows
            // the time left.
            if (_bonusLevelTimer <= 0)
            {
               _world.CloseBonusLevel();
               Hud.RemovePowerUp(CollectableManager.PowerUpType.BonusLevel);
            }
            else
            {
                Hud.SetTimer(CollectableManager.PowerUpType.BonusLevel, _bonusLevelTimer);
            }
        }

        if (_playerMovment.IsDead && IsBonusLevel)
        {
            Debug.Log("lol");
        }
    }

    void OnDestroy()
    {
        //is Called when leaving the Level
        Debug.Log("Coins:" + Hud.Coins);
        // Session coins are added to the saved total and the race results recorded before the HUD
        // counters are zeroed and everything is saved.
        UserData.Coins += Hud.Coins;
        UserData.raceCoins = Hud.Coins;
        UserData.racePoints = Hud.Score;
        Hud.Score = 0;
        Hud.Coins = 0;
        UserData.Save();
    }

    void UpdateSpeed()
    {
        // Standing still or being in a bonus level restarts the wait and cancels any ramp in
        // progress.
        if (_playerMovment.speed == 0 || IsBonusLevel)
        {
            PlayerSpeedUp._boostTimer = PlayerSpeedUp.BosstTime;
            PlayerSpeedUp._speedUpTimer = 0;
            return;
        }

        PlayerSpeedUp._boostTimer -= Time.deltaTime;

        if (PlayerSpeedUp._boostTimer <= 0)
        {
            PlayerSpeedUp._speedUpTimer = PlayerSpeedUp.SpeedUpTime;
            PlayerSpeedUp._boostTimer = PlayerSpeedUp.BosstTime;
            PlayerSpeedUp.CurrentSpeed = _playerMovment.speed;
        }

        if (PlayerSpeedUp._speedUpTimer > 0)
        {
            PlayerSpeedUp._speedUpTimer -= Time.deltaTime;
            // The factor grows from 0 to 1 as the ramp timer runs down, and Mathf.Lerp clamps it,
            // so the last frame lands exactly on CurrentSpeed + BoostFactor. E.g. with
            // CurrentSpeed 10, BoostFactor 1 and SpeedUpTime 1, speed is 10.5 halfway through and
            // 11 at the end.
            float lerpFactor = 1 - (PlayerSpeedUp._speedUpTimer / PlayerSpeedUp.SpeedUpTime);

            _playerMovment.speed = Mathf.Lerp(PlayerSpeedUp.CurrentSpeed, PlayerSpeedUp.CurrentSpeed + PlayerSpeedUp.BoostFactor, lerpFactor);
        }
    }

    public void OnBonusLevelEnter()
    {
		// A dead player cannot enter the bonus level.
		if(PlayerMove.Instance.IsDead){
			return;
		}

		// Control, movement and colliders are turned off while the player is lifted out of the
		// level during the fade.
		PlayerMove.Instance.ControllEnabled = false;
		PlayerMove.Instance.enabled = false;
		PlayerMove.Instance.SetColliders(false);
        CharacterManager.Instance.MovePlayerUp();
        CameraFade.StartAlphaFade(Color.black, false, 0.5f, 0.1f);
        StartCoroutine(WaitForPrepare(0.6f, true, 1f, Color.black));
    }

    public void OnBonusLevelExit()
    {
        _playerMovment.ControllEnabled = false;
        Camera.main.GetComponent<SmoothFollow>().enabled = false;
        CameraFade.StartAlphaFade(Color.black, false, 0.5f, 0.1f);

        StartCoroutine(WaitForPrepare(0.6f, false, 1f, Color.black));
    }

    public void Respawn()
    {
		PlayerMove.Instance.enabled = false;
        _playerManager.Animations.Animations.Stop();
        _playerManager.Animations.ChangeEnabled = false;
        CameraFade.StartAlphaFade(Color.white, false, 0.25f, 0.1f);
        // Uses a shorter white fade than the 0.5 s black fade of bonus transitions. PrepareLevel
        // runs once the screen is covered.
        StartCoroutine(WaitForPrepare(0.35f, false, 0.25f, Color.white));
    }

    void PrepareLevel(bool bonusLevel, float fadeTime, Color color)
    {
		CharacterManager.Instance.StopPlayerUp();
        // The previous state decides how the world rebuilds and whether the immortal particles are
        // stopped.
        bool wasBonusLevel = IsBonusLevel;
        IsBonusLevel = bonusLevel;
        
        Camera.main.GetComponent<SmoothFollow>().enabled = true;
        if (IsBonusLevel)
        {
            _bonusLevelTimer = BonusLevelTime;
            WorldManager.Instance.OnBonusLevel();
            CharacterManager.Instance.AddPowerUp(CollectableManager.PowerUpType.BonusLevel);
			CharacterManager.Instance.HideTool();
        }
        else
        {
            WorldManager.Instance.OnNormalLevel(wasBonusLevel);
			_playerMovment.Stop();
            CharacterManager.Instance.ShowTool();
        }

        // A dead player is revived here while the screen is covered, and ResetModel returns the
        // model to its normal place.
        if (PlayerMove.Instance.IsDead)
        {
            PlayerMove.Instance.IsDead = false;
            CharacterManager.Instance.ResetModel();
            Hud.Score = -10;
            Hud.AddPoints();
            Hud.Coins = -1;
            Hud.AddCoin();
        }

        // Collisions stay off during the fade-in; only RunLevel re-enables them.
        CharacterCollision.Instance.IsCollisionEnabled = false;
        PlayerMove.Instance.collisions.CleanCollisions();

		PlayerMove.Instance.enabled = true;
        _playerMovment.ControllEnabled = true;

        if (IsBonusLevel)
        {
            _playerMovment.StartFly();
        }

        if (!wasBonusLevel)
        {
            PlayerMove.Instance.ImmportalParticles.Stop();
            PlayerMove.Instance.ImmportalParticles.gameObject.SetActiveRecursively(false);
        }

        CameraFade.StartAlphaFade(color, true, fadeTime, 0.1f);
        // Waits slightly longer than the fade so the screen is clear before collisions resume.
        StartCoroutine(WaitForRun(fadeTime + 0.1f));
    }

    void RunLevel()
    {
        CharacterCollision.Instance.IsCollisionEnabled = true;

        if (!IsBonusLevel)
        {
            // Player colliders are restored only in normal levels. In a bonus level they stay off
            // as set on entry.
            _playerMovment.SetColliders(true);
        }
        CameraFade.Die();
    }

    IEnumerator WaitForPrepare(float seconds, bool bonusLevel, float fadeTime, Color color)
    {
        yield return new WaitForSeconds(seconds);
        PrepareLevel(bonusLevel, fadeTime, color);
    }

    IEnumerator WaitForRun(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        RunLevel();
    }
}
