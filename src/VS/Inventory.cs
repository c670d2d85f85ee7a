/*
 * Stores items as stacks of a component type and a count, with each stack bounded by the type's
 * maxStackSize, and records added types in children. AddItem is the path every addition takes: it
 * reparents non-reference items, tops up a stack with room or creates new stacks, and splits
 * amounts too large for one stack. RemoveItem and RemoveAny take counts back out and drop emptied
 * stacks. Write and Read store counts and types in a stream, and Read rebuilds them through
 * AddItem.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using VS.Assets;
using VS.Serialization;

namespace VS
{
    /// <summary>
    /// A component type and its count; the default constructor gives a null type and zero.
    /// </summary>
    [System.Serializable]
    public class ItemStack
    {
        public ShipComponent type;
        public uint amount;
        public ItemStack() { type = null; amount = 0; }
        public ItemStack(ShipComponent type, uint amount) { this.type = type; this.amount = amount; }
    }

    [System.Serializable][@VSAsset]
    public class Inventory : ShipComponent, ISerializableCustom
    {
        public Inventory(){
            items = new List<ItemStack>();
        }
        public List<ItemStack> items;
        /// <summary>
        /// A null child is rejected; any other is added as a count of one through AddItem, which
        /// also reparents it and records it in children.
        /// </summary>
        public override bool AddChild(ShipComponent newChild)
        {
            if (newChild == null)
                return false;
            AddItem(newChild, 1);
            return true;
        }
        /// <summary>
        /// Takes one of the item out through RemoveItem, then drops its first entry from children;
        /// the result reports only whether it was in children.
        /// </summary>
        public override bool RemoveChild(ShipComponent child)
        {
            Debug.Log("Removing child from inventory");
            int i = children.IndexOf(child);
            RemoveItem(child);
            if (i >= 0)
            {
                children.RemoveAt(i);
                return true;
            }
            return false;
        }
        /// <summary>
        /// True only if a stack of that type still has a count above zero.
        /// </summary>
        public bool Contains(ShipComponent item)
        {
            for (int i = 0; i < items.Count; i++)
                if (item == items[i].type && items[i].amount > 0)
                    return true;
            return false;
        }
        public uint GetAmount(ShipComponent item)
        {
            // Sums every stack of the item.
            uint amount = 0;
            for (int i = 0; i < items.Count; i++)
                if (item == items[i].type)
                    amount += items[i].amount;
            return amount;
        }

        /// <summary>
        /// Returns the first stack of that type, full or not, or null.
        /// </summary>
        public ItemStack FindItem(ShipComponent item)
        {
            for (int i = 0; i < items.Count; i++)
                if (item == items[i].type)
                    return items[i];
            return null;
        }

        /// <summary>
        /// Only stacks below the type's maxStackSize qualify, so a type with maxStackSize 0 is
        /// never topped up here.
        /// </summary>
        public ItemStack FindAvailableItemStack(ShipComponent item)
        {
            for (int i = 0; i < items.Count; i++)
                if (item == items[i].type && items[i].amount < items[i].type.maxStackSize)
                    return items[i];
            return null;
        }

        /// <summary>
        /// Layout is an int32 stack count, then for each stack a uint32 amount followed by the
        /// type's own serialized form.
        /// </summary>
        public void Write(Stream stream)
        {
            BinaryWriter bw = new BinaryWriter(stream);
            bw.Write(items.Count);
            Debug.Log("Saving " + items.Count + " items.");
            for (int i = 0; i < items.Count; i++)
            {
                bw.Write(items[i].amount);
                items[i].type.Write(stream);
            }
        }
        public void Read(Stream stream)
        {
            BinaryReader br = new BinaryReader(stream);
            // Reads the layout Write produces; stacks go through AddItem, so current contents stay
            // and loaded amounts may merge into or split across stacks.
            int itemCount = br.ReadInt32();
            Debug.Log("loading " + itemCount + " items.");
            for (int i = 0; i < itemCount; i++)
            {
                uint amount = br.ReadUInt32();
                ShipComponent item = ShipComponent.ReadShipComponent(stream);
                AddItem(item, amount);
            }
        }

        public ItemStack[] FindItems<T>(List<T> items) where T : ShipComponent
        {
            return null;
        }

        /// <summary>
        /// Totals every listed type; a type listed twice is counted twice.
        /// </summary>
        public uint GetAmount<T>(List<T> items) where T : ShipComponent
        {
            uint count = 0;
            //necessary because ability to pass lists of other ShipComponent types
            for (int i = 0; i < items.Count; i++)
            {
                count += GetAmount(items[i]);
            }
            return count;
        }

        /// <summary>
        /// Removes the given amount from the first listed item that has enough in the inventory.
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public bool RemoveAny<T>(List<T> items, uint amount = 1) where T : ShipComponent
        {
            // Only the first stack of each listed type is checked, so with stacks of 3 and 3 of
            // one type an amount of 5 moves on to the next listed type.
            foreach (var item in items)
            {
                var stack = FindItem(item);
                if (stack != null && stack.amount >= amount)
                {
                    stack.amount -= amount;
                    // An emptied stack goes, as in RemoveItem, so FindItem finds the next one.
                    if (stack.amount <= 0)
                        this.items.Remove(stack);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Drains stacks of the type in list order; stacks of 4 and 10 losing 6 leave one stack of
        /// 8. When the total falls short, the consumed stacks stay removed and the result is false;
        /// an amount of 0 returns false unchanged.
        /// </summary>
        public bool RemoveItem(ShipComponent component, uint amount = 1)
        {
            Debug.Log("Removing " + amount + " " + component.name);
            while (amount > 0) {
                ItemStack found = items.Find(stack => { return stack.type == component; });
                if (found == null)
                    return false;
                if (found.amount < amount) {
                    amount -= found.amount;
                    items.Remove(found);
                }
                else {
                    found.amount -= amount;
                    if (found.amount <= 0)
                        items.Remove(found);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sums the type's mass times the count for each stack.
        /// </summary>
        public float GetMass()
        {
            float mass = 0;
            foreach(var stack in items) 
                mass += stack.type.mass * stack.amount;
            return mass;
        }

        public void AddItem(ShipComponent item, uint amount)
        {
            if (item == null)
                return;

            // The item is detached from any other parent before joining this inventory; a reference
            // type (ammo) is shared by every inventory that holds it and stays where it is.
            if (!referenceTypes.Contains(item.GetType())) {
                if (item.Parent != null && item.Parent != this) {
                    item.Parent.RemoveChild(item);
                }
                item.SetParent(this);
            }

            ItemStack existing = FindAvailableItemStack(item);
            // A stack with room is topped up only while the whole amount fits in it.
            if (existing != null && existing.amount + amount <= item.maxStackSize)
            {
                Debug.Log("EXISTING STACK: " + existing.type.name);
                existing.amount += amount;
                return;
            }
            else if (amount <= item.maxStackSize || item.maxStackSize <= 0)
            {
                ItemStack newStack = new ItemStack(item, amount);
                if (!referenceTypes.Contains(newStack.type.GetType()))
                {
                    ShipComponent copy = newStack.type;
                    newStack.type = copy;
                }
                items.Add(newStack);
                // children gets one entry per new stack, so the same type can appear there several
                // times.
                children.Add(newStack.type);
            }
            else
            {
                // Larger amounts are split into full stacks plus a remainder; adding 25 with a
                // limit of 10 makes stacks of 10, 10 and 5.
                while (amount > 0)
                {
                    uint currAmount = amount > item.maxStackSize ? item.maxStackSize : amount;
                    if (currAmount == 0)
                        currAmount = amount;
                    ItemStack newStack = new ItemStack(item, currAmount);
                    amount -= currAmount;
                    items.Add(newStack);
                    children.Add(item);
                }
            }
            Debug.Log("Added " + item.name + " to cargo. It now has " + items.Count + " items." );
        }
    }
}
