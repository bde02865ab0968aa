using System;
using System.Collections.Generic;

namespace AutoNosh
{
    /// <summary>
    /// The food loadouts the selector cycles through, in declaration order.
    /// </summary>
    internal enum FoodProfile
    {
        None,
        Balanced,
        Health3,
        Stamina3,
        Eitr3,
        Health2_Stamina1,
        Health2_Eitr1,
        Stamina2_Health1,
        Stamina2_Eitr1,
        Eitr2_Health1,
        Eitr2_Stamina1,
        Health1_Stamina1_Eitr1
    }

    internal enum FoodStatKind
    {
        Health,
        Stamina,
        Eitr,
        Balanced
    }

    /// <summary>
    /// The order in which stat types are tried when no composition slot can be filled.
    /// </summary>
    internal enum FallbackPriority
    {
        HealthStaminaEitr,
        HealthEitrStamina,
        StaminaHealthEitr,
        StaminaEitrHealth,
        EitrHealthStamina,
        EitrStaminaHealth
    }

    /// <summary>
    /// Per-stat multipliers used by Score; larger means that stat counts for more.
    /// </summary>
    internal readonly struct FoodWeights
    {
        internal readonly float Health;
        internal readonly float Stamina;
        internal readonly float Eitr;

        internal FoodWeights(float health, float stamina, float eitr)
        {
            Health = health;
            Stamina = stamina;
            Eitr = eitr;
        }
    }

    internal static class FoodProfiles
    {
        internal static readonly FoodWeights BalancedWeights = new FoodWeights(1f, 1f, 1f);

        /// <summary>
        /// The three selection slots of a profile; non-balanced slots are stat-specific
        /// and filled in priority order. Null for None and Balanced.
        /// </summary>
        internal static FoodStatKind[] GetComposition(FoodProfile profile)
        {
            // Each returned array is new, so callers may remove entries from it.
            switch (profile)
            {
                case FoodProfile.Health3: return new[] { FoodStatKind.Health, FoodStatKind.Health, FoodStatKind.Health };
                case FoodProfile.Stamina3: return new[] { FoodStatKind.Stamina, FoodStatKind.Stamina, FoodStatKind.Stamina };
                case FoodProfile.Eitr3: return new[] { FoodStatKind.Eitr, FoodStatKind.Eitr, FoodStatKind.Eitr };
                case FoodProfile.Health2_Stamina1: return new[] { FoodStatKind.Health, FoodStatKind.Health, FoodStatKind.Stamina };
                case FoodProfile.Health2_Eitr1: return new[] { FoodStatKind.Health, FoodStatKind.Health, FoodStatKind.Eitr };
                case FoodProfile.Stamina2_Health1: return new[] { FoodStatKind.Stamina, FoodStatKind.Stamina, FoodStatKind.Health };
                case FoodProfile.Stamina2_Eitr1: return new[] { FoodStatKind.Stamina, FoodStatKind.Stamina, FoodStatKind.Eitr };
                case FoodProfile.Eitr2_Health1: return new[] { FoodStatKind.Eitr, FoodStatKind.Eitr, FoodStatKind.Health };
                case FoodProfile.Eitr2_Stamina1: return new[] { FoodStatKind.Eitr, FoodStatKind.Eitr, FoodStatKind.Stamina };
                case FoodProfile.Health1_Stamina1_Eitr1: return new[] { FoodStatKind.Health, FoodStatKind.Stamina, FoodStatKind.Eitr };
                default: return null;
            }
        }

        /// <summary>
        /// The composition slots still unfilled by the foods that stay on the player.
        /// Slots are matched against specific foods first: a food of a slot's own stat
        /// type covers that slot before balanced foods may fill what remains.
        /// </summary>
        internal static List<FoodStatKind> RemainingNeeds(FoodProfile profile, IEnumerable<ItemDrop.ItemData> keptFoods)
        {
            // Throws for None and Balanced, whose composition is null; PickFood routes those
            // profiles elsewhere.
            var needs = new List<FoodStatKind>(GetComposition(profile));
            var balancedKept = new List<ItemDrop.ItemData>();

            foreach (var item in keptFoods)
            {
                var kind = Classify(item);
                if (kind == FoodStatKind.Balanced)
                    balancedKept.Add(item);
                else
                    needs.Remove(kind);
            }

            // A balanced food may cover any still-open slot of its spread.
            foreach (var item in balancedKept)
            {
                // Takes the first open slot in composition order that the balanced food provides.
                // Running after specific foods keeps balanced food from taking a slot a specific
                // food already fills.
                int slot = needs.FindIndex(k => QualifiesFor(item, k));
                if (slot >= 0)
                    needs.RemoveAt(slot);
            }

            return needs;
        }

        /// <summary>
        /// Scores a food for a weight vector. The nutrition score is the weighted sum
        /// of the stats; with duration, that sum is multiplied by the food's burn time.
        /// </summary>
        internal static float Score(ItemDrop.ItemData item, FoodWeights weights, bool considerDuration)
        {
            var shared = item.m_shared;
            float nutrition = shared.m_food * weights.Health
                + shared.m_foodStamina * weights.Stamina
                + shared.m_foodEitr * weights.Eitr;
            // E.g. health 50, stamina 20, eitr 0 with health weights gives 100 + 6 = 106; with an
            // 1800 burn time it becomes 190800, so duration outweighs stat gaps between foods.
            return considerDuration ? nutrition * shared.m_foodBurnTime : nutrition;
        }

        /// <summary>
        /// The next profile in the selector, wrapping around to None.
        /// </summary>
        internal static FoodProfile Next(FoodProfile current)
        {
            var values = (FoodProfile[])Enum.GetValues(typeof(FoodProfile));
            // The last declared value wraps to the first, so the cycle follows declaration order.
            int index = Array.IndexOf(values, current);
            return values[(index + 1) % values.Length];
        }

        /// <summary>
        /// Classifies a food by its dominant stat. Eitr dominates when it is more than twice
        /// both health and stamina; health when it is more than twice stamina; stamina when
        /// it is more than twice health. Everything else is balanced.
        /// </summary>
        internal static FoodStatKind Classify(ItemDrop.ItemData item)
        {
            var shared = item.m_shared;

            // Eitr is tested first, so a food high in eitr is never classed by its health or
            // stamina. E.g. 10/10/40 is Eitr.
            if (shared.m_food < shared.m_foodEitr / 2f && shared.m_foodStamina < shared.m_foodEitr / 2f)
                return FoodStatKind.Eitr;
            // Strictly more than twice: 40 health with 20 stamina is balanced, 40 with 15 is
            // health.
            if (shared.m_foodStamina < shared.m_food / 2f)
                return FoodStatKind.Health;
            if (shared.m_food < shared.m_foodStamina / 2f)
                return FoodStatKind.Stamina;

            // A food with no stats at all also lands here, since every comparison against zero
            // fails.
            return FoodStatKind.Balanced;
        }

        /// <summary>
        /// A food qualifies for a need when it is of that stat type, or is balanced
        /// and provides that stat.
        /// </summary>
        internal static bool QualifiesFor(ItemDrop.ItemData item, FoodStatKind kind)
        {
            var itemKind = Classify(item);
            // Asking for Balanced matches only balanced food; a specific food never qualifies for
            // another stat.
            if (itemKind == kind)
                return true;
            if (itemKind != FoodStatKind.Balanced)
                return false;

            var shared = item.m_shared;
            switch (kind)
            {
                case FoodStatKind.Health: return shared.m_food > 0f;
                case FoodStatKind.Stamina: return shared.m_foodStamina > 0f;
                case FoodStatKind.Eitr: return shared.m_foodEitr > 0f;
                default: return false;
            }
        }

        /// <summary>
        /// Stat emphasis for a need: the target stat is weighted above the others.
        /// </summary>
        internal static FoodWeights WeightsForStat(FoodStatKind kind)
        {
            switch (kind)
            {
                // E.g. 50 health, 20 stamina scores 50*0.3 + 20*2 = 55 for stamina.
                case FoodStatKind.Stamina: return new FoodWeights(0.3f, 2f, 0.3f);
                case FoodStatKind.Eitr: return new FoodWeights(0.2f, 0.2f, 2.5f);
                case FoodStatKind.Health: return new FoodWeights(2f, 0.3f, 0.3f);
                default: return BalancedWeights;
            }
        }

        /// <summary>
        /// Display name of a stat need, used in the on-screen messages.
        /// </summary>
        internal static string StatKindName(FoodStatKind kind)
        {
            switch (kind)
            {
                case FoodStatKind.Stamina: return "Stamina";
                case FoodStatKind.Eitr: return "Eitr";
                case FoodStatKind.Balanced: return "Balanced";
                // Health is also the name for any value not listed.
                default: return "Health";
            }
        }

        /// <summary>
        /// The order in which stat types are tried when picking a fallback food.
        /// Balanced is never part of the order, balanced food covers every need.
        /// </summary>
        internal static FoodStatKind[] GetFallbackOrder(FallbackPriority priority)
        {
            switch (priority)
            {
                case FallbackPriority.HealthStaminaEitr:
                    return new[] { FoodStatKind.Health, FoodStatKind.Stamina, FoodStatKind.Eitr };
                case FallbackPriority.HealthEitrStamina:
                    return new[] { FoodStatKind.Health, FoodStatKind.Eitr, FoodStatKind.Stamina };
                case FallbackPriority.StaminaHealthEitr:
                    return new[] { FoodStatKind.Stamina, FoodStatKind.Health, FoodStatKind.Eitr };
                case FallbackPriority.StaminaEitrHealth:
                    return new[] { FoodStatKind.Stamina, FoodStatKind.Eitr, FoodStatKind.Health };
                case FallbackPriority.EitrHealthStamina:
                    return new[] { FoodStatKind.Eitr, FoodStatKind.Health, FoodStatKind.Stamina };
                case FallbackPriority.EitrStaminaHealth:
                    return new[] { FoodStatKind.Eitr, FoodStatKind.Stamina, FoodStatKind.Health };
                default:
                    // Unknown settings fall back to the HealthStaminaEitr order.
                    return new[] { FoodStatKind.Health, FoodStatKind.Stamina, FoodStatKind.Eitr };
            }
        }
    }
}
