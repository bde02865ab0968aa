/*
 * Eats food from the inventory whenever a food slot is free or an active food's remaining time
 * falls to the configured threshold. TryAutoEat is the entry point: it warns about expiring foods,
 * keeps only the inventory foods that are eatable now, asks PickFood for one according to the
 * configured profile, consumes it and shows one combined on-screen message. PickFood dispatches to
 * three strategies. The None profile matches the type of the food that ran out, Balanced weighs
 * all stats equally, and loadout profiles fill open composition slots. The None and loadout
 * strategies fall back to the fallback-priority pick when nothing matches. The warned set and the
 * no-food flag persist between calls, so each warning shows once per episode.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AutoNosh
{
    internal static class FoodAutoEater
    {
        // Expiring warnings already shown for the current food set; ticks re-scan the same
        // objects while a food event is in progress, so the message must fire only once.
        private static readonly HashSet<Player.Food> WarnedExpiring = new HashSet<Player.Food>();

        /// <summary>
        /// Set when the no-food message is shown and cleared once candidates exist again, so that
        /// message appears once per shortage.
        /// </summary>
        private static bool _warnedNoFood;

        /// <summary>
        /// Meant to be called repeatedly; returns without eating when three foods are active and
        /// none is due, when nothing is eatable, or when consuming fails.
        /// </summary>
        internal static void TryAutoEat(Player player)
        {
            var activeFoods = player.GetFoods();

            // Forget warnings for food that is no longer active or no longer due, as a refreshed
            // food keeps its object; all objects when none are.
            WarnedExpiring.IntersectWith(activeFoods.Where(IsDueForReplacement));

            if (AutoNoshPlugin.NotifyExpiring.Value)
            {
                foreach (var active in activeFoods)
                {
                    if (IsDueForReplacement(active) && WarnedExpiring.Add(active))
                        player.Message(MessageHud.MessageType.Center, $"AutoNosh: {active.m_item.m_shared.m_name} is running low");
                }
            }

            // Fewer than three active foods means a slot is free, so eating is allowed even when
            // no active food is due.
            bool missingSlots = activeFoods.Count < 3;
            bool anyNeedReplacement = activeFoods.Any(IsDueForReplacement);
            if (!missingSlots && !anyNeedReplacement) return;

            // Candidates are consumables with any food stat, narrowed by CanEatNow so that an
            // active food that is not yet due is never chosen.
            var candidates = GetFoodCandidates(player)
                .Where(i => CanEatNow(activeFoods, i))
                .ToList();
            if (candidates.Count == 0)
            {
                if (AutoNoshPlugin.NotifyFallback.Value && !_warnedNoFood)
                {
                    _warnedNoFood = true;
                    player.Message(MessageHud.MessageType.Center, "AutoNosh: no food to eat");
                }
                return;
            }
            // Reset here so that a later shortage shows its warning again.
            _warnedNoFood = false;

            var profile = AutoNoshPlugin.FoodProfileConfig.Value;

            // The food that is about to be replaced: the active food closest to running out.
            var target = activeFoods
                .Where(IsDueForReplacement)
                .OrderBy(f => f.m_time)
                .FirstOrDefault()?.m_item;

            // target is null when a slot is free and nothing is due; the strategies then fill a
            // slot instead of replacing a specific food.
            var food = PickFood(profile, target, activeFoods.Select(f => f.m_item), candidates,
                out bool isNormalPick, out string missingFocusName);

            // A failed consume ends the call with no message and no log.
            if (!player.ConsumeItem(player.GetInventory(), food, false)) return;

            string eatenName = food.m_shared.m_name;
            string message = null;
            if (isNormalPick)
            {
                if (AutoNoshPlugin.NotifyEating.Value) message = $"AutoNosh: eating {eatenName}";
            }
            else if (AutoNoshPlugin.NotifyFallback.Value)
            {
                // The focus name is empty when a loadout had no open slot, which gives the generic
                // wording.
                string need = string.IsNullOrEmpty(missingFocusName) ? "matching food" : $"{missingFocusName} food";
                message = $"AutoNosh: no {need}, eating next best: {eatenName}";
            }

            // The low-stock note is appended even when the eating message is turned off; it then
            // stands alone after the prefix.
            string warning = BuildLowStockWarning(player, profile, food);
            if (warning != null)
                message = message == null ? $"AutoNosh: {warning}" : $"{message}\n{warning}";

            if (message != null)
                player.Message(MessageHud.MessageType.Center, message);
            AutoNoshPlugin.LogVerbose($"Auto-ate {eatenName} (profile {profile}, normal pick: {isNormalPick})");
        }

        #region Hierarchical food selection

        /// <summary>
        /// eatable must hold at least one item, because each branch ends in First. isNormalPick is
        /// false only when the chosen food did not match the stat the strategy was looking for.
        /// </summary>
        private static ItemDrop.ItemData PickFood(FoodProfile profile, ItemDrop.ItemData target,
            IEnumerable<ItemDrop.ItemData> activeItems, List<ItemDrop.ItemData> eatable,
            out bool isNormalPick, out string missingFocusName)
        {
            if (profile == FoodProfile.None)
                return PickForNoneProfile(target, eatable, out isNormalPick, out missingFocusName);

            if (profile == FoodProfile.Balanced)
            {
                isNormalPick = true;
                missingFocusName = "";
                // Equal weights mean the highest stat total wins, multiplied by burn time when
                // duration is considered.
                return eatable.OrderByDescending(i => ScoreCandidate(i, FoodProfiles.BalancedWeights)).First();
            }

            return PickForLoadout(profile, target, activeItems, eatable, out isNormalPick, out missingFocusName);
        }

        private static ItemDrop.ItemData PickForLoadout(FoodProfile profile, ItemDrop.ItemData target,
            IEnumerable<ItemDrop.ItemData> activeItems, List<ItemDrop.ItemData> eatable,
            out bool isNormalPick, out string missingFocusName)
        {
            // Foods that stay on the player: every active food except the one being replaced.
            IEnumerable<ItemDrop.ItemData> keptOthers = activeItems.Where(i => target == null || i.m_shared.m_name != target.m_shared.m_name);

            var order = FoodProfiles.GetFallbackOrder(AutoNoshPlugin.FallbackPriorityConfig.Value);
            // Duplicate slots collapse and the rest follow the fallback order. For example,
            // Health2_Stamina1 with nothing kept gives Health, Health, Stamina, and with a
            // stamina-first fallback order this becomes Stamina, Health.
            var needs = FoodProfiles.RemainingNeeds(profile, keptOthers).Distinct().OrderBy(k => Array.IndexOf(order, k)).ToList();

            // The first need that has any qualifying food decides; within it, the best scorer for
            // that stat wins.
            foreach (var kind in needs)
            {
                var fits = eatable.Where(i => FoodProfiles.QualifiesFor(i, kind)).ToList();
                if (fits.Count > 0)
                {
                    isNormalPick = true;
                    missingFocusName = "";
                    return fits.OrderByDescending(i => ScoreCandidate(i, FoodProfiles.WeightsForStat(kind))).First();
                }
            }

            isNormalPick = false;
            // Reports the highest-priority open slot as missing, or an empty name when the kept
            // foods already cover every slot.
            missingFocusName = needs.Count > 0 ? FoodProfiles.StatKindName(needs[0]) : "";
            return PickByFallbackPriority(eatable);
        }

        private static ItemDrop.ItemData PickForNoneProfile(ItemDrop.ItemData target, List<ItemDrop.ItemData> eatable,
            out bool isNormalPick, out string missingFocusName)
        {
            missingFocusName = "";

            // No food is running out, so a free slot is being filled and there is no type to
            // match.
            if (target == null)
            {
                isNormalPick = true;
                return PickByFallbackPriority(eatable);
            }

            // With this setting off, the exact same food is re-eaten when available, which
            // refreshes its slot.
            if (!AutoNoshPlugin.PreferBetterSameTypeFood.Value)
            {
                var same = eatable.FirstOrDefault(i => i.m_shared.m_name == target.m_shared.m_name);
                if (same != null)
                {
                    isNormalPick = true;
                    return same;
                }
            }

            // Same dominant stat type as the food that ran out.
            var dominant = FoodProfiles.Classify(target);
            // Classify uses the twice-as-large dominance rule. A balanced food that ran out is
            // therefore replaced by another balanced food, scored with equal weights.
            var sameType = eatable.Where(i => FoodProfiles.Classify(i) == dominant).ToList();
            if (sameType.Count > 0)
            {
                isNormalPick = true;
                return sameType.OrderByDescending(i => ScoreCandidate(i, FoodProfiles.WeightsForStat(dominant))).First();
            }

            isNormalPick = false;
            // Names the type that ran out, such as Health, for the fallback message.
            missingFocusName = FoodProfiles.StatKindName(dominant);
            return PickByFallbackPriority(eatable);
        }

        private static string BuildLowStockWarning(Player player, FoodProfile profile, ItemDrop.ItemData eaten)
        {
            int threshold = AutoNoshPlugin.LowFoodWarningCount.Value;
            // A threshold of zero or below turns the warning off.
            if (threshold <= 0) return null;

            var eatenName = eaten.m_shared.m_name;
            int remaining = player.GetInventory().CountItems(eatenName, -1, false);
            // With a threshold of 3, two left gives "name: 2 left", four left gives no warning,
            // and zero left gives the last-one wording.
            if (remaining > threshold) return null;

            string warning = remaining == 0
                ? $"that was your last {eatenName}"
                : $"{eatenName}: {remaining} left";
            if (!AutoNoshPlugin.NotifyNextFood.Value) return warning;

            // Preview which food would follow, judged as if the eaten one were not there.
            var afterActives = new HashSet<string>(player.GetFoods()
                .Select(f => f.m_item.m_shared.m_name).Where(n => n != eatenName));
            // Drops the eaten food and every other active food, roughly matching what the next
            // call could choose.
            var afterCandidates = GetFoodCandidates(player)
                .Where(i => i.m_shared.m_name != eatenName && !afterActives.Contains(i.m_shared.m_name))
                .ToList();

            if (afterCandidates.Count == 0)
                return $"{warning}, no other food to fall back on";

            // The eaten item is passed as target. The None profile therefore looks for its type,
            // and loadouts treat its slot as open, because its name is filtered out of the kept
            // foods.
            var next = PickFood(profile, eaten, player.GetFoods().Select(f => f.m_item), afterCandidates,
                out _, out _);
            return $"{warning}, then {next.m_shared.m_name}";
        }

        private static ItemDrop.ItemData PickByFallbackPriority(List<ItemDrop.ItemData> eatable)
        {
            // Stat types are tried in the configured order; the first type with any qualifying
            // food returns its best scorer for that stat.
            foreach (var kind in FoodProfiles.GetFallbackOrder(AutoNoshPlugin.FallbackPriorityConfig.Value))
            {
                var fits = eatable.Where(i => FoodProfiles.QualifiesFor(i, kind)).ToList();
                if (fits.Count > 0)
                    return fits.OrderByDescending(i => ScoreCandidate(i, FoodProfiles.WeightsForStat(kind))).First();
            }
            // Equal-weight pick, used when no food qualifies for any listed stat.
            return eatable.OrderByDescending(i => ScoreCandidate(i, FoodProfiles.BalancedWeights)).First();
        }

        private static float ScoreCandidate(ItemDrop.ItemData item, FoodWeights weights)
        {
            // With the duration setting on, the weighted stat sum is multiplied by burn time, so
            // long-lasting foods rank higher.
            return FoodProfiles.Score(item, weights, AutoNoshPlugin.ConsiderFeastDuration.Value);
        }

        #endregion

        private static List<ItemDrop.ItemData> GetFoodCandidates(Player player)
        {
            // Includes foods that are already active; callers filter further.
            return player.GetInventory().GetAllItemsOfType(ItemDrop.ItemData.ItemType.Consumable, false)
                .Where(IsFood)
                .ToList();
        }

        /// <summary>
        /// A food can be eaten when it refreshes its own nearly consumed slot,
        /// replaces another nearly consumed food, or fills a free slot.
        /// </summary>
        private static bool CanEatNow(List<Player.Food> activeFoods, ItemDrop.ItemData item)
        {
            // Re-eating the food type already on the slot refreshes its duration.
            foreach (var food in activeFoods)
            {
                // Matching is by shared name, so an active food is eatable only when its own slot
                // is due, never as a second copy.
                if (food.m_item.m_shared.m_name == item.m_shared.m_name)
                    return IsDueForReplacement(food);
            }

            // A new food type may take a nearly consumed slot or fill a free one.
            if (activeFoods.Any(IsDueForReplacement))
                return true;

            // Otherwise a new food type is eatable only when a slot is free.
            return activeFoods.Count < 3;
        }

        private static bool IsDueForReplacement(Player.Food food)
        {
            // A food the game will not let the player eat again is never due, whatever its
            // remaining time.
            if (!food.CanEatAgain()) return false;
            float burnTime = food.m_item.m_shared.m_foodBurnTime;
            // A burn time of zero or below counts as due, which also avoids dividing by zero.
            if (burnTime <= 0f) return true;
            // Compares remaining time as a fraction of the full duration. For example, a 1800 s
            // burn time with 300 s left gives 0.167, which is due under a 20 percent threshold.
            return food.m_time / burnTime <= AutoNoshPlugin.EatThresholdPercent.Value / 100f;
        }

        private static bool IsFood(ItemDrop.ItemData item)
        {
            var shared = item.m_shared;
            // Any positive health, stamina or eitr value makes an item count as food.
            return shared.m_food > 0f || shared.m_foodStamina > 0f || shared.m_foodEitr > 0f;
        }
    }
}
