using System;
using System.IO;
using UnityEngine;
using Xunit;

// The plug-in and the eater keep static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutoNosh.Tests
{
    /// <summary>
    /// Runs the plug-in as the loader and the game do: Awake, then one-second frames that burn food
    /// down and call Update with a local player. What the plug-in prints is kept for the test.
    /// </summary>
    internal sealed class Game : IDisposable
    {
        private readonly TextWriter _console = Console.Out;
        private readonly StringWriter _output = new StringWriter();
        internal readonly AutoNoshPlugin Plugin = new AutoNoshPlugin();
        internal readonly Player Player = new Player();

        internal Game()
        {
            Console.SetOut(_output);
            Plugin.Awake();
            Player.m_localPlayer = Player;
            Time.time = 0f;
            AfkTracker.NoteActivity();
        }

        internal static ItemDrop.ItemData Item(string name, float health, float stamina, float eitr, float burn = 100f, int count = 1)
        {
            var item = new ItemDrop.ItemData { m_stack = count };
            (item.m_shared.m_name, item.m_shared.m_food, item.m_shared.m_foodStamina, item.m_shared.m_foodEitr) = (name, health, stamina, eitr);
            item.m_shared.m_foodBurnTime = burn;
            return item;
        }

        internal void Give(string name, float health, float stamina, float eitr, float burn = 100f, int count = 1)
            => Player.GetInventory().AddItem(Item(name, health, stamina, eitr, burn, count));

        /// <summary>Puts a food on the player as if eaten earlier, with the seconds it has left.</summary>
        internal void Seat(string name, float health, float stamina, float eitr, float timeLeft, float burn = 100f)
            => Player.GetFoods().Add(new Player.Food { m_item = Item(name, health, stamina, eitr, burn), m_time = timeLeft });

        /// <summary>Runs frames and returns what was printed during them.</summary>
        internal string Run(int frames)
        {
            _output.GetStringBuilder().Clear();
            for (int i = 0; i < frames; i++)
            {
                Time.time += 1f;
                Player.BurnFoods(1f);
                Plugin.Update();
            }
            return _output.ToString();
        }

        /// <summary>One frame with the key down.</summary>
        internal string Press(KeyCode key)
        {
            Input.KeyDownThisFrame = key;
            try { return Run(1); }
            finally { Input.KeyDownThisFrame = KeyCode.None; }
        }

        internal string[] FoodNames() => Array.ConvertAll(Player.GetFoods().ToArray(), f => f.m_item.m_shared.m_name);

        public void Dispose()
        {
            Console.SetOut(_console);
            Player.m_localPlayer = null;
        }
    }
}
