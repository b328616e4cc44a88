/*
 * Keeps a static table of display names and descriptions for each item type, estimates item gold
 * values, and drifts a pool of item objects along the water past the raft. Init fills the table,
 * publishes the instance in Singleton and calls resetFloatingItems, which clears the pool and runs
 * 200 one-second simulation steps so the water starts already populated. Each frame, Update
 * advances updateFloatingItems by the frame time. That method moves, bobs, disarms and destroys
 * tracked items, and when its countdown runs out it spawns a group through spawnNextFloatingItem.
 * Spawn and despawn positions come from BuildSystem.Singleton's minZ and maxZ, so that system must
 * exist before Init runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ItemSystem : ISystem
{
    /// <summary>
    /// Set by Init. Other systems reach the instance through it.
    /// </summary>
    public static ItemSystem Singleton;
    /// <summary>
    /// Random spawns pick from these. Each prefab needs an Item component, because
    /// spawnNextFloatingItem reads its type.
    /// </summary>
    public GameObject[] itemPrefabs;
    /// <summary>
    /// Static, so it outlives any one instance. Init fills it with Dictionary.Add, which throws if
    /// a key is already present.
    /// </summary>
    public static Dictionary<ItemType, ItemInfo> ItemInfos = new Dictionary<ItemType, ItemInfo>();

    /// <summary>
    /// Returns null for types Init never registered, such as Barrel, so callers must check the
    /// result.
    /// </summary>
    public static ItemInfo API_GetItemInfo(ItemType item)
    {
        if (ItemInfos.ContainsKey(item))
        {
            return ItemInfos[item];
        }

        return null;
    }

    /// <summary>
    /// Returns the estimated gold value for the given item..
    /// </summary>
    public int getGoldValue(ItemType t)
    {
        // The recipe is only used when no fixed price below matches, so fixed prices win even for
        // craftable types.
        CraftableDef df = CraftSystem.Singleton.findDefForItem(t);

        int val = 0;
        // Plank, Scrap and the raw foods are worth 4 each and Leaves 3. Cooked foods are worth 6.
        // Any other type is priced from its recipe, or at 15 if it has none.
        if (t == ItemType.Plank) val = 4;
        else if (t == ItemType.Leaves) val = 3;
        else if (t == ItemType.Scrap) val = 4;

        else if (t == ItemType.Potato || t == ItemType.CodFish || t == ItemType.TenchFish) val = 4;

        else if (t == ItemType.CookedPotato || t == ItemType.CookedCodFish || t == ItemType.CookedTenchFish) val = 6;

        else if (df != null)
        {
            // Sums count times value for each ingredient, recursing into crafted ingredients, and
            // assumes reqCnts and reqTypes have matching lengths. For example, a recipe of 2 Plank
            // and 1 Scrap gives 2*4 + 1*4 = 12.
            for (int i = 0; i < df.reqCnts.Length; i++)
            {
                val += df.reqCnts[i] * getGoldValue(df.reqTypes[i]);
            }
        }
        else
        {
            // Fallback for types with no fixed price and no recipe.
            val = 15;
        }

        return val;
    }

    /// <summary>
    /// Countdown in seconds to the next spawn group. It starts at 0, so the first update spawns a
    /// group at once.
    /// </summary>
    private float timeUntilNextItem;
    /// <summary>
    /// Drift for the current update, waterSpeed * waterDirection * dt, applied to every free item.
    /// </summary>
    private Vector3 cd;
    /// <summary>
    /// Accumulated simulated time. Its sine gives one bob offset shared by all items, so they rise
    /// and fall in phase.
    /// </summary>
    float simTime = 0;
    List<GameObject> floating = new List<GameObject>();
    /// <summary>
    /// Drift speed in units per second along waterDirection.
    /// </summary>
    float waterSpeed = 0.5f;
    /// <summary>
    /// Bob scale. It is halved when applied, so the height offset ranges over ±0.025.
    /// </summary>
    float objectWaveAmp = 0.05f;
    /// <summary>
    /// Height at which new items appear. Each item's myY then eases from here toward 0.
    /// </summary>
    float startUpOfs = -1;

    public override void Init()
    {
        ItemInfos.Add(ItemType.Cooker, new ItemInfo("Cooker", "Best way to cook your fishes and potatoes."));
        ItemInfos.Add(ItemType.WaterPurifier, new ItemInfo("Water Purifier", "Purify salt water from ocean to make it drinkable."));
        ItemInfos.Add(ItemType.Hammer, new ItemInfo("Hammer", "Use this to expand your raft, build walls, stairs and much more."));
        ItemInfos.Add(ItemType.Hook, new ItemInfo("Hook", "Use this to grab more items from ocean."));
        ItemInfos.Add(ItemType.Spear, new ItemInfo("Spear", "Use this to scare the shark."));
        ItemInfos.Add(ItemType.Axe, new ItemInfo("Axe", " Use this to destroy stuff."));
        ItemInfos.Add(ItemType.Rope, new ItemInfo("Rope", "Very useful when crafting other things."));
        ItemInfos.Add(ItemType.EmptyMug, new ItemInfo("Mug", "Fill it with water and use on the water purifier."));
        ItemInfos.Add(ItemType.FishingRod, new ItemInfo("Fishing Rod", "Use this to catch some fishes and eat them."));
        ItemInfos.Add(ItemType.Leaves, new ItemInfo("Leaves", "Use them to craft the rope."));
        ItemInfos.Add(ItemType.Plank, new ItemInfo("Plank", "Useful when building many things."));
        ItemInfos.Add(ItemType.SaltWaterMug, new ItemInfo("Salt water", "Use this on water purifier to get drinkable water."));
        ItemInfos.Add(ItemType.DrinkableWaterMug, new ItemInfo("Water", "Drink the water when you're thirsty."));
        ItemInfos.Add(ItemType.Potato, new ItemInfo("Potato", "Use this on cooker, plant this in seedbox or eat it raw."));
        ItemInfos.Add(ItemType.SeedPot, new ItemInfo("Seedbox", "Plant here some raw potatoes and let them grow."));
        ItemInfos.Add(ItemType.CookedPotato, new ItemInfo("Cooked potato", "Cooked potato is very good to eat."));
        ItemInfos.Add(ItemType.Scrap, new ItemInfo("Scrap", "Use this to craft mug and many other things."));
        ItemInfos.Add(ItemType.CookedCodFish, new ItemInfo("Cooked cod fish", "Cooked fish is very good to eat."));
        ItemInfos.Add(ItemType.CodFish, new ItemInfo("Cod fish", "Use this on cooker or eat it raw."));
        ItemInfos.Add(ItemType.CookedTenchFish, new ItemInfo("Cooked tench fish", "Cooked fish is very good to eat."));
        ItemInfos.Add(ItemType.TenchFish, new ItemInfo("Tench fish", "Use this on cooker or eat it raw."));
        ItemInfos.Add(ItemType.Seeds, new ItemInfo("Palm seeds", "Use them to plant a palm tree."));
        ItemInfos.Add(ItemType.PalmBox, new ItemInfo("Palmbox", "Plant palm seeds here so they can grow."));
        ItemInfos.Add(ItemType.Nails, new ItemInfo("Nails", "Useful when crafting more special things like furniture."));
        ItemInfos.Add(ItemType.Crowbar, new ItemInfo("Crowbar", "Might come in handy in many cases."));
        ItemInfos.Add(ItemType.Torch, new ItemInfo("Torch", "Good source of light, very useful at the night."));
        ItemInfos.Add(ItemType.StandingTorch, new ItemInfo("Standing Torch", "Good source of light, very useful at the night."));
        ItemInfos.Add(ItemType.Chest, new ItemInfo("Chest", "Best way to store your items on the raft."));
        ItemInfos.Add(ItemType.Table, new ItemInfo("Table", "Looks nice next to chair."));
        ItemInfos.Add(ItemType.Chair, new ItemInfo("Chair", "Looks nice next to table."));
        ItemInfos.Add(ItemType.Bench, new ItemInfo("Bench", "Looks nice next to table."));
        ItemInfos.Add(ItemType.Bed, new ItemInfo("Bed", "Sleep here to regenerate your health and pass some time."));
        Singleton = this;
        IsLoaded = true;
        // Runs after Singleton and IsLoaded are set, and fills the water with items before play
        // starts.
        resetFloatingItems();
    }

    /// <summary>
    /// Destroys every tracked item, then simulates 200 one-second steps. With spawn waits of 10 to
    /// 30 seconds, this fires several spawn groups and spreads items along the current instead of
    /// starting them all at the upstream edge.
    /// </summary>
    public void resetFloatingItems()
    {
        for (int i = 0; i < floating.Count; i++)
        {
            // Unity defers Destroy until the end of the frame, so the list is cleared explicitly
            // rather than left for the null checks in updateFloatingItems.
            UnityEngine.Object.Destroy(floating[i]);
            floating[i] = null;
        }
        floating.Clear();

        for (int i = 0; i < 200; i++)
        {
            updateFloatingItems(1.0f);
        }
    }

    /// <summary>
    /// Plank, Rope, Leaves and Scrap count as not useable. Every other type counts as useable,
    /// including types with no info entry.
    /// </summary>
    public static bool isItemUseable(ItemType t)
    {
        if (t == ItemType.Plank) return false;
        if (t == ItemType.Rope) return false;
        if (t == ItemType.Leaves) return false;
        if (t == ItemType.Scrap) return false;
        return true;
    }
    /// <summary>
    /// Items drift toward +Z. The despawn checks compare z directly against BuildSystem bounds, so
    /// they rely on this direction.
    /// </summary>
    Vector3 waterDirection = new Vector3(0, 0, 1);

    /// <summary>
    /// Draws a random prefab up to five times. Barrel and FloatingWoodenBox are kept with a 25%
    /// chance per draw, and any other type is kept at once. If all five draws are rejected, the
    /// last one drawn is still used, because proto keeps its value after the loop.
    /// </summary>
    public void spawnNextFloatingItem(float ofsAlong = 0, float ofsCross = 0)
    {
        GameObject proto = null;
        int maxTry = 5;
        while (maxTry > 0)
        {
            maxTry--;
            int prefabIndex = UnityEngine.Random.RandomRange(0, itemPrefabs.Length);
            proto = itemPrefabs[prefabIndex];
            if (proto.GetComponent<Item>().type == ItemType.Barrel)
            {
                if (UnityEngine.Random.Range(0, 100) < 25)
                {
                    break;
                }
            }
            else if (proto.GetComponent<Item>().type == ItemType.FloatingWoodenBox)
            {
                if (UnityEngine.Random.Range(0, 100) < 25)
                {
                    break;
                }
            }
            else
            {
                break;
            }
        }

        if (proto == null)
        {
            return;
        }

        // Horizontal axis across the current. For direction (0,0,1), crossing with up gives
        // (-1,0,0).
        Vector3 tt = Vector3.Cross(waterDirection, Vector3.up);
        tt.Normalize();
        float wdth = 10;
        // Sideways offset of up to 10 units either way, so items arrive across a 20-unit band.
        float alongOfs = UnityEngine.Random.RandomRange(-wdth, wdth);
        GameObject go = UnityEngine.Object.Instantiate(proto);
        // Start 10 units upstream of the raft's lowest z.
        float HorOfs = BuildSystem.Singleton.minZ - 10;
        // The position combines the upstream start, the sideways spread, startUpOfs below the
        // surface and the caller's offsets. For example, minZ 0, alongOfs 3 and no offsets give
        // (-3, -1, -10).
        go.transform.position = waterDirection * HorOfs + tt * alongOfs + startUpOfs * Vector3.up + waterDirection * ofsAlong + tt * ofsCross;
        // myY must match the spawn height, so the easing in updateFloatingItems starts from the
        // same depth.
        go.GetComponent<Item>().myY = startUpOfs;
        // Every item gets the same -90 X tilt and a random yaw.
        go.transform.rotation = Quaternion.Euler(-90, UnityEngine.Random.Range(0.0f, 360.0f), 0);

        floating.Add(go);
    }

    /// <summary>
    /// Stops tracking the object without destroying it, so the drift loop no longer moves or
    /// despawns it. Remove does nothing if the object is not in the list.
    /// </summary>
    public void removeItemFromList(GameObject g)
    {
        floating.Remove(g);
    }

    /// <summary>
    /// Walks the list by index so entries can be removed in place. Each RemoveAt is followed by
    /// i--, so the element that shifts down is not skipped.
    /// </summary>
    public void updateFloatingItems(float dt)
    {
        simTime += dt;
        cd = waterSpeed * waterDirection * dt;
        for (int i = 0; i < floating.Count; i++)
        {
            GameObject go = floating[i];
            // Objects destroyed elsewhere compare equal to null in Unity and are dropped here.
            if (go == null)
            {
                floating.RemoveAt(i);
                i--;
                continue;
            }

            Vector3 pp = go.transform.position;
            // Ten units past the raft's highest z, the collider is removed so the item can no
            // longer be hit or grabbed. The item keeps drifting until 50 units past, where it is
            // destroyed.
            if (pp.z > BuildSystem.Singleton.maxZ + 10)
            {
                if (go.GetComponent<Collider>() != null)
                {
                    Collider c = go.GetComponent<Collider>();
                    c.enabled = false;
                    UnityEngine.Object.Destroy(c);
                }
            }

            if (go.transform.position.z > BuildSystem.Singleton.maxZ + 50)
            {
                UnityEngine.Object.Destroy(go);
                floating.RemoveAt(i);
                i--;
                continue;
            }

            Item it = go.GetComponent<Item>();

            // Skipping here also skips drift and bob, leaving the position entirely to the owner.
            if (it.ownerNet != null)
            {
                //This item is controlled by somebody else!
                continue;
            }

            // Lerp clamps its factor to 1, so in the one-second prewarm steps myY jumps straight
            // to 0. At frame rate it eases up gradually.
            it.myY = Mathf.Lerp(it.myY, 0, dt);
            Vector3 pos = go.transform.position;
            float yAdd = Mathf.Sin(simTime);
            yAdd *= objectWaveAmp * 0.5f;
            pos.y = it.myY + yAdd;
            // A hooked item still bobs but does not drift with the current.
            if (it.attachedToHook == null)
            {
                pos += cd;
            }

            go.transform.position = pos;
        }

        timeUntilNextItem -= dt;

        if (timeUntilNextItem < 0)
        {
            // Five equally likely patterns spawn 2, 3, 4, 5 or 1 items. The extra items get small
            // offsets along and across the current, so a group arrives clustered.
            int spawnPattern = UnityEngine.Random.Range(0, 5);
            if (spawnPattern == 0)
            {
                spawnNextFloatingItem(UnityEngine.Random.Range(0.5f, 1.0f), UnityEngine.Random.Range(0.5f, 1.0f));
                spawnNextFloatingItem();
            }
            else if (spawnPattern == 1)
            {
                spawnNextFloatingItem(UnityEngine.Random.Range(0.2f, 1.0f), UnityEngine.Random.Range(0.2f, 1.0f));
                spawnNextFloatingItem(-UnityEngine.Random.Range(0.2f, 1.0f), -UnityEngine.Random.Range(0.2f, 1.0f));
                spawnNextFloatingItem();
            }
            else if (spawnPattern == 2)
            {
                spawnNextFloatingItem(UnityEngine.Random.Range(0.2f, 1.0f), UnityEngine.Random.Range(0.2f, 1.0f));
                spawnNextFloatingItem(-UnityEngine.Random.Range(0.2f, 1.0f), -UnityEngine.Random.Range(0.2f, 1.0f));
                spawnNextFloatingItem();
                spawnNextFloatingItem(UnityEngine.Random.Range(0.2f, 1.0f), -UnityEngine.Random.Range(0.2f, 1.0f));
            }
            else if (spawnPattern == 3)
            {
                spawnNextFloatingItem(UnityEngine.Random.Range(0.2f, 1.0f), UnityEngine.Random.Range(0.2f, 1.0f));
                spawnNextFloatingItem(-UnityEngine.Random.Range(0.2f, 1.0f), -UnityEngine.Random.Range(0.2f, 1.0f));
                spawnNextFloatingItem();
                spawnNextFloatingItem(UnityEngine.Random.Range(0.2f, 1.0f), -UnityEngine.Random.Range(0.2f, 1.0f));
                spawnNextFloatingItem(-UnityEngine.Random.Range(0.5f, 1.0f), UnityEngine.Random.Range(0.2f, 1.0f));
            }
            else
            {
                spawnNextFloatingItem();
            }

            // A raft with more than 30 build entries lowers the longest wait from 30 to 25
            // seconds.
            if (BuildSystem.Singleton != null && BuildSystem.Singleton.build.Count > 30)
            {
                timeUntilNextItem = UnityEngine.Random.Range(10.0f, 25.0f);
            }
            else
            {
                timeUntilNextItem = UnityEngine.Random.Range(10.0f, 30.0f);
            }
        }
    }

    public void Update()
    {
        updateFloatingItems(Time.deltaTime);
    }

}
