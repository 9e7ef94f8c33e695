// One test for each job of the levels, run from the host's commands, and the summary a run ends in.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives the game through one Run per test. Play takes a level number and Track a number, and
    /// Track returns an object whose PowerUpManager and Debug_ResetMap the tests set. Steer takes a
    /// name such as Wall, Coin or Life, and Do feeds swipes, taps, tilts and waits. Assertions then
    /// read the Screen text, statics, instances, AchievementLibrary entries and the prefs file. Z,
    /// PowerUp and Gone are helpers built on the same calls; Gone adds to a set the caller owns, so
    /// its count grows across polls. Each Run is disposed by its using block.
    /// </summary>
    public class LevelTests
    {
        /// <summary>
        /// Reads the z position of the PlayerMove instance. The tests read its growth as distance
        /// run, and an unchanged value across a wait as stopped time.
        /// </summary>
        static float Z(Run run)
        {
            return ((dynamic)run.Instance("PlayerMove")).transform.position.z;
        }

        // The pieces laid from here on carry the given power-up.
        static void PowerUp(Run run, int piece, float life, float bonus, float doublePoints)
        {
            dynamic world = run.Track(piece);
            // Probability at 1 puts a power-up on each new piece. Callers pass 1 or 0 for the
            // three odds below and then steer to the kind they set up.
            world.PowerUpManager.Probability = 1f;
            world.PowerUpManager.LifeSpawnProbability = life;
            world.PowerUpManager.BonusLevelSpawnProbability = bonus;
            world.PowerUpManager.DoublePointsSpawnProbability = doublePoints;
            // The reset flag and the 0.1 s wait come before the caller's Steer, which each caller
            // issues right after this returns.
            world.Debug_ResetMap = true;
            run.Do("wait 0.1");
        }

        /// <summary>
        /// Checks the start state on Track(0), the score rate of ten per unit, and the speed step.
        /// The waits of 25 s and then 3 s bracket the moment speed first goes from 10.0 to 11.0.
        /// </summary>
        [Fact]
        public void TheRobotDropsOntoTheTrackRunsAndScoresTenAUnit()
        {
            using (var run = new Run())
            {
                run.Play(1);
                run.Track(0);
                Assert.Contains("robot: lane 0, height 0.00, speed 10.0, running", run.Screen);
                float z = Z(run);
                int score = (int)run.Static("Hud", "Score");
                run.Do("wait 2");
                float run2 = Z(run) - z;
                int scored = (int)run.Static("Hud", "Score") - score;
                // The cast truncates the distance. A 21.7-unit run gives 21, so 200 to 220 points
                // pass; the ±10 slack also absorbs the dropped fraction.
                Assert.InRange(scored, 10 * (int)run2 - 10, 10 * (int)run2 + 10);
                Assert.Contains("ahead: Coin lane", run.Screen);
                Assert.Contains(" | 0:04 | ", run.Screen);
                run.Do("wait 25");
                Assert.Contains("speed 10.0", run.Screen);
                run.Do("wait 3");
                Assert.Contains("speed 11.0", run.Screen);
            }
        }

        /// <summary>
        /// Each swipe is followed by a wait long enough for the move to finish. Achievements are
        /// read by index through AchievementLibrary.get.
        /// </summary>
        [Fact]
        public void SwipesChangeLaneJumpAndRollAndCountTowardAchievements()
        {
            using (var run = new Run())
            {
                run.Play(1);
                run.Track(0);
                run.Do("swipe left", "wait 0.5");
                Assert.Equal(-1, run.Lane);
                // A second left swipe from lane -1 costs a heart instead of moving further. Two
                // hearts drop to one, which reads as 50%.
                run.Do("swipe left", "wait 0.1");
                Assert.Contains("hearts: 1", run.Screen);
                Assert.Contains("LifeBar: 50%", run.Screen);
                run.Do("swipe up", "wait 0.2");
                Assert.Contains("in the air", run.Screen);
                run.Do("swipe right", "wait 0.5");
                Assert.Equal(0, run.Lane);
                Assert.Equal(1, ((dynamic)run.Call("AchievementLibrary", "get", 18)).Value);
                Assert.Equal(1, ((dynamic)run.Call("AchievementLibrary", "get", 20)).Value);
                run.Do("wait 1", "swipe down", "wait 0.1");
                Assert.Contains("rolling", run.Screen);
                Assert.Contains("clip: roll", run.Screen);
                Assert.Equal(1, ((dynamic)run.Call("AchievementLibrary", "get", 16)).Value);
                // This loop adds 18 jumps (2 through 19) to the first one, making 19, so no
                // achievement may show yet. The swipe below is the twentieth.
                for (int jump = 2; jump < 20; jump++)
                    run.Do("wait 1", "swipe up");
                Assert.DoesNotContain("Achievement Complete", run.Screen);
                run.Do("wait 1", "swipe up", "wait 0.1");
                Assert.Contains("Achievement Complete!!! / Jump 20 times in one round", run.Screen);
                // Finds the Points object whose pintsUp text starts with Achievement. Its material
                // alpha must still be at most 0.2 just 0.1 s after the popup appears.
                var text = ((System.Array)run.Call("UnityEngine.Object", "FindObjectsOfType", run.Type("Points"))).Cast<dynamic>()
                    .First(points => points.pintsUp != null && ((string)points.pintsUp.Mesh.text).StartsWith("Achievement"));
                Assert.InRange((float)text.pintsUp.Mesh.renderer.sharedMaterial.color.a, 0f, 0.2f);
            }
        }

        /// <summary>
        /// Immortal level 2 is saved before Play so the run starts with it. One double tap must
        /// show the four flame and trail effects and drop the stored level to 1 in the prefs file.
        /// </summary>
        [Fact]
        public void DoubleTapSpendsAnImmortalityUseAndAHitThenRespawnsInPlace()
        {
            using (var run = new Run())
            {
                run.SetStatic("UserData", "upgradeLevel_immortal", 2);
                run.Call("UserData", "Save");
                run.Play(1);
                run.Track(2);
                run.Do("doubletap", "wait 0.1");
                var screen = run.Screen;
                Assert.Contains("effects: FireLeft, FireRight, TrailLeft, TrailRight", screen);
                Assert.Contains(" 0:09\n", screen);
                Assert.Contains("\"upgradeLevel_immortal\": {\n    \"Kind\": \"int\",\n    \"Value\": \"1\"", File.ReadAllText(run.Prefs));
                // Hitting a wall while immortal must not end the run: 3 s later the scene is still
                // level1 and running, and the trail effect is gone.
                run.Steer("Wall");
                run.Do("wait 3");
                screen = run.Screen;
                Assert.Contains("scene: level1", screen);
                Assert.Contains("running", screen);
                Assert.DoesNotContain("TrailLeft", screen);
            }
        }

        // Adds the coins taken so far, hidden with their collider off, to those already seen gone.
        static int Gone(Run run, HashSet<object> gone)
        {
            // Only coins tagged Coin with their collider disabled are added. The set keeps each
            // one once, however many polls see it.
            foreach (dynamic coin in (System.Array)run.Call("UnityEngine.Object", "FindObjectsOfType", run.Type("Collectable")))
                if (coin.tag == "Coin" && !coin.collider.enabled)
                    gone.Add(coin);
            return gone.Count;
        }

        /// <summary>
        /// Checks coins two ways: the Hud counter against achievement 1, then the counter's rise
        /// against the coins Gone finds disabled during two lane changes.
        /// </summary>
        [Fact]
        public void CoinsTakenRaiseTheCounterAndTheBatteryAchievements()
        {
            using (var run = new Run())
            {
                run.Play(1);
                run.Track(0);
                int before = (int)run.Static("Hud", "Coins");
                run.Do("wait 2");
                int coins = (int)run.Static("Hud", "Coins");
                // Two seconds on Track(0) are expected to bring in 8 to 12 coins.
                Assert.InRange(coins - before, 8, 12);
                Assert.Contains("\n  " + coins + "\n", run.Screen);
                Assert.Equal(coins, ((dynamic)run.Call("AchievementLibrary", "get", 1)).Value);
                var gone = new HashSet<object>();
                // seen is the baseline of coins already gone, so only coins taken during the loop
                // are compared with the counter's rise.
                int seen = Gone(run, gone);
                for (int change = 0; change < 2; change++)
                {
                    // Lane < 1 swipes right, otherwise left, so from lane 0 the robot goes to lane
                    // 1 and then back to lane 0.
                    run.Do(run.Lane < 1 ? "swipe right" : "swipe left", "wait 0.3");
                    Gone(run, gone);
                    run.Steer("Coin");
                    // Ten polls 0.05 s apart cover the half second after steering to a coin, so
                    // coins taken then are sampled while disabled.
                    for (int i = 0; i < 10; i++)
                    {
                        run.Do("wait 0.05");
                        Gone(run, gone);
                    }
                }
                Assert.Equal(gone.Count - seen, (int)run.Static("Hud", "Coins") - coins);
            }
        }

        /// <summary>
        /// A heart is lost first so the life pickup has room to refill. One heart becomes two,
        /// which reads as 100%.
        /// </summary>
        [Fact]
        public void ALifeFliesToTheHudAndDoublePointsDoubleTheScore()
        {
            using (var run = new Run())
            {
                run.Play(1);
                run.Track(0);
                run.Do("swipe left", "wait 0.5", "swipe left", "wait 0.1");
                Assert.Contains("hearts: 1", run.Screen);
                PowerUp(run, 0, 1, 1, 1);
                run.Steer("Life");
                run.Do("wait 3");
                Assert.Contains("hearts: 2", run.Screen);
                Assert.Contains("LifeBar: 100%", run.Screen);
                // Life and bonus odds are zeroed here, so the second steer targets a DoublePoints
                // piece. That piece must set PointMultiplier to 2.
                PowerUp(run, 0, 0, 0, 1);
                run.Steer("DoublePoints");
                run.Do("wait 3");
                Assert.Equal(2, ((dynamic)run.Instance("GameManager")).PointMultiplier);
                Assert.Matches(" 0:0[0-9]\n", run.Screen);
            }
        }

        /// <summary>
        /// With the three named odds zeroed, steering to CollectAll must set achievement 12 to 1.
        /// It must also leave the Hud coins more than 5 above achievement 1's value.
        /// </summary>
        [Fact]
        public void CollectAllSendsAWaveThatTakesTheCoinsAhead()
        {
            using (var run = new Run())
            {
                run.Play(1);
                run.Track(0);
                PowerUp(run, 0, 0, 0, 0);
                run.Steer("CollectAll");
                run.Do("wait 3");
                Assert.Equal(1, ((dynamic)run.Call("AchievementLibrary", "get", 12)).Value);
                Assert.True((int)run.Static("Hud", "Coins") > ((dynamic)run.Call("AchievementLibrary", "get", 1)).Value + 5);
            }
        }

        [Fact]
        public void ATowersBulletExplodesOnTheRobotAndCostsALife()
        {
            using (var run = new Run())
            {
                run.Play(1);
                dynamic world = run.Track(3);
                // The tower odds are set directly instead of through PowerUp, with the same reset
                // and short wait.
                world.PowerUpManager.IsTowerSpawn = true;
                world.PowerUpManager.TowerSpawnProbability = 1f;
                world.Debug_ResetMap = true;
                run.Do("wait 0.1");
                run.Steer("Tower");
                // Polls for up to 100 × 0.05 s = 5 s while two hearts remain. The hit must leave
                // one heart and a playing Explosion particle system.
                for (int i = 0; i < 100 && run.Screen.Contains("hearts: 2"); i++)
                    run.Do("wait 0.05");
                Assert.Contains("hearts: 1", run.Screen);
                dynamic explosion = run.Call("UnityEngine.GameObject", "Find", "Explosion");
                Assert.True(explosion.GetComponent(run.Type("ParticleSystem")).isPlaying);
            }
        }

        [Fact]
        public void TheBonusLevelFadesToATunnelWithACoinPathAndBack()
        {
            using (var run = new Run())
            {
                run.Play(1);
                run.Track(0);
                PowerUp(run, 0, 0, 1, 1);
                run.Steer("BonusLevel");
                // Waits up to 5 s for the fade, then 1.5 s more for the tunnel.
                for (int i = 0; i < 100 && !run.Screen.Contains("fade"); i++)
                    run.Do("wait 0.05");
                run.Do("wait 1.5");
                var screen = run.Screen;
                Assert.Contains("flying in the bonus level", screen);
                Assert.Contains("height 0.60", screen);
                Assert.Matches(" 0:0[0-9]\n", screen);
                Assert.Contains("Coin lane", screen);
                // Coins must keep rising over a further second in the tunnel.
                int coins = (int)run.Static("Hud", "Coins");
                run.Do("wait 1");
                Assert.True((int)run.Static("Hud", "Coins") > coins);
                // A jump in the tunnel raises height from 0.60 to 1.60. Eight seconds later the
                // bonus level must be over, both on screen and in GameManager.IsBonusLevel.
                run.Do("swipe up", "wait 0.5");
                Assert.Contains("height 1.60", run.Screen);
                run.Do("wait 8");
                Assert.DoesNotContain("bonus level", run.Screen);
                Assert.False((bool)run.Static("GameManager", "IsBonusLevel"));
            }
        }

        [Fact]
        public void AnEdgeCostsALifeAndAHeadOnHitEndsTheRunInTheSummary()
        {
            using (var run = new Run())
            {
                // Energy level 3 gives five hearts, as the wait for "hearts: 5" to change shows.
                // The first loss reads 80%, four of five.
                run.SetStatic("UserData", "upgradeLevel_energy", 3);
                run.Call("UserData", "Save");
                run.Play(1);
                run.Track(1);
                float shake = 0;
                // Polls for up to 200 × 0.05 s = 10 s for the first heart to go.
                for (int i = 0; i < 200 && run.Screen.Contains("hearts: 5"); i++)
                    run.Do("wait 0.05");
                Assert.Contains("LifeBar: 80%", run.Screen);
                Assert.True(((dynamic)run.Instance("Audio")).BHitSound.isPlaying);
                // Over ten 0.02 s steps, the largest sideways gap between the main camera and the
                // robot is kept as the shake. It must exceed 0.02 units.
                for (int i = 0; i < 10; i++)
                {
                    run.Do("wait 0.02");
                    shake = System.Math.Max(shake, System.Math.Abs((float)((dynamic)run.Static("Camera", "main")).transform.localPosition.x - (float)((dynamic)run.Instance("PlayerMove")).transform.position.x));
                }
                Assert.True(shake > 0.02f);
                for (int hearts = 4; hearts > 1; hearts--)
                {
                    // Grazes the next low barrier's edge from the next lane, a frame later each time.
                    run.Do("swipe right");
                    // Polls frame by frame, for up to 300 frames, until a barrier in lane 0 is
                    // less than 5 units away.
                    for (int i = 0; i < 300 && !Regex.IsMatch(run.Screen, "Barrier lane 0 at [0-4]\\."); i++)
                        run.Do("wait 0.0166");
                    // For hearts 4, 3 and 2 this adds 0, 1 and 2 extra frames of 0.0166 s.
                    for (int frame = hearts; frame < 4; frame++)
                        run.Do("wait 0.0166");
                    // Swiping back and waiting 0.8 s must cost exactly one heart per round,
                    // leaving one heart after the third round.
                    run.Do("swipe left", "wait 0.8");
                    Assert.Contains("hearts: " + (hearts - 1), run.Screen);
                }
                // Track(2) and a wall end the run: up to 5 s of polling for ", hit", then after 4
                // s the summary panel and raceCoins in the prefs file.
                run.Track(2);
                run.Steer("Wall");
                for (int i = 0; i < 100 && !run.Screen.Contains(", hit"); i++)
                    run.Do("wait 0.05");
                Assert.Contains(", hit", run.Screen);
                run.Do("wait 4");
                Assert.Contains("panel: summary_screen", run.Screen);
                Assert.Contains("\"raceCoins\"", File.ReadAllText(run.Prefs));
            }
        }

        [Fact]
        public void TheSummaryCountsTheRunsCoinsIntoItsPointsKeepsTheBestAndPostsIt()
        {
            using (var run = new Run())
            {
                // The login taps happen before the run, so the leaderboard can show the local
                // player afterwards.
                run.Named();
                run.Do("tap FacebookButton", "wait 1", "tap FacebookLogin", "wait 0.5", "tap FacebookBack", "wait 1");
                run.Play(1);
                run.Track(2);
                run.Steer("Wall");
                // A wall on Track(2) ends the run; polls for up to 20 s for the summary.
                for (int i = 0; i < 200 && !run.Screen.Contains("summary_screen"); i++)
                    run.Do("wait 0.1");
                int coins = (int)run.Static("UserData", "raceCoins");
                int points = (int)run.Static("UserData", "racePoints");
                Assert.True(coins > 2);
                run.Do("wait 0.6");
                // At 0.6 s the summary shows the run's points and zero batteries. At 2 s more,
                // each coin has been added as 1000 points, so 250 points and 3 coins read 3250.
                // The same total must be stored as globalPoints and shown on the leaderboard.
                Assert.Contains("Points: | " + points + "\n  Batteries: | 0\n", run.Screen);
                run.Do("wait 2");
                Assert.Contains("Points: | " + (points + 1000 * coins), run.Screen);
                Assert.Equal(points + 1000 * coins, run.Static("UserData", "globalPoints"));
                run.Do("tap SummaryScreenBack", "wait 1", "tap FacebookButton", "wait 1", "tap FacebookLogin", "wait 0.2", "tap LeaderboardsButton", "wait 1");
                Assert.Contains("Local Player | " + (points + 1000 * coins), run.Screen);
            }
        }

        [Fact]
        public void PauseStopsTimeResumeSlidesTheMenuOutAndRestartOrQuitLeave()
        {
            using (var run = new Run())
            {
                run.Play(1);
                run.Track(0);
                // z is read only after the 1.1 s menu slide, then again 1 s later, to show time is
                // stopped while paused.
                run.Do("tap HUDPause", "wait 1.1");
                float z = Z(run);
                var screen = run.Screen;
                Assert.Contains("paused", screen);
                Assert.Contains("HUD hidden", screen);
                Assert.Contains("Resume | Restart | Quit", screen);
                run.Do("wait 1");
                Assert.Equal(z, Z(run));
                run.Do("tap Resume", "wait 1.1");
                Assert.DoesNotContain("HUD hidden", run.Screen);
                Assert.DoesNotContain("Resume", run.Screen);
                run.Do("wait 0.5");
                // At the starting speed of 10 the robot covers about 5 units in 0.5 s, so a
                // threshold of 3 leaves slack after resuming.
                Assert.True(Z(run) > z + 3);
                // Restart puts the robot back in the air with the clock at 0:00. Quit from a fresh
                // pause goes to the summary panel.
                run.Do("tap HUDPause", "wait 1.1", "tap Restart", "wait 0.1");
                Assert.Contains("in the air", run.Screen);
                Assert.Contains(" | 0:00 | ", run.Screen);
                run.Do("tap HUDPause", "wait 1.1", "tap Quit", "wait 1");
                Assert.Contains("panel: summary_screen", run.Screen);
            }
        }

        [Fact]
        public void TiltModeChangesOneLaneATiltAndTouchModeIgnoresTilts()
        {
            using (var run = new Run())
            {
                // The first Run turns on the accelerometer option before playing. The second keeps
                // the default and expects a tilt to leave the lane at 0.
                run.Do("tap OptionsButton", "wait 1", "tap DeviceAccelerometer", "tap OptionsBack", "wait 1");
                run.Play(1);
                run.Track(0);
                run.Do("tilt -0.5", "wait 0.5");
                Assert.Equal(-1, run.Lane);
                // A stronger tilt in the same direction neither moves a second lane nor costs a
                // heart, unlike a second left swipe.
                run.Do("tilt -0.8", "wait 0.5");
                Assert.Equal(-1, run.Lane);
                Assert.Contains("hearts: 2", run.Screen);
                // Tilting back through 0 before tilting right lets the next tilt count, moving one
                // lane back to 0.
                run.Do("tilt 0", "tilt 0.5", "wait 0.5");
                Assert.Equal(0, run.Lane);
            }
            using (var run = new Run())
            {
                run.Play(1);
                run.Do("tilt -0.5", "wait 0.5");
                Assert.Equal(0, run.Lane);
            }
        }

        [Fact]
        public void AquaGearDivesWithTheMotorAndJetPackFliesWithABurst()
        {
            using (var run = new Run())
            {
                // Levels 2 and 3 are unlocked through UserData statics. Level 2 starts with the
                // dive clip and Motor tool; after quitting through the summary, level 3 starts
                // with fly and JetPack.
                run.SetStatic("UserData", "Level2unLocked", 1);
                run.SetStatic("UserData", "Level3unLocked", 1);
                run.Named();
                run.Play(2);
                Assert.Contains("clip: dive; tool: Motor;", run.Screen);
                run.Do("tap HUDPause", "wait 1.1", "tap Quit", "wait 1", "tap SummaryScreenBack", "wait 1");
                run.Play(3);
                run.Track(0);
                Assert.Contains("clip: fly; tool: JetPack;", run.Screen);
                // The second swipe up comes 0.3 s after the first, while still airborne. It
                // switches to the jet_pack clip and shows the flame.
                run.Do("swipe up", "wait 0.3", "swipe up", "wait 0.1");
                Assert.Contains("clip: jet_pack", run.Screen);
                Assert.Contains("JetPackFlame", run.Screen);
            }
        }
    }
}
