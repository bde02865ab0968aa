// Example host: does the loader's part (creates the plug-in, calls Awake) and the game's (a local
// player, one-second frames that burn food down and call Update), driven by a scenario on stdin.
using System;
using System.Globalization;
using System.Linq;
using AutoNosh;
using UnityEngine;

// Construction and Awake come first because Update reads the config entries that Awake binds.
var plugin = new AutoNoshPlugin();
plugin.Awake();
// Update finds the player only through Player.m_localPlayer, so the player is registered there.
var player = Player.m_localPlayer = new Player();

string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // Blank lines and lines starting with # are skipped and are not echoed.
    if (words.Length == 0 || words[0].StartsWith('#')) continue;
    Console.WriteLine($"> {line.Trim()}");
    // Words are parsed with the invariant culture, so "1.5" reads the same in every locale; a
    // missing word throws and ends the run.
    float Number(int index) => float.Parse(words[index], CultureInfo.InvariantCulture);
    switch (words[0])
    {
        case "give":
            // The word order is give NAME HEALTH STAMINA EITR BURN COUNT, so "give Bread 20 60 0
            // 100 3" adds a stack of 3 Bread; COUNT is parsed as a float and truncated.
            var item = new ItemDrop.ItemData { m_stack = (int)Number(6) };
            item.m_shared.m_name = words[1];
            item.m_shared.m_itemType = ItemDrop.ItemData.ItemType.Consumable;
            (item.m_shared.m_food, item.m_shared.m_foodStamina, item.m_shared.m_foodEitr) = (Number(2), Number(3), Number(4));
            item.m_shared.m_foodBurnTime = Number(5);
            player.GetInventory().AddItem(item);
            break;
        case "wait":
            for (int i = 0; i < (int)Number(1); i++)
                Frame();
            break;
        case "press":
            // The key counts as down for exactly one frame and is then cleared, so later frames
            // see no key press.
            Input.KeyDownThisFrame = Enum.Parse<KeyCode>(words[1], true);
            Frame();
            Input.KeyDownThisFrame = KeyCode.None;
            break;
        case "status":
            Console.WriteLine("  foods: " + string.Join(", ", player.GetFoods().Select(f => $"{f.m_item.m_shared.m_name} {f.m_time:0}s left")));
            Console.WriteLine("  inventory: " + string.Join(", ", player.GetInventory().GetAllItems().Select(i => $"{i.m_shared.m_name} x{i.m_stack}")));
            break;
        default:
            Console.WriteLine($"  unknown command; use give NAME HEALTH STAMINA EITR BURN_SECONDS COUNT, wait SECONDS, press KEY, status");
            break;
    }
}

void Frame()
{
    // Food burns down before Update runs, so the plug-in always sees time left that already
    // includes this second.
    Time.time += 1f;
    player.BurnFoods(1f);
    plugin.Update();
}
