/*
 * Checks the rules the plug-in rests on: how a food's stats classify it, which stat slots a
 * profile still needs, which foods fit a slot, what replaces a food that is due and exactly when
 * it is due. The Game helper builds items with Item, puts foods on the player with a set time left
 * with Seat, and runs frames.
 */
using Xunit;

namespace AutoNosh.Tests
{
    /// <summary>The food rules that the plug-in's behaviour rests on.</summary>
    public class RuleTests
    {
        [Fact]
        public void Classify_NeedsMoreThanTwiceTheOtherStats()
        {
            // A stat must be more than twice each of the others: 40 against 20 is exactly twice,
            // so the food is Balanced, while 40 against 19 beats 38 and the food counts as Health;
            // all zeros gives Balanced.
            Assert.Equal(FoodStatKind.Balanced, FoodProfiles.Classify(Game.Item("a", 40, 20, 0)));
            Assert.Equal(FoodStatKind.Health, FoodProfiles.Classify(Game.Item("b", 40, 19, 0)));
            Assert.Equal(FoodStatKind.Stamina, FoodProfiles.Classify(Game.Item("c", 19, 40, 0)));
            Assert.Equal(FoodStatKind.Eitr, FoodProfiles.Classify(Game.Item("d", 10, 10, 40)));
            Assert.Equal(FoodStatKind.Balanced, FoodProfiles.Classify(Game.Item("e", 10, 20, 40)));
            Assert.Equal(FoodStatKind.Balanced, FoodProfiles.Classify(Game.Item("f", 0, 0, 0)));
        }

        [Fact]
        public void RemainingNeeds_SpecificFoodsTakeTheirSlotsBeforeBalancedFoodTakesAnOpenOne()
        {
            var stew = Game.Item("Stew", 30, 30, 0);
            var jerky = Game.Item("Jerky", 40, 15, 0);
            // Jerky takes the health slot, the balanced Stew fills the open stamina slot, and only
            // eitr stays open; Stew gives no eitr, so under Eitr3 all three slots stay open.
            Assert.Equal(new[] { FoodStatKind.Eitr },
                FoodProfiles.RemainingNeeds(FoodProfile.Health1_Stamina1_Eitr1, new[] { stew, jerky }));
            Assert.Equal(new[] { FoodStatKind.Eitr, FoodStatKind.Eitr, FoodStatKind.Eitr },
                FoodProfiles.RemainingNeeds(FoodProfile.Eitr3, new[] { stew }));
        }

        [Fact]
        public void QualifiesFor_BalancedFoodCoversTheStatsItGives_SpecificFoodOnlyItsOwn()
        {
            var stew = Game.Item("Stew", 30, 30, 0);
            Assert.True(FoodProfiles.QualifiesFor(stew, FoodStatKind.Stamina));
            Assert.True(FoodProfiles.QualifiesFor(stew, FoodStatKind.Balanced));
            Assert.False(FoodProfiles.QualifiesFor(stew, FoodStatKind.Eitr));
            // Jerky gives 15 stamina but counts as a Health food, so it does not fit a stamina
            // slot.
            Assert.False(FoodProfiles.QualifiesFor(Game.Item("Jerky", 40, 15, 0), FoodStatKind.Stamina));
        }

        /// <summary>Three foods on the player, Jerky due; what replaces it.</summary>
        private static string ReplaceDueJerky(bool preferBetter, bool healthFoodInStock)
        {
            using var game = new Game();
            AutoNoshPlugin.PreferBetterSameTypeFood.Value = preferBetter;
            // One frame burns Jerky from 11 s to 10 s, under the default 20 percent, so it is due.
            game.Seat("Jerky", 40, 15, 0, timeLeft: 11);
            game.Seat("Bread", 20, 60, 0, timeLeft: 100);
            game.Seat("Mushroom", 10, 10, 40, timeLeft: 100);
            // Honey, with 50 stamina against 10 health, counts as a Stamina food, so it is only a
            // fallback for the health slot.
            game.Give("Honey", 10, 50, 0);
            if (healthFoodInStock)
            {
                game.Give("Fish", 45, 10, 0);
                game.Give("Jerky", 40, 15, 0);
            }
            return game.Run(1);
        }

        [Fact]
        public void NoneProfile_KeepsTheSameFoodThenItsStatTypeThenFallsBack()
        {
            Assert.Contains("eating Jerky", ReplaceDueJerky(false, true));
            // With PreferBetterSameTypeFood on, Fish (45 health) replaces Jerky (40).
            Assert.Contains("eating Fish", ReplaceDueJerky(true, true));
            Assert.Contains("AutoNosh: no Health food, eating next best: Honey", ReplaceDueJerky(false, false));
        }

        /// <summary>A full set whose Bread has the given seconds left of 100, and one Bread in stock.</summary>
        private static Game FullSetWithBreadAt(float breadLeft)
        {
            var game = new Game();
            game.Seat("Bread", 20, 60, 0, breadLeft);
            // Jerky and Mushroom are full at 1000 of 1000 s, so only Bread can become due.
            game.Seat("Jerky", 40, 15, 0, 1000, burn: 1000);
            game.Seat("Mushroom", 10, 10, 40, 1000, burn: 1000);
            game.Give("Bread", 20, 60, 0);
            return game;
        }

        [Fact]
        public void DueAtTheThreshold_AndNotBeforeTheGameLetsTheFoodBeEatenAgain()
        {
            using (var game = FullSetWithBreadAt(22))
            {
                // 22 s burns to 21 s, above 20 percent of 100, so nothing is eaten.
                Assert.Empty(game.Run(1));
                Assert.Contains("eating Bread", game.Run(1));
            }
            using (var game = FullSetWithBreadAt(52))
            {
                AutoNoshPlugin.EatThresholdPercent.Value = 80;
                // At 80 percent Bread is due from the start, yet nothing is eaten at 51 or 50 s
                // left; it is eaten at 49 s, once the game lets Bread be eaten again.
                Assert.Empty(game.Run(2));
                Assert.Contains("eating Bread", game.Run(1));
            }
        }
    }
}
