/*
 * Binds the plug-in's settings once, then on each frame handles the profile key, an idle pause and
 * automatic eating for the local player. Awake must run before Update because it fills the static
 * entries and the logger that Update and LogVerbose read. Update checks the key first, then notes
 * input, then returns early while the player has been idle past the limit, and only then hands the
 * player to FoodAutoEater.TryAutoEat. The entries are static, so one instance's Awake sets them
 * for all readers, and the tests change their values between frames.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace AutoNosh
{
    /// <summary>
    /// The GUID names the config file that the loader reads; the startup test writes
    /// BepInEx/config/AutoNosh.cfg for it.
    /// </summary>
    [BepInPlugin(PluginGuid, "AutoNosh", "1.0.0")]
    public class AutoNoshPlugin : BaseUnityPlugin
    {
        internal const string PluginGuid = "AutoNosh";

        /// <summary>
        /// Every entry is null until Awake runs, so reading one before that throws a
        /// NullReferenceException.
        /// </summary>
        internal static ConfigEntry<FoodProfile> FoodProfileConfig;
        internal static ConfigEntry<FallbackPriority> FallbackPriorityConfig;
        internal static ConfigEntry<float> EatThresholdPercent;
        internal static ConfigEntry<bool> PreferBetterSameTypeFood;
        internal static ConfigEntry<bool> ConsiderFeastDuration;
        internal static ConfigEntry<int> LowFoodWarningCount;
        internal static ConfigEntry<bool> NotifyEating;
        internal static ConfigEntry<bool> NotifyFallback;
        internal static ConfigEntry<bool> NotifyExpiring;
        internal static ConfigEntry<bool> NotifyNextFood;
        internal static ConfigEntry<bool> VerboseLogging;
        internal static ConfigEntry<KeyCode> ProfileSelectorKey;
        internal static ConfigEntry<float> AfkPauseSeconds;

        private static ManualLogSource _log;

        internal void Awake()
        {
            // The logger is kept in a static field so that the static LogVerbose can reach it.
            _log = Logger;
            // Each key is its field's name, so a config line such as FoodProfileConfig = Stamina3
            // sets this entry.
            FoodProfileConfig = Config.Bind("Food", nameof(FoodProfileConfig), FoodProfile.None,
                "Which foods to eat: None keeps the stat type of the food that ran out, Balanced the best all-round food, the rest a three-slot loadout.");
            FallbackPriorityConfig = Config.Bind("Food", nameof(FallbackPriorityConfig), FallbackPriority.HealthStaminaEitr,
                "Order in which stat types are tried when the profile's food is missing.");
            EatThresholdPercent = Config.Bind("Food", nameof(EatThresholdPercent), 20f,
                "A food is replaced once its time left is at or under this percent of its burn time.");
            PreferBetterSameTypeFood = Config.Bind("Food", nameof(PreferBetterSameTypeFood), false,
                "With the None profile, take the best food of the same type instead of the same food again.");
            ConsiderFeastDuration = Config.Bind("Food", nameof(ConsiderFeastDuration), false,
                "Multiply a food's score by its burn time, so longer-lasting food wins.");
            LowFoodWarningCount = Config.Bind("Notifications", nameof(LowFoodWarningCount), 5,
                "Warn when this many or fewer of the eaten food are left; zero or less turns the warning off.");
            NotifyEating = Config.Bind("Notifications", nameof(NotifyEating), true, "Show which food was eaten.");
            NotifyFallback = Config.Bind("Notifications", nameof(NotifyFallback), true,
                "Show when the profile's food is missing, or no food is left.");
            NotifyExpiring = Config.Bind("Notifications", nameof(NotifyExpiring), true, "Show when an active food runs low.");
            NotifyNextFood = Config.Bind("Notifications", nameof(NotifyNextFood), true,
                "Name the food that follows in the low-stock warning.");
            VerboseLogging = Config.Bind("Debug", nameof(VerboseLogging), false, "Write each auto-eat to the log.");
            ProfileSelectorKey = Config.Bind("Food", nameof(ProfileSelectorKey), KeyCode.F8,
                "Key that switches FoodProfileConfig to the next profile.");
            AfkPauseSeconds = Config.Bind("Food", nameof(AfkPauseSeconds), 300f,
                "Stop auto-eating after this many seconds without input; zero or less turns the pause off.");
        }

        internal void Update()
        {
            var player = Player.m_localPlayer;
            // The key is read before the idle check, so the profile still changes while eating is
            // paused. Starting from None, one press gives Balanced and the twelfth press gives
            // None again.
            if (Input.GetKeyDown(ProfileSelectorKey.Value))
            {
                FoodProfileConfig.Value = FoodProfiles.Next(FoodProfileConfig.Value);
                // With no local player the profile still changes; only the message is skipped.
                player?.Message(MessageHud.MessageType.Center, $"AutoNosh: profile {FoodProfileConfig.Value}");
            }

            // Any held key, including the profile key, counts as input, and it is noted before the
            // idle check, so input in this frame ends a pause at once. Idle time equal to the
            // limit already pauses.
            if (Input.anyKey)
                AfkTracker.NoteActivity();
            // A player who is away is not fed, so food is not used up while nobody plays.
            if (AfkPauseSeconds.Value > 0f && AfkTracker.IdleSeconds >= AfkPauseSeconds.Value)
                return;

            // Without a local player nothing is eaten, but the key and the idle tracking above
            // still run.
            if (player != null)
                FoodAutoEater.TryAutoEat(player);
        }

        /// <summary>
        /// The message is built by every caller but written only when VerboseLogging is on.
        /// </summary>
        internal static void LogVerbose(string message)
        {
            if (VerboseLogging.Value)
                _log.LogInfo(message);
        }
    }
}
