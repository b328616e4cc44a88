/*
 * Keeps a table of crafting recipes and crafts items from it. Each recipe pairs one produced item
 * type with parallel arrays of required item types and counts. Init fills the table, so until it
 * runs the list is empty and every lookup reports "not craftable". canCraft and craft_item both
 * find the recipe through findDefForItem and ask InventorySystem.canBuy whether the player holds
 * enough. craft_item then calls takeFunds, adds one of the produced item, shows a notification and
 * reports an achievement. The static helper turns enum names into spaced text for that
 * notification.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Facebook.Unity;
using UnityEngine;

public class CraftSystem : ISystem
{
    /// <summary>
    /// Assigned in Init; null before the first Init call.
    /// </summary>
    public static CraftSystem Singleton;
    
    /// <summary>
    /// Recipe table. In each entry, reqCnts[i] is the amount needed of reqTypes[i], so both arrays
    /// must have the same length and order.
    /// </summary>
    public  List<CraftableDef> defs = new List<CraftableDef>();
    
    public CraftSystem()
    {

    }

    /// <summary>
    /// Has no side effects. It returns true only when a recipe exists and the inventory reports it
    /// can pay for it. craft_item repeats both checks before it changes anything.
    /// </summary>
    public bool canCraft(ItemType t)
    {
        CraftableDef def = this.findDefForItem(t);
        if (def == null)
        {
            return false;
        }

        if (!InventorySystem.Singleton.canBuy(def))
            return false;

        return true;
    }
    
    /// <summary>
    /// Linear scan in insertion order, so if a type appears twice the earlier entry wins. Returns
    /// null for a type with no recipe.
    /// </summary>
    public CraftableDef findDefForItem(ItemType t)
    {
        for (int i = 0; i < this.defs.Count; i++)
            if (this.defs[i].createdType == t)
                return this.defs[i];

        return null;
    }
    
    /// <summary>
    /// Appends every recipe on each call. A second call would double the list, though lookups would
    /// still return the first copy.
    /// </summary>
    public override void Init()
    {
        Singleton = this;
        IsLoaded = true;


        //item do they can craft
        {
            //rope
            CraftableDef newOne = new CraftableDef();
            // For example, two Leaves are consumed to make one Rope.
            newOne.createdType = ItemType.Rope;
            newOne.reqTypes = new[] {ItemType.Leaves};
            newOne.reqCnts = new[] {2};
            defs.Add(newOne);
        }

        {
            CraftableDef newOne = new CraftableDef();
            newOne.createdType = ItemType.EmptyMug;
            newOne.reqTypes = new[] {ItemType.Scrap};
            newOne.reqCnts = new[] {2};
            defs.Add(newOne);
        }

        {
            CraftableDef newOne = new CraftableDef();
            newOne.createdType = ItemType.FishingRod;
            newOne.reqTypes = new[] {ItemType.Rope, ItemType.Plank, ItemType.Scrap};
            newOne.reqCnts = new[] {2, 2, 1};
            defs.Add(newOne);
        }

        {
            CraftableDef newOne = new CraftableDef();
            newOne.createdType = ItemType.WaterPurifier;
            newOne.reqTypes = new[] {ItemType.Rope, ItemType.Plank, ItemType.Scrap};
            newOne.reqCnts = new[] {1, 1, 3};
            defs.Add(newOne);
        }

        {
            CraftableDef newOne = new CraftableDef();
            newOne.createdType = ItemType.Cooker;
            newOne.reqTypes = new[] {ItemType.Rope, ItemType.Plank, ItemType.Scrap};
            newOne.reqCnts = new[] {1, 2, 4};
            defs.Add(newOne);
        }

        {
            CraftableDef newOne = new CraftableDef();
            newOne.createdType = ItemType.Axe;
            newOne.reqTypes = new[] {ItemType.Rope, ItemType.Plank, ItemType.Scrap};
            newOne.reqCnts = new[] {2, 2, 4};
            defs.Add(newOne);
        }
        
        {
            CraftableDef newOne = new CraftableDef();
            newOne.createdType = ItemType.SeedPot;
            newOne.reqTypes = new[] {ItemType.Rope, ItemType.Plank, ItemType.Scrap};
            newOne.reqCnts = new[] {1, 4, 1};
            defs.Add(newOne);
        }
        
        {
            CraftableDef newOne = new CraftableDef();
            newOne.createdType = ItemType.Hook;
            newOne.reqTypes = new[] {ItemType.Rope, ItemType.Plank, ItemType.Scrap};
            newOne.reqCnts = new[] {2, 1, 2};
            defs.Add(newOne);
        }
        
        {
            CraftableDef newOne = new CraftableDef();
            newOne.createdType = ItemType.Spear;
            newOne.reqTypes = new[] {ItemType.Rope, ItemType.Plank, ItemType.Scrap};
            newOne.reqCnts = new[] {1, 3, 3};
            defs.Add(newOne);
        }
        
        {
            CraftableDef newOne = new CraftableDef();
            newOne.createdType = ItemType.Hammer;
            newOne.reqTypes = new[] {ItemType.Rope, ItemType.Plank, ItemType.Scrap};
            newOne.reqCnts = new[] {2, 2, 2};
            defs.Add(newOne);
        }
        
        {
            CraftableDef newOne = new CraftableDef();
            newOne.createdType = ItemType.PalmBox;
            newOne.reqTypes = new[] {ItemType.Rope, ItemType.Plank, ItemType.Scrap};
            newOne.reqCnts = new[] {2, 8, 2};
            defs.Add(newOne);
        }
        
        
        {
            CraftableDef newOne = new CraftableDef();
            newOne.createdType = ItemType.Crowbar;
            newOne.reqTypes = new[] {ItemType.Rope, ItemType.Plank, ItemType.Scrap};
            newOne.reqCnts = new[] {1, 1, 8};
            defs.Add(newOne);
        }
        
        
        {
            CraftableDef newOne = new CraftableDef();
            // Two Scrap make one Nails. The building items below (Table, Chair, Bench,
            // StandingTorch, Chest, Bed) require Nails.
            newOne.createdType = ItemType.Nails;
            newOne.reqTypes = new[] {ItemType.Scrap};
            newOne.reqCnts = new[] {2};
            defs.Add(newOne);
        }


        //building items
        {
            CraftableDef newOne = new CraftableDef();
            newOne.createdType = ItemType.Torch;
            // Torch is the only building item without Nails: two Rope and eight Plank.
            newOne.reqTypes = new[] {ItemType.Rope, ItemType.Plank};
            newOne.reqCnts = new[] {2, 8};
            defs.Add(newOne);
        }

        {
            CraftableDef newOne = new CraftableDef();
            newOne.createdType = ItemType.Table;
            newOne.reqTypes = new[] {ItemType.Rope, ItemType.Plank, ItemType.Nails};
            newOne.reqCnts = new[] {1, 20, 8};
            defs.Add(newOne);
        }

        {
            CraftableDef newOne = new CraftableDef();
            newOne.createdType = ItemType.Chair;
            newOne.reqTypes = new[] {ItemType.Rope, ItemType.Plank, ItemType.Nails};
            newOne.reqCnts = new[] {1,10, 4};
            defs.Add(newOne);
        }

        {
            CraftableDef newOne = new CraftableDef();
            newOne.createdType = ItemType.Bench;
            newOne.reqTypes = new[] {ItemType.Rope, ItemType.Plank, ItemType.Nails};
            newOne.reqCnts = new[] {1, 10, 4};
            defs.Add(newOne);
        }
        {
            CraftableDef newOne = new CraftableDef();
            newOne.createdType = ItemType.StandingTorch;
            newOne.reqTypes = new[] {ItemType.Rope, ItemType.Plank, ItemType.Nails, ItemType.Scrap};
            newOne.reqCnts = new[] {1, 8, 3, 4};
            defs.Add(newOne);
        }
        {
            CraftableDef newOne = new CraftableDef();
            newOne.createdType = ItemType.Chest;
            newOne.reqTypes = new[] {ItemType.Rope, ItemType.Plank, ItemType.Nails, ItemType.Scrap};
            newOne.reqCnts = new[] {1, 8, 4, 4};
            defs.Add(newOne);
        }
        {
            CraftableDef newOne = new CraftableDef();
            newOne.createdType = ItemType.Bed;
            newOne.reqTypes = new[] {ItemType.Rope, ItemType.Plank, ItemType.Nails};
            newOne.reqCnts = new[] {2, 16, 8};
            defs.Add(newOne);
        }
    }


    /// <summary>
    /// Inserts a space at each zero-width match of three alternatives. The first is between an
    /// uppercase letter and an uppercase-then-lowercase pair. The second is before any uppercase
    /// letter that follows a non-uppercase character. The third is between a letter and a
    /// non-letter. For example, "WaterPurifier" matches only between 'r' and 'P' and gives "Water
    /// Purifier". No space is added at the start, because every lookbehind needs a preceding
    /// character.
    /// </summary>
    public static string HELPER_FormatFixEnumStringToSpaced(string stringToFix)
    {
        var r = new Regex(@"
                (?<=[A-Z])(?=[A-Z][a-z]) |
                 (?<=[^A-Z])(?=[A-Z]) |
                 (?<=[A-Za-z])(?=[^A-Za-z])", RegexOptions.IgnorePatternWhitespace);

        // Replace puts " " at each zero-width position, so no original characters are removed.
        string fixedString = r.Replace(stringToFix, " ");
        return fixedString;

    }

    /// <summary>
    /// Checks run in a fixed order: recipe lookup, affordability, ingredient removal, then adding
    /// one produced item. Each failure shows a notification and returns false before any inventory
    /// change.
    /// </summary>
    public bool craft_item(ItemType t)
    {
        CraftableDef def = this.findDefForItem(t);
        if (def == null)
        {
            UIGamePlayMain.Singleton.API_ShowNotification("Item type: " + t + " is not craftable.");
            return false;
        }

        if (!InventorySystem.Singleton.canBuy(def))
        {
            // Text from InventorySystem describing what the recipe needs, appended to the failure
            // message.
            string needString = InventorySystem.Singleton.formatNeedString(def);
            UIGamePlayMain.Singleton.API_ShowNotification("Can't affod to craft: " + t + ". " +needString);
            return false;
        }

        // Ingredients are removed only after canBuy succeeded, so this path runs only with enough
        // items present.
        InventorySystem.Singleton.takeFunds(def);
        InventorySystem.Singleton.addItem(def.createdType, 1);

        UIGamePlayMain.Singleton.API_ShowNotification("Successfully crafted " + HELPER_FormatFixEnumStringToSpaced(def.createdType.ToString())+". You can find it in your Inventory.");
        // Called on every successful craft, not only the first.
        ScoreSystem.ReportFinishedAchievment(GameAchievment.CraftYourFirstItem);
        return true;
    }

    /// <summary>
    /// Empty per-frame hook.
    /// </summary>
    public void Update()
    {
    }
}
