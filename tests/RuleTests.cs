// The rules, branches and error paths the jobs rest on.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test that opens a Run gets the game loaded afresh in its own load context with its own
    /// prefs file, and drives it by reflection and dynamic calls; leaving the using block deletes
    /// that prefs file.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Looks the achievement up through the game's static get, typed as dynamic so that tests
        /// can read and set its Done and Value directly.
        /// </summary>
        static dynamic Achievement(Run run, int id)
        {
            return run.Call("AchievementLibrary", "get", id);
        }

        [Fact]
        public void AchievementsAreStoredAsIdDoneValueAndABadEntryStopsTheLoadAfterTheGoodOnes()
        {
            using (var run = new Run())
            {
                // With no commands, Do only clears the captured output.
                run.Do();
                // Entries are id:done:value, each ending in a semicolon. The entry with id x is
                // malformed, so ids 1 and 2 are expected to load while id 3, which comes after it,
                // keeps its default state.
                run.Call("PlayerPrefs", "SetString", "Achievements", "1:True:500;2:False:7;x:True:1;3:True:9;");
                run.Call("AchievementLibrary", "Load");
                Assert.True(Achievement(run, 1).Done);
                Assert.Equal(7, Achievement(run, 2).Value);
                Assert.False(Achievement(run, 3).Done);
                run.Call("AchievementLibrary", "Save");
                var stored = (string)run.Call("PlayerPrefs", "GetString", "Achievements");
                // Saving writes every id back in order, from 1 through 30. The bad entry is gone,
                // and id 3 and any id never loaded are written as False:0.
                Assert.StartsWith("1:True:500;2:False:7;3:False:0;4:False:0;", stored);
                Assert.EndsWith("30:False:0;", stored);
            }
        }

        [Fact]
        public void AnAchievementCompletesOnceAtItsThresholdAndPaysItsRewardOnce()
        {
            using (var run = new Run())
            {
                run.Play(1);
                run.Track(0);
                dynamic score = run.Instance("ScoreScript");
                // This leaves achievement 1 two short of its 500 threshold. The test expects the
                // first coin to leave it open at 499 and the second to reach 500 and complete it.
                Achievement(run, 1).Value = 498;
                score.AchivmentOnCoin();
                Assert.False(Achievement(run, 1).Done);
                score.AchivmentOnCoin();
                Assert.True(Achievement(run, 1).Done);
                Assert.False(Achievement(run, 2).Done);
                // The completion banner is read from the screen after a short wait.
                Assert.Contains("Achievement Complete!!! / Collect 500 Battery", run.Do("wait 0.1", "screen"));
                int coins = (int)run.Static("UserData", "coins");
                // callAchievement returns true only the first time for an id. The coin check below
                // confirms that the 5000 reward for id 25 was added once, not twice.
                Assert.True(score.callAchievement(25));
                Assert.False(score.callAchievement(25));
                Assert.Equal(coins + 5000, run.Static("UserData", "coins"));
                // With ids 1 to 29 marked done, completing id 30 is expected to set
                // UserData.nflRobo.
                for (int id = 1; id < 30; id++)
                    Achievement(run, id).Done = true;
                Assert.False((bool)run.Static("UserData", "nflRobo"));
                score.callAchievement(30);
                Assert.True((bool)run.Static("UserData", "nflRobo"));
            }
        }

        /// <summary>
        /// Builds one leaderboard answer entry from a user name, a score and, optionally, an
        /// application name. Passing null leaves the application key out, which the first answer
        /// below uses as its malformed case.
        /// </summary>
        static Hashtable Entry(string user, object score, string application)
        {
            var entry = new Hashtable { { "user", new Hashtable { { "name", user } } }, { "score", score } };
            if (application != null)
                entry["application"] = new Hashtable { { "name", application } };
            return entry;
        }

        [Fact]
        public void TheLeaderboardDropsAMalformedAnswerAndSortsScoresAsNumbers()
        {
            using (var run = new Run())
            {
                run.Do("tap FacebookButton", "wait 1", "tap LeaderboardsButton", "wait 1");
                // onGetScore is a private static callback that takes an error and a result table.
                // Invoking it directly feeds it made-up answers.
                MethodInfo answer = run.Type("FacebookMgr").GetMethod("onGetScore", BindingFlags.Static | BindingFlags.NonPublic);
                answer.Invoke(null, new object[] { null, new Hashtable { { "data", new ArrayList { Entry("Ada", 900, null) } } } });
                Assert.Equal("No FB Games Application", run.Static("FacebookMgr", "lastError"));
                answer.Invoke(null, new object[] { null, new Hashtable() });
                Assert.Equal("No FB Games", run.Static("FacebookMgr", "lastError"));
                answer.Invoke(null, new object[] { "timed out", null });
                Assert.Contains("error: timed out", run.Printed);
                Assert.Contains("Waiting for Facebook...", run.Do("wait 0.1", "screen"));
                answer.Invoke(null, new object[] { null, new Hashtable { { "data", new ArrayList {
                    Entry("Ada", 900, "RoboPop Trek"), Entry("Bob", 1000, "RoboPop Trek"), Entry("Cy", 50, "RoboPop Trek"), Entry("Di", 5000, "Other") } } } });
                // Di's 5000 belongs to another application and must not be listed. The rest must
                // sort as numbers, giving 1000, 900, 50; a text sort, highest first, would give
                // 900, 50, 1000.
                Assert.Contains("  Bob | 1000\n  Ada | 900\n  Cy | 50\n", run.Do("wait 0.1", "screen"));
            }
        }

        [Fact]
        public void ASwipeNeedsToLeaveTheComfortZoneAndADoubleTapTheSamePlace()
        {
            using (var run = new Run())
            {
                run.Play(1);
                // The + in the name is how reflection names FingerInfo, a type nested in
                // TouchManager.
                dynamic finger = run.New("TouchManager+FingerInfo");
                finger.BeginTouchPosition = run.New("Vector3", 400f, 240f, 0f);
                // The touch began at (400, 240). Moving 20 right stays inside the comfort zone, so
                // the direction is None.
                Assert.Equal("None", finger.GetSwipeDirection(run.New("Vector2", 420f, 240f), true).ToString());
                // A move of 100 left and 20 up is mostly horizontal and gives Left.
                Assert.Equal("Left", finger.GetSwipeDirection(run.New("Vector2", 300f, 260f), true).ToString());
                // A move of 20 right and 12 up is expected to give Up.
                Assert.Equal("Up", finger.GetSwipeDirection(run.New("Vector2", 420f, 252f), true).ToString());
                dynamic began = run.New("TouchPhase", "Began"), ended = run.New("TouchPhase", "Ended");
                finger.UpdateFingerInfo(began, run.New("Vector3", 400f, 240f, 0f));
                finger.UpdateFingerInfo(ended, run.New("Vector3", 400f, 240f, 0f));
                // The second touch begins 60 units from where the first tap ended, which is too
                // far for a double tap.
                finger.UpdateFingerInfo(began, run.New("Vector3", 460f, 240f, 0f));
                Assert.False(finger.IsDoubleTap);
                finger.UpdateFingerInfo(ended, run.New("Vector3", 460f, 240f, 0f));
                // This touch begins 5 units from where the previous tap ended, close enough for a
                // double tap.
                finger.UpdateFingerInfo(began, run.New("Vector3", 465f, 240f, 0f));
                Assert.True(finger.IsDoubleTap);
            }
        }

        [Fact]
        public void ConnectionPositionsFollowTheExitsDirectionTheNodesTurnAndTheBonusHeight()
        {
            using (var run = new Run())
            {
                run.Play(1);
                dynamic world = run.Instance("WorldManager");
                dynamic node = run.New("MapNode");
                node.NodePrefab = world.Segments[0];
                dynamic exit = run.New("ConnectionPoint");
                exit.Direction = run.New("WorldDirection", "North");
                // Vector3's ToString rounds to one decimal. An unrotated node with a North exit
                // puts the connection at z 10, and an East exit puts it at (-2.5, 0, 7.5).
                Assert.Equal("(0.0, 0.0, 10.0)", world.ConnectionPosition(node, exit).ToString());
                exit.Direction = run.New("WorldDirection", "East");
                Assert.Equal("(-2.5, 0.0, 7.5)", world.ConnectionPosition(node, exit).ToString());
                exit.Direction = run.New("WorldDirection", "North");
                node.Rotation = 1;
                // Rotation 1 turns the same North exit to (-10, 0, 0).
                Assert.Equal("(-10.0, 0.0, 0.0)", world.ConnectionPosition(node, exit).ToString());
                world.BonusLevelEnabled = true;
                node.Rotation = 0;
                node.NodePrefab = world.BonusSegment;
                // With the bonus level on, the bonus segment's connection is expected at z 9.8
                // rather than 10.
                Assert.Equal("(0.0, 0.0, 9.8)", world.ConnectionPosition(node, exit).ToString());
            }
        }

        [Fact]
        public void ASplineGivesPointsAlongItsCurvesAndNothingPastItsEnd()
        {
            // Two curves of five points each. Curve 0 runs straight along z from 0 to 8 in steps
            // of 2. Curve 1 runs along z to 4, then turns along x to 4.
            var points = new Vector3[2, 5];
            for (int i = 0; i < 5; i++)
            {
                points[0, i] = new Vector3(0, 0, 2 * i);
                points[1, i] = new Vector3(i < 3 ? 0 : 2 * (i - 2), 0, i < 3 ? 2 * i : 4);
            }
            var spline = new SplineInfo(new List<Vector3[,]> { points });
            bool found;
            // The first two indices pick the list entry and the curve. Curve 0's length is 8 to
            // three decimals, the straight distance from z 0 to z 8.
            Assert.Equal(8, spline.lengths[0][0], 3);
            Assert.Equal(new Vector3(0, 0, 5), spline.getPos(0, 0, 5, out found));
            Assert.True(found);
            // A distance of 8.5 is past the end of curve 0, so getPos gives zero and clears found.
            Assert.Equal(Vector3.zero, spline.getPos(0, 0, 8.5f, out found));
            Assert.False(found);
            Vector3 bend = spline.getPos(0, 1, 3.5f, out found);
            // The point at 3.5 along curve 1 must lie inside the corner, with x above 0 and z
            // between 2 and 4.
            Assert.True(bend.x > 0 && bend.z > 2 && bend.z < 4, bend.ToString());
        }

        /// <summary>
        /// Counts calls to End. It is reset at the start of the test that reads it.
        /// </summary>
        static int ends;

        static void End()
        {
            ends++;
        }

        [Fact]
        public void AClipsEndIsToldOnceThoughOtherClipsFollow()
        {
            using (var run = new Run())
            {
                run.Play(1);
                dynamic clips = run.Instance("CharacterManager").Animations;
                ends = 0;
                // The delegate type belongs to the game loaded in the run's own context, so End is
                // bound to it by reflection and passed as dynamic.
                var end = System.Delegate.CreateDelegate(run.Type("CharacterAnimations+OnAnimationEnd"), typeof(RuleTests).GetMethod("End", BindingFlags.Static | BindingFlags.NonPublic));
                clips.Play(run.New("AnimationType", "Salto"), false, (dynamic)end, 0f);
                run.Do("wait 2");
                Assert.Equal(1, ends);
                // Playing another clip with no callback must not call End again.
                clips.Play(run.New("AnimationType", "Run"), false, null, 0f);
                Assert.Equal(1, ends);
            }
        }

        [Fact]
        public void AVolumeTouchUnderEightPercentIsSilence()
        {
            using (var run = new Run())
            {
                run.Do("tap OptionsButton", "wait 1");
                // A tap 150 left of MusicBar's centre is expected to fall under eight percent of
                // the bar, which sets the volume to exactly 0 and shows 0%.
                Assert.True(run.TapAt("MusicBar", -150, 0));
                Assert.Equal(0f, run.Static("UserData", "BGSVolume"));
                Assert.Contains("MusicMeter: 0%", run.Screen);
            }
        }

        [Fact]
        public void NothingIsTakenOrHitWhileCollisionsAreOff()
        {
            using (var run = new Run())
            {
                run.Play(1);
                run.Track(1);
                // With collisions off, swiping across the laid track is expected to collect no
                // coins and leave the screen showing two hearts.
                run.Instance("CharacterCollision").IsCollisionEnabled = false;
                int coins = (int)run.Static("Hud", "Coins");
                run.Do("swipe left", "wait 3");
                Assert.Equal(coins, run.Static("Hud", "Coins"));
                run.Do("swipe right", "wait 3");
                Assert.Contains("hearts: 2", run.Screen);
            }
        }
    }
}
