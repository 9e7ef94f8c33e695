// One test for each job of the menu, run from the host's commands.
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Exercises the menu through the same Run commands as the level tests: taps and drags on named
    /// buttons and waits for panels to slide. Assertions then read the Screen text, UserData
    /// statics, AchievementLibrary entries and the prefs file. Earn supplies batteries before shop
    /// or robot purchases; a 6000 balance less a 5000 robot reads 1000. Two tests open a second Run
    /// on the first one's Prefs path to check what a new start restores from the saved file. One
    /// test uses two Runs in a row for separate cases, and each Run is disposed by its using block.
    /// </summary>
    public class MenuTests
    {
        [Fact]
        public void FirstStartResetsThePlayersDataAndShowsTheRootPanel()
        {
            // A new Run must show the root panel, zero batteries and best, level 1 alone unlocked,
            // and both volumes at 1.
            using (var run = new Run())
            {
                var screen = run.Screen;
                Assert.Contains("panel: root", screen);
                Assert.Contains("Batteries: | 0 | Best: | 0", screen);
                Assert.Equal(1, run.Static("UserData", "Level1unLocked"));
                Assert.Equal(0, run.Static("UserData", "Level2unLocked"));
                Assert.Equal(1f, run.Static("UserData", "SFXVolume"));
                Assert.Equal(1f, run.Static("UserData", "BGSVolume"));
            }
        }

        [Fact]
        public void PanelsSlideInAndOutBarsShowAndContentScrolls()
        {
            using (var run = new Run())
            {
                // HideBarButton is tapped right after opening options, so no side bar shows there.
                // Tapping it again on root shows the bar, and SwitchButton adds its mark.
                run.Do("tap OptionsButton", "tap HideBarButton", "wait 1");
                Assert.Contains("panel: options", run.Screen);
                Assert.DoesNotContain("Side bar", run.Screen);
                run.Do("tap OptionsBack", "wait 1", "tap HideBarButton", "wait 1", "tap SwitchButton");
                var screen = run.Screen;
                Assert.Contains("panel: root", screen);
                Assert.Contains("Side bar", screen);
                Assert.Contains("SwitchButton/SwitchMark", screen);
                // Tapping both toggles again clears the side bar and the mark. A right swipe
                // brings in the swipe bar, and a left swipe removes it.
                run.Do("tap HideBarButton", "tap SwitchButton", "swipe right", "wait 1");
                screen = run.Screen;
                Assert.DoesNotContain("Side bar", screen);
                Assert.DoesNotContain("SwitchMark", screen);
                Assert.Contains("Swipe bar", screen);
                run.Do("swipe left", "wait 1", "tap AchievementsButton", "wait 1");
                Assert.DoesNotContain("Swipe bar", run.Screen);
                // The achievement list opens at 100%. Dragging 60 upward brings it to 0% and shows
                // the "3x Full upgrades" entry that was hidden.
                Assert.Contains("AchievementScrollBar: 100%", run.Screen);
                Assert.DoesNotContain("3x Full upgrades", run.Screen);
                run.Do("drag AchievementList 0 60", "wait 1");
                Assert.Contains("AchievementScrollBar: 0%", run.Screen);
                Assert.Contains("3x Full upgrades", run.Screen);
                // Opens and closes each of the other panels in turn, 0.8 s apart, and must end on
                // root.
                run.Do("tap AchievementsBack", "wait 0.8", "tap FacebookButton", "wait 0.8", "tap LeaderboardsButton", "wait 0.8", "tap LeaderboardsBack", "wait 0.8", "tap FacebookBack", "wait 0.8");
                Assert.Contains("panel: root", run.Screen);
            }
        }

        [Fact]
        public void NewPlayerTypesAtMostEighteenCharactersAndSavesOnlyANamedPlayer()
        {
            using (var run = new Run())
            {
                // Tapping save before typing leaves the new_player panel open, so only a named
                // player is saved.
                run.Do("tap NewPlayerButton", "wait 1", "tap SaveName", "wait 1");
                Assert.Contains("panel: new_player", run.Screen);
                // The 22-character input keeps its first 18: the cut falls right after "Coun".
                // That text is also what lands in the prefs file.
                run.Do("type Ada Lovelace, Countess", "wait 0.1");
                Assert.Contains("\n  Ada Lovelace, Coun\n", run.Screen);
                run.Do("tap SaveName", "wait 1");
                Assert.Contains("panel: root", run.Screen);
                Assert.Contains("\"Ada Lovelace, Coun\"", File.ReadAllText(run.Prefs));
            }
        }

        [Fact]
        public void RobotArrowsCycleTheSixRobotsAndTheGlowClears()
        {
            using (var run = new Run())
            {
                // With six robots the choice wraps. One Next reaches index 1 (Dot1); two Previous
                // reach 0, then 5 (Dot5); Next wraps back to 0, which is owned from the start.
                run.Do("tap RobotsButton", "wait 1", "tap NextRobot", "wait 0.1");
                var screen = run.Screen;
                Assert.Contains("Girl Robo", screen);
                Assert.Contains("Buy | Price: / 5000", screen);
                Assert.Contains("RobotChoice/Dot1", screen);
                Assert.Contains("NextRobot/NextGlow", screen);
                // The NextGlow child shown right after the tap must be gone 1.2 s later.
                run.Do("wait 1.2");
                Assert.DoesNotContain("NextGlow", run.Screen);
                run.Do("tap PreviousRobot", "tap PreviousRobot", "wait 0.1");
                Assert.Contains("Football Robo", run.Screen);
                Assert.Contains("| Locked", run.Screen);
                Assert.Contains("RobotChoice/Dot5", run.Screen);
                run.Do("tap NextRobot", "wait 0.1");
                Assert.Contains("Robo Pop", run.Screen);
                Assert.Contains("| Owned", run.Screen);
            }
        }

        [Fact]
        public void ARobotIsBoughtOnlyWithEnoughBatteriesAndNeverTheAchievementRobot()
        {
            using (var run = new Run())
            {
                // Index 1 costs 5000, more than the starting balance. Index 5 is never sold and
                // answers with the achievements message.
                run.Do("tap RobotsButton", "wait 1", "tap NextRobot", "tap BuyRobo", "wait 0.1");
                Assert.Contains("Not Enough Batteries", run.Screen);
                run.Do("tap PreviousRobot", "tap PreviousRobot", "tap BuyRobo", "wait 0.1");
                Assert.Contains("Complete Achievements", run.Screen);
                // After Earn(6000), two Next taps from index 5 reach index 1 again (5, 0, 1). The
                // purchase leaves 6000 − 5000 = 1000, stores girlRobo as 1 and updates
                // achievements 26 and 27.
                run.Earn(6000);
                run.Do("tap NextRobot", "tap NextRobot", "tap BuyRobo", "wait 0.1");
                var screen = run.Screen;
                Assert.Contains("Batteries: | 1000", screen);
                Assert.Contains("| Owned", screen);
                Assert.Contains("\"girlRobo\": {\n    \"Kind\": \"int\",\n    \"Value\": \"1\"", File.ReadAllText(run.Prefs));
                Assert.True(((dynamic)run.Call("AchievementLibrary", "get", 26)).Done);
                Assert.Equal(1, ((dynamic)run.Call("AchievementLibrary", "get", 27)).Value);
            }
        }

        [Fact]
        public void ShopItemsBuyLevelsUnlockLevelsAndScrollBetweenTheirEnds()
        {
            using (var run = new Run())
            {
                run.Earn(20000);
                // Scrolling backward at the first item starts the Block animation instead of
                // moving.
                run.Do("tap ShopButton", "wait 1", "tap ShopScrollBackward");
                Assert.True(((dynamic)run.Static("MenuManager", "Block")).isPlaying);
                // One BonusTime tap raises upgradeLevel_bonusLevel to 1 and takes 20000 down to
                // 18000.
                run.Do("tap BonusTime", "wait 0.1");
                var screen = run.Screen;
                Assert.Contains("Batteries: | 18000", screen);
                Assert.Contains("BonusTime/BonusTimeMarker1", screen);
                Assert.Equal(1, run.Static("UserData", "upgradeLevel_bonusLevel"));
                Assert.Equal(1, ((dynamic)run.Call("AchievementLibrary", "get", 28)).Value);
                // Three more taps reach only level 3, with 6000 left: 12000 spent on levels 2 and
                // 3.
                run.Do("tap BonusTime", "tap BonusTime", "tap BonusTime", "wait 0.1");
                Assert.Equal(3, run.Static("UserData", "upgradeLevel_bonusLevel"));
                Assert.Contains("Batteries: | 6000", run.Screen);
                Assert.Contains("\n  16000\n", run.Screen);
                run.Earn(60000);
                // After more batteries, two taps reach level 5. The item then shows
                // shop_active_bar and achievement 29 is done.
                run.Do("tap BonusTime", "tap BonusTime", "wait 0.1");
                Assert.Equal(5, run.Static("UserData", "upgradeLevel_bonusLevel"));
                Assert.Contains("BonusTime/shop_active_bar", run.Screen);
                Assert.True(((dynamic)run.Call("AchievementLibrary", "get", 29)).Done);
                // AquaGear sets Level2unLocked in UserData; the balance afterwards must read 7000.
                run.Do("tap AquaGear", "wait 0.1");
                Assert.Equal(1, run.Static("UserData", "Level2unLocked"));
                Assert.Contains("AquaGear/shop_active_bar", run.Screen);
                Assert.Contains("Batteries: | 7000", run.Screen);
                // Three forward scrolls, the first two each followed by the 1.1 s slide, reach
                // CoinPack4 with AquaGear out of view. The last scroll starts Block again.
                run.Do("tap ShopScrollForward", "wait 1.1", "tap ShopScrollForward", "wait 1.1", "tap ShopScrollForward");
                Assert.Contains("CoinPack4", run.Screen);
                Assert.DoesNotContain("AquaGear", run.Screen);
                Assert.True(((dynamic)run.Static("MenuManager", "Block")).isPlaying);
            }
        }

        [Fact]
        public void ACoinPackIsAnsweredUnpaidUnlessTheTestPaysAndItsBatteriesAreCapped()
        {
            using (var run = new Run())
            {
                // Until AnswerPaidInTests is called, a CoinPack1 tap leaves coins at the 100
                // earned. After it, the same tap adds 15000, giving 15100.
                run.Earn(100);
                run.Do("tap ShopButton", "wait 1", "tap ShopScrollForward", "wait 1.1", "tap CoinPack1", "wait 0.2");
                Assert.Equal(100, run.Static("UserData", "coins"));
                run.Call("GoogleIAB", "AnswerPaidInTests");
                run.Do("tap CoinPack1", "wait 0.2");
                Assert.Equal(15100, run.Static("UserData", "coins"));
                Assert.Contains("Batteries: | 15100", run.Screen);
                // With the balance pushed far up by Earn, a CoinPack2 tap must leave coins at
                // exactly 9999999.
                run.Earn(9990000);
                run.Do("tap CoinPack2", "wait 0.2");
                Assert.Equal(9999999, run.Static("UserData", "coins"));
            }
        }

        [Fact]
        public void UpgradeTiersAreBoughtOnceAndOneOwnedTierIsUsedAtATime()
        {
            using (var run = new Run())
            {
                run.Named();
                run.Earn(5000);
                // Prices follow from the balance: 5000 − 1000 = 4000 after tier 1, then 4000 −
                // 2000 = 2000 after tier 2.
                run.Do("tap ShopButton", "wait 1", "tap Tier1Buy", "wait 0.1");
                Assert.Contains("Tier1Use: Active", run.Screen);
                Assert.DoesNotContain("Buy tier 1", run.Screen);
                Assert.Equal(4000, run.Static("UserData", "coins"));
                run.Do("tap Tier2Buy", "wait 0.1");
                Assert.Contains("Tier2Use: Active", run.Screen);
                Assert.Equal(2, run.Static("UserData", "upgradeLevel_energy"));
                Assert.Equal(2000, run.Static("UserData", "coins"));
                // Tapping Tier1Use makes tier 1 active and tier 2 inactive. Tapping it again turns
                // tier 1 off and upgradeLevel_energy back to 0.
                run.Do("tap Tier1Use", "wait 0.1");
                Assert.Contains("Tier1Use: Active", run.Screen);
                Assert.Contains("Tier2Use: Inactive", run.Screen);
                run.Do("tap Tier1Use", "wait 0.1");
                Assert.Contains("Tier1Use: Inactive", run.Screen);
                Assert.Equal(0, run.Static("UserData", "upgradeLevel_energy"));
                // A second Run on the same prefs file shows both tiers still owned: no tier 1
                // purchase, tier 3 offered, energy level 1 from Tier1Use, and coins still 2000.
                using (var again = new Run(run.Prefs))
                {
                    again.Do("tap ShopButton", "wait 1", "tap Tier1Use", "wait 0.1");
                    Assert.DoesNotContain("Buy tier 1", again.Screen);
                    Assert.Contains("Buy tier 3", again.Screen);
                    Assert.Equal(1, again.Static("UserData", "upgradeLevel_energy"));
                    Assert.Equal(2000, again.Static("UserData", "coins"));
                }
            }
        }

        [Fact]
        public void AchievementsListTheirTextsMarksAndPercentages()
        {
            using (var run = new Run())
            {
                run.Earn(6000);
                // Buying robot index 1 first gives the list an entry to mark and moves "Buy all
                // Robo" to 25%.
                run.Do("tap RobotsButton", "wait 1", "tap NextRobot", "tap BuyRobo", "tap RobotsBack", "wait 1", "tap AchievementsButton", "wait 1");
                var screen = run.Screen;
                Assert.Contains("Collect 500 Battery | 0%", screen);
                Assert.Contains("Collect 2000 Points", screen);
                Assert.DoesNotContain("AchivmentMark", screen);
                // Before the drag no mark is visible. After scrolling, achievement 26 shows its
                // mark and 27 does not.
                run.Do("drag AchievementList 0 60", "wait 1");
                screen = run.Screen;
                Assert.Contains("Buy all Robo | 25%", screen);
                Assert.Contains("Achievement26/AchivmentMark", screen);
                Assert.DoesNotContain("Achievement27/AchivmentMark", screen);
            }
        }

        [Fact]
        public void OptionsSetTheVolumeFromTheTouchMuteSaveTheDeviceAndReset()
        {
            using (var run = new Run())
            {
                run.Named();
                // A tap on MusicBar sets music to 50%, and Mute sets AudioListener.volume to 0.
                // Choosing the accelerometer writes deviceMode 1 to the prefs file.
                run.Do("tap OptionsButton", "wait 1", "tap MusicBar", "tap Mute", "tap DeviceAccelerometer", "wait 0.1");
                var screen = run.Screen;
                Assert.Contains("MusicMeter: 50%", screen);
                Assert.Contains("Mute: SoundOff", screen);
                Assert.Contains("options/DeviceMarker (on DeviceAccelerometer)", screen);
                Assert.Equal(0.5f, run.Static("UserData", "BGSVolume"));
                Assert.Equal(0f, run.Static("AudioListener", "volume"));
                Assert.Contains("\"deviceMode\": {\n    \"Kind\": \"int\",\n    \"Value\": \"1\"", File.ReadAllText(run.Prefs));
                // Dragging 60 left from 50% lowers BGSVolume to between 0.25 and 0.4.
                run.Do("drag MusicBar -60 0", "wait 0.1");
                Assert.InRange((float)run.Static("UserData", "BGSVolume"), 0.25f, 0.4f);
                Assert.DoesNotContain("MusicMeter: 50%", run.Screen);
                // A new Run from the saved prefs comes up muted, and unmuting there gives
                // SFXVolume 1.
                using (var again = new Run(run.Prefs))
                {
                    again.Do("tap OptionsButton", "wait 1");
                    Assert.Contains("Mute: SoundOff", again.Screen);
                    again.Do("tap Mute", "wait 0.1");
                    Assert.Contains("Mute: SoundOn", again.Screen);
                    Assert.Equal(1f, again.Static("UserData", "SFXVolume"));
                }
                // Back in the first Run, unmuting and then Reset returns to root with BGSVolume
                // and the listener volume at 1.
                run.Do("tap Mute", "tap Reset", "wait 1");
                Assert.Contains("panel: root", run.Screen);
                Assert.Equal(1f, run.Static("UserData", "BGSVolume"));
                Assert.Equal(1f, run.Static("AudioListener", "volume"));
            }
        }

        [Fact]
        public void FacebookLogInSharesRewardsOnceAndAnswersTheLeaderboard()
        {
            using (var run = new Run())
            {
                // Before login, the leaderboard panel shows only the waiting message.
                run.Do("tap FacebookButton", "wait 1", "tap LeaderboardsButton", "wait 1");
                Assert.Contains("Waiting for Facebook...", run.Screen);
                // The first login grants 5000 batteries. A second login grants nothing more, and
                // two posts are recorded in all.
                run.Do("tap LeaderboardsBack", "wait 1", "tap FacebookLogin", "wait 0.2");
                Assert.Equal(5000, run.Static("UserData", "coins"));
                run.Do("tap FacebookLogin", "wait 0.2", "tap LeaderboardsButton", "wait 1");
                Assert.Contains("panel: leaderboards", run.Screen);
                Assert.DoesNotContain("Waiting", run.Screen);
                Assert.Equal(5000, run.Static("UserData", "coins"));
                Assert.Equal(2, ((System.Collections.IList)run.Static("Prime31.Facebook", "Posts")).Count);
            }
        }

        [Fact]
        public void ShareButtonsOpenTheirEscapedAddresses()
        {
            using (var run = new Run())
            {
                // The text Do returns collects what each tap opens. Each address must be
                // form-escaped: spaces become plus signs, and punctuation and the nested link are
                // percent-encoded, with each address ending at a newline.
                var opened = run.Do("tap ShareButton", "wait 1", "tap Tweet", "tap TweetAgain", "tap FacebookShare");
                Assert.Contains("open https://twitter.com/intent/tweet?text=Hey%2C+I%60ve+just+finished+playing", opened);
                Assert.Contains("&url=https%3A%2F%2Ffanpage.example%2Ftrek-game\n", opened);
                Assert.Contains("open https://twitter.com/intent/tweet?text=Hey+I%60ve+just+play", opened);
                Assert.Contains("open https://www.facebook.com/dialog/feed?app_id=", opened);
                Assert.Contains("&link=http%3A%2F%2Ffanpage.example%2Fderby-game%2F&name=testing&redirect_uri=http%3A%2F%2Fwww.facebook.com\n", opened);
            }
        }

        [Fact]
        public void PlayRefusesLockedLevelsAndRobotsAndTheLevelListLoadsOpenLevels()
        {
            using (var run = new Run())
            {
                // Play2 before buying AquaGear answers with the shop hint, and Play1 refuses the
                // locked robot at index 1. Back at index 0, the robot lifts above y 5 within 0.5
                // s, and level 1 loads a second later.
                run.Do("tap RobotsButton", "wait 1", "tap Play2", "wait 0.1");
                Assert.Contains("Buy AquaGear", run.Screen);
                run.Do("tap NextRobot", "tap Play1", "wait 0.1");
                Assert.Contains("Character locked", run.Screen);
                run.Do("tap PreviousRobot", "tap Play1", "wait 0.5");
                Assert.True(((dynamic)run.Instance("MenuCharacters")).CharacterParent.position.y > 5);
                run.Do("wait 1");
                Assert.Contains("scene: level1", run.Screen);
            }
            using (var run = new Run())
            {
                // A saved level-2 unlock hides its lock on the levels panel. Tapping the locked
                // Level3 stays on the panel, while Level2 shows loading at 1.2 s and level 2 a
                // second later.
                run.SetStatic("UserData", "Level2unLocked", 1);
                run.Call("UserData", "Save");
                run.Do("tap PlayButton", "wait 1");
                Assert.DoesNotContain("levels/Level2Lock", run.Screen);
                Assert.Contains("levels/Level3Lock", run.Screen);
                run.Do("tap Level3", "wait 1");
                Assert.Contains("panel: levels", run.Screen);
                run.Do("tap Level2", "wait 1.2");
                Assert.Contains("panel: loading", run.Screen);
                run.Do("wait 1");
                Assert.Contains("scene: level2", run.Screen);
            }
        }

        [Fact]
        public void StaticLabelIsDrawnWhereItsObjectShows()
        {
            using (var run = new Run())
            {
                // The label must be drawn at 320,83 on the root panel and gone once the options
                // panel is open.
                Assert.Contains("\"Run, robot, run!\" at 320,83", run.Screen);
                run.Do("tap OptionsButton", "wait 1");
                Assert.DoesNotContain("Run, robot, run!", run.Screen);
            }
        }
    }
}
