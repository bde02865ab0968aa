// Stand-in for the game's types that AutoNosh calls: a player with three food slots, an inventory
// of item stacks and the on-screen message, which is printed. The host keeps the local player.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ItemDrop
{
    public class ItemData
    {
        public enum ItemType
        {
            Consumable
        }

        public class SharedData
        {
            public string m_name;
            public ItemType m_itemType;
            public float m_food;
            public float m_foodStamina;
            public float m_foodEitr;
            public float m_foodBurnTime;
        }

        public int m_stack;
        public SharedData m_shared = new SharedData();
    }
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> _items = new List<ItemDrop.ItemData>();

    public void AddItem(ItemDrop.ItemData item) => _items.Add(item);

    public bool RemoveOneItem(ItemDrop.ItemData item)
    {
        if (!_items.Contains(item) || item.m_stack < 1) return false;
        if (--item.m_stack == 0) _items.Remove(item);
        return true;
    }

    public List<ItemDrop.ItemData> GetAllItems() => _items;

    public List<ItemDrop.ItemData> GetAllItemsOfType(ItemDrop.ItemData.ItemType type, bool onlyEquipped)
        => _items.Where(i => i.m_shared.m_itemType == type).ToList();

    public int CountItems(string name, int quality, bool matchWorldLevel)
        => _items.Where(i => i.m_shared.m_name == name).Sum(i => i.m_stack);
}

public class MessageHud
{
    public enum MessageType
    {
        Center
    }
}

public class Player
{
    public class Food
    {
        public ItemDrop.ItemData m_item;
        /// <summary>Seconds left.</summary>
        public float m_time;

        /// <summary>The stand-in's own rule: a food may be eaten again once half its burn time is gone.</summary>
        public bool CanEatAgain() => m_time < m_item.m_shared.m_foodBurnTime / 2f;
    }

    public static Player m_localPlayer;

    private const int FoodSlots = 3;
    private readonly List<Food> _foods = new List<Food>();
    private readonly Inventory _inventory = new Inventory();

    public List<Food> GetFoods() => _foods;

    public Inventory GetInventory() => _inventory;

    public void Message(MessageHud.MessageType type, string msg) => Console.WriteLine($"[screen {Time.time:0}s] {msg}");

    /// <summary>
    /// Eats one of the stack: the same food starts its time over, else the food fills a free slot
    /// or replaces the food with least time left that may be eaten again. False when none applies.
    /// </summary>
    public bool ConsumeItem(Inventory inventory, ItemDrop.ItemData item, bool checkWorldLevel)
    {
        // The slot the food goes in: its own, else none while one is free, else the replaced food's.
        var old = _foods.FirstOrDefault(f => f.m_item.m_shared.m_name == item.m_shared.m_name)
            ?? (_foods.Count < FoodSlots ? null : _foods.Where(f => f.CanEatAgain()).OrderBy(f => f.m_time).FirstOrDefault());
        if (old == null ? _foods.Count >= FoodSlots : !old.CanEatAgain()) return false;
        if (!inventory.RemoveOneItem(item)) return false;

        // The same food keeps its Food object and starts its time over; another food gets a new one.
        if (old != null && old.m_item.m_shared.m_name == item.m_shared.m_name)
        {
            old.m_item = item;
            old.m_time = item.m_shared.m_foodBurnTime;
            return true;
        }
        var eaten = new Food { m_item = item, m_time = item.m_shared.m_foodBurnTime };
        if (old != null)
            _foods[_foods.IndexOf(old)] = eaten;
        else
            _foods.Add(eaten);
        return true;
    }

    /// <summary>Foods burn down as game time passes and drop off at zero.</summary>
    public void BurnFoods(float seconds)
    {
        foreach (var food in _foods) food.m_time -= seconds;
        _foods.RemoveAll(f => f.m_time <= 0f);
    }
}
