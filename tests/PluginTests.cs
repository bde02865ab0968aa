/*
 * Runs the plug-in from start to end through a Game helper that gives items, seats foods and runs
 * one-second frames, returning the screen and log text of those frames. The startup test shows
 * that making a Game reads the config file, so the other tests set values on the static entries
 * only after their Game exists. Each test checks one visible behaviour: which food is eaten and
 * when, the warnings, the profile key and the idle pause.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace AutoNosh.Tests
{
    /// <summary>The plug-in's behaviour, each run from Awake and Update.</summary>
    public class PluginTests
    {
        /// <summary>
        /// Counts non-overlapping occurrences through the split parts: "a b a" split on "a" gives
        /// three parts, so 2; text without the part gives 0.
        /// </summary>
        internal static int Count(string text, string part) => text.Split(part).Length - 1;

        [Fact]
        public void Start_AwakeReadsTheConfigFileAndUpdateEatsForTheLocalPlayer()
        {
            Directory.CreateDirectory("BepInEx/config");
            // The section headers and the # line are skipped by the reader; turning off the
            // low-stock warning leaves only the eating line to compare.
            File.WriteAllLines("BepInEx/config/AutoNosh.cfg", new[]
                { "[Food]", "# the loadout", "FoodProfileConfig = Stamina3", "[Notifications]", "LowFoodWarningCount = 0" });
            try
            {
                using var game = new Game();
                game.Give("Jerky", 40, 15, 0);
                game.Give("Bread", 20, 60, 0);
                // Under Stamina3, Bread with 60 stamina wins over Jerky with 15.
                Assert.Equal("[screen 1s] AutoNosh: eating Bread", game.Run(1).Trim());
            }
            finally
            {
                // Deleting the folder lets the tests that follow run on default settings.
                Directory.Delete("BepInEx", true);
            }
        }

        [Fact]
        public void FreeSlot_OneFoodIsEatenPerTick()
        {
            using var game = new Game();
            game.Give("Bread", 20, 60, 0, count: 9);
            game.Give("Jerky", 40, 15, 0, count: 9);
            Assert.Contains("AutoNosh: eating Jerky", game.Run(1));
            // After one frame only one slot is filled, even though two foods are in stock.
            Assert.Equal(new[] { "Jerky" }, game.FoodNames());
            Assert.Contains("AutoNosh: eating Bread", game.Run(1));
            // Only one of the nine Jerky was used.
            Assert.Equal(8, game.Player.GetInventory().CountItems("Jerky", -1, false));
        }

        [Fact]
        public void RunningLow_WarnsOnceAndTheSameFoodTakesItsSlotAgain()
        {
            using var game = new Game();
            game.Give("Jerky", 40, 15, 0, burn: 1000);
            game.Give("Bread", 20, 60, 0, count: 2);
            game.Give("Mushroom", 10, 10, 40, burn: 1000);
            game.Run(3);
            // Bread was eaten in frame 2 with 100 s; frames 4 to 81 only burn it down to 21 s, so
            // nothing is shown.
            Assert.Empty(game.Run(78));
            // In frame 82 Bread reaches 20 s, which is 20 percent of its 100 s, so it is warned
            // about and replaced by the last Bread.
            var refill = game.Run(1);
            Assert.Contains("AutoNosh: Bread is running low", refill);
            Assert.Contains("AutoNosh: eating Bread", refill);
            Assert.Equal(100f, game.Player.GetFoods()[1].m_time);
            // The refreshed Bread runs low again with no Bread left: warned again, once while it stays due.
            Assert.Equal(1, Count(game.Run(90), "Bread is running low"));
        }

        [Fact]
        public void Profile_FillsOpenStatSlotsInFallbackOrderWithTheBestFit()
        {
            using var game = new Game();
            // With StaminaHealthEitr the stamina slot is filled first, with Bread, and then the
            // two health slots take the best health foods, Fish (45) and then Jerky (40); the eitr
            // food Mushroom is never picked.
            AutoNoshPlugin.FoodProfileConfig.Value = FoodProfile.Health2_Stamina1;
            AutoNoshPlugin.FallbackPriorityConfig.Value = FallbackPriority.StaminaHealthEitr;
            game.Give("Jerky", 40, 15, 0, count: 9);
            game.Give("Fish", 45, 10, 0, count: 9);
            game.Give("Bread", 20, 60, 0, count: 9);
            game.Give("Mushroom", 10, 10, 40, count: 9);
            game.Run(3);
            Assert.Equal(new[] { "Bread", "Fish", "Jerky" }, game.FoodNames());
        }

        [Fact]
        public void Profile_BalancedTakesTheBestAllRoundFood_FeastDurationWeighsBurnTime()
        {
            string FirstMeal(bool considerDuration)
            {
                using var game = new Game();
                AutoNoshPlugin.FoodProfileConfig.Value = FoodProfile.Balanced;
                AutoNoshPlugin.ConsiderFeastDuration.Value = considerDuration;
                game.Give("Jerky", 40, 15, 0);
                game.Give("Bread", 20, 60, 0);
                game.Give("Mushroom", 10, 10, 40, burn: 300);
                game.Run(1);
                return game.FoodNames()[0];
            }

            Assert.Equal("Bread", FirstMeal(false));
            // Mushroom's longer burn time multiplies its score enough to beat Bread.
            Assert.Equal("Mushroom", FirstMeal(true));
        }

        [Fact]
        public void Profile_WithNoFittingFood_EatsTheNextBestByFallbackPriority()
        {
            using var game = new Game();
            AutoNoshPlugin.FoodProfileConfig.Value = FoodProfile.Eitr3;
            game.Give("Bread", 20, 60, 0, count: 9);
            game.Give("Jerky", 40, 15, 0, count: 9);
            // With no eitr food, the default HealthStaminaEitr order tries health next, so Jerky
            // is eaten.
            Assert.Contains("AutoNosh: no Eitr food, eating next best: Jerky", game.Run(1));
        }

        [Fact]
        public void NoFood_IsShownOncePerShortageAndAgainAfterFoodWasFound()
        {
            using var game = new Game();
            game.Give("Bread", 20, 60, 0);
            game.Run(1);
            // Bread is eaten in frame 1; in the five frames after it the shortage is reported only
            // once.
            Assert.Equal(1, Count(game.Run(5), "AutoNosh: no food to eat"));
            game.Give("Jerky", 40, 15, 0);
            var after = game.Run(5);
            Assert.Contains("eating Jerky", after);
            // After Jerky is found and eaten, the next shortage is reported again, once.
            Assert.Equal(1, Count(after, "AutoNosh: no food to eat"));
        }

        [Fact]
        public void LowStock_NamesTheNextFoodOrNone_AndZeroTurnsItOff()
        {
            using (var game = new Game())
            {
                game.Give("Jerky", 40, 15, 0, count: 9);
                game.Give("Bread", 20, 60, 0, count: 3);
                game.Give("Mushroom", 10, 10, 40);
                // 8 Jerky are left, more than the warning count of 5, so only the eating line
                // shows.
                Assert.Equal("[screen 1s] AutoNosh: eating Jerky", game.Run(1).Trim());
                // 2 Bread are left, at or under 5, so the warning also names the food that would
                // follow.
                Assert.Contains("AutoNosh: eating Bread\nBread: 2 left, then Mushroom", game.Run(1));
                Assert.Contains("that was your last Mushroom, no other food to fall back on", game.Run(1));
            }
            using (var game = new Game())
            {
                AutoNoshPlugin.LowFoodWarningCount.Value = 0;
                game.Give("Bread", 20, 60, 0);
                Assert.Equal("[screen 1s] AutoNosh: eating Bread", game.Run(1).Trim());
            }
        }

        [Fact]
        public void VerboseLog_WritesEachAutoEatWhenSwitchedOn()
        {
            using var game = new Game();
            game.Give("Bread", 20, 60, 0, count: 9);
            game.Give("Jerky", 40, 15, 0, count: 9);
            // Verbose logging is off by default, so the first meal writes no log line.
            Assert.DoesNotContain("Auto-ate", game.Run(1));
            AutoNoshPlugin.VerboseLogging.Value = true;
            Assert.Contains("[Info   :AutoNosh] Auto-ate Bread (profile None, normal pick: True)", game.Run(1));
        }

        [Fact]
        public void Selector_KeyCyclesTheProfileBackToNone_AndTheNextMealFollowsIt()
        {
            using var game = new Game();
            Assert.Contains("AutoNosh: profile Balanced", game.Press(KeyCode.F8));
            game.Press(KeyCode.F8);
            // W is not the selector key, so it leaves the profile unchanged.
            game.Press(KeyCode.W);
            game.Press(KeyCode.F8);
            Assert.Equal(FoodProfile.Stamina3, AutoNoshPlugin.FoodProfileConfig.Value);
            game.Give("Jerky", 40, 15, 0);
            game.Give("Bread", 20, 60, 0);
            Assert.Contains("eating Bread", game.Run(1));
            for (int i = 0; i < 8; i++)
                game.Press(KeyCode.F8);
            Assert.Contains("AutoNosh: profile None", game.Press(KeyCode.F8));
        }

        [Fact]
        public void AfkPause_NoEatingFromTheIdleLimitUntilInputComes()
        {
            using var game = new Game();
            AutoNoshPlugin.AfkPauseSeconds.Value = 10;
            game.Run(8);
            game.Give("Jerky", 40, 15, 0);
            game.Give("Bread", 20, 60, 0);
            // Jerky is eaten in frame 9, before ten idle seconds have passed.
            Assert.Contains("eating Jerky", game.Run(1));
            // From the idle limit on nothing is eaten, even though Bread is in stock.
            Assert.Empty(game.Run(5));
            // The W press counts as input, so Bread is eaten in that same frame.
            Assert.Contains("eating Bread", game.Press(KeyCode.W));
            game.Run(12);
            AutoNoshPlugin.AfkPauseSeconds.Value = 0;
            game.Give("Mushroom", 10, 10, 40);
            // A limit of zero turns the pause off, so Mushroom is eaten despite the twelve idle
            // frames before.
            Assert.Contains("eating Mushroom", game.Run(1));
        }
    }
}
