/*
 * Checks how loot behaves on the water and how it is caught. Loot found with FindObjectsOfType
 * drifts with the current and is picked up near the player. It is removed far downstream and
 * respawned upstream, and barrels and boxes are opened for random contents. The hook and fishing
 * rod are driven by holding USE. PlayerSystem.hookState is read through the host to tell when a
 * throw has landed or come back. FramesUntil polls in steps of 5 frames, so its budgets are frame
 * counts rounded up to a multiple of 5.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Issue 5: floating loot, the hook and the fishing rod.
public class HookLootFishingTests : GameTest
{
    /// <summary>
    /// Every Item in the scene, so the list includes carried-over and freshly spawned loot alike.
    /// </summary>
    static List<Item> Floating() => Object.FindObjectsOfType<Item>().ToList();

    // A floating plank, scrap or leaves still upstream of the raft (it keeps its collider there).
    static Item Upstream() => Floating().First(i => i.type != ItemType.Barrel && i.type != ItemType.FloatingWoodenBox && i.GetComponent<Collider>() != null);

    /// <summary>
    /// Read on every use, so checks always use the player's current spot.
    /// </summary>
    static Vector3 PlayerPos => PlayerMovement.Singleton.transform.position;

    string HookState => Get("PlayerSystem.hookState");

    /// <summary>
    /// The hook's position as printed by get, in x,y,z form, parsed by GetV.
    /// </summary>
    Vector3 HookPos => GetV("PlayerSystem.activeHook.transform.position");

    Vector3 GetV(string path)
    {
        float[] v = Get(path).Split(',').Select(float.Parse).ToArray();
        return new Vector3(v[0], v[1], v[2]);
    }

    void FramesUntil(System.Func<bool> done, int max)
    {
        // Checks the condition before each 5-frame step and fails once n reaches max. A condition
        // already true costs no frames.
        for (int n = 0; !done(); n += 5)
        {
            Assert.True(n < max, "timed out");
            Frames(5);
        }
    }

    /// <summary>
    /// Clips played on the player's effects source, in order; the last one is the newest sound.
    /// </summary>
    static List<AudioClip> Played => SoundSystem.Singleton.AudioSource_PlayerFX.StubPlayed;

    [Fact]
    public void LootDriftsComesInReachIsPickedUpAndFarItemsGo()
    {
        NewMap();
        var first = new HashSet<Item>(Floating());
        Item item = Upstream();
        ItemType t = item.type;
        Vector3 p0 = item.transform.position;
        Frames(60);
        // One second of drift moves an item only along z, by about 0.5, and leaves x unchanged.
        Assert.Equal(p0.x, item.transform.position.x, 3);
        Assert.InRange(item.transform.position.z - p0.z, 0.45f, 0.55f);

        // within reach of the player: into the inventory, the pickup sound
        item.transform.position = new Vector3(PlayerPos.x + 0.1f, 0, PlayerPos.z);
        // An item 0.1 from the player is picked up on the next frame. A destroyed Unity object
        // compares equal to null, and one of its type lands in the inventory with the pickup
        // sound.
        Frames(1);
        Assert.True(item == null);
        Assert.Equal(1, Count(t));
        Assert.Equal("SoundPickupItem", Played.Last().name);

        // far down the current it is removed; new ones keep coming from upstream
        Item far = Floating().First(i => i.transform.position.z < BuildSystem.Singleton.maxZ + 49);
        // An item moved to maxZ + 50.1 is destroyed on the next frame. The one chosen must start
        // short of maxZ + 49 so the move really crosses that line.
        far.transform.position = new Vector3(0, 0, BuildSystem.Singleton.maxZ + 50.1f);
        Frames(1);
        Assert.True(far == null);
        // Waits up to 31 seconds of frames for an item not in the first snapshot. It must appear
        // more than 8 units before minZ, which is upstream, since drift runs toward +z.
        FramesUntil(() => Floating().Any(i => !first.Contains(i)), 31 * 60);
        Item fresh = Floating().First(i => !first.Contains(i));
        Assert.True(fresh.transform.position.z < BuildSystem.Singleton.minZ - 8);
        AssertNoException();
    }

    [Fact]
    public void BarrelsAndBoxesGiveAMixAndRarelyGold()
    {
        NewMap();
        int gold = DataSystem.API_GetGold();
        GameObject[] pfbs = ItemSystem.Singleton.itemPrefabs;
        var boxes = new List<GameObject>();
        foreach (ItemType t in new[] { ItemType.Barrel, ItemType.FloatingWoodenBox })
        {
            GameObject pfb = pfbs.First(p => p.GetComponent<Item>().type == t);
            // 150 of each container, 300 in all, are placed on the player and all opened on the
            // next frame. At 1 or 2 planks each, the total falls between 300 and 600. Each of the
            // five other types turns up at least once, and the gold found stays between 0 and 8.
            for (int n = 0; n < 150; n++)
            {
                boxes.Add(Object.Instantiate(pfb));
                boxes.Last().transform.position = new Vector3(PlayerPos.x, 0, PlayerPos.z);
            }
        }
        Frames(1);
        Assert.All(boxes, b => Assert.True(b == null));
        Assert.InRange(Count(ItemType.Plank), 300, 600); // every one gives 1 or 2 planks
        foreach (ItemType t in new[] { ItemType.Scrap, ItemType.Leaves, ItemType.Potato, ItemType.Rope, ItemType.Seeds })
        {
            Assert.True(Count(t) > 0, t + " never found");
        }
        Assert.InRange(DataSystem.API_GetGold() - gold, 0, 8);
        AssertNoException();
    }

    [Fact]
    public void HookFliesFartherTheLongerTheHoldAndPullsBackItsCatch()
    {
        NewMap();
        Assert.Equal(ItemType.Hook, PlayerSystem.Singleton.getActiveItem());
        // The hook is in hand after a new map. Holding USE for 6 frames fills the charge circle to
        // 0.1, so a full charge takes 60 frames.
        Use(6);
        Assert.Equal(0.1f, UIGamePlayMain.Singleton.FracCircle.fillAmount, 2);
        Assert.Equal("FlyingToTarget", HookState);
        FramesUntil(() => HookState == "AtTarget", 300);
        Vector3 near = HookPos;
        Assert.True(near.y < 0 && near.y > -0.5f, "the hook lands on the water");

        // an item by the hook comes back with it, into the inventory
        Item item = Upstream();
        ItemType t = item.type;
        // An item placed just beside the landed hook is caught when USE pulls the hook back. The
        // charge circle resets to 0, and the rope sound plays.
        item.transform.position = near + new Vector3(0.2f, 0.05f, 0.1f);
        Frames(1);
        Use(1);
        Assert.Equal(0f, UIGamePlayMain.Singleton.FracCircle.fillAmount);
        Assert.Equal("SoundRope", Played.Last().name);
        Frames(10);
        Assert.True(item.attachedToHook != null, "caught");
        // The caught item follows the hook to within 0.01 until it reaches the hand, where it is
        // destroyed and counted once.
        Assert.True(Vector3.Distance(HookPos, item.transform.position) < 0.01f, "travels with the hook");
        FramesUntil(() => HookState == "InHand", 600);
        Assert.True(item == null);
        Assert.Equal(1, Count(t));

        // a full hold throws farther; pulled back empty, the earlier catch is not counted again
        Use(70);
        Assert.Equal(1f, UIGamePlayMain.Singleton.FracCircle.fillAmount);
        FramesUntil(() => HookState == "AtTarget", 300);
        Assert.True(HookPos.z > near.z + 1, "farther: " + HookPos.z + " vs " + near.z);
        Use(1);
        FramesUntil(() => HookState == "InHand", 900);
        Assert.Equal(1, Count(t));
        AssertNoException();
    }

    [Fact]
    public void FishingRodCastsSettlesAndReelsInAFishOrNothing()
    {
        NewMap();
        Give(ItemType.FishingRod, 1);
        Do("call PlayerSystem.setActiveItem FishingRod true");
        var floater = PlayerSystem.Singleton.fishingRodFloater.GetComponent<FishingRodFloater>();

        void Cast()
        {
            // 30 frames charges the rod to 0.5. One frame later the float is out but not yet in
            // the water.
            Use(30);
            Assert.Equal(0.5f, UIGamePlayMain.Singleton.FracCircle.fillAmount, 2);
            Frames(1);
            Assert.True(floater.gameObject.activeSelf && !floater.isInWater());
            // hookState returns to InHand once the float has settled on the water at y 0, more
            // than 1 unit ahead.
            FramesUntil(() => HookState == "InHand", 300);
            Assert.True(floater.isInWater());
            Assert.Equal(0f, floater.transform.position.y, 2);
            Assert.True(floater.transform.position.z > 1, "cast forward");
        }

        // reeled in at once: nothing bit yet
        Cast();
        // Reeling in before a bite gives the no-fish message and hides the float.
        Use(1);
        FramesUntil(() => HookState == "InHand", 120);
        Assert.Equal("Sorry, no fish this time. Try again!", LastNotification);
        Assert.False(floater.gameObject.activeSelf);

        // reeled in while a fish bites
        Cast();
        // Waits up to 11 seconds of frames for a bite, then reels in. Exactly one tench or cod is
        // caught, and the message names whichever it was.
        FramesUntil(() => floater.hasFish(), 11 * 60);
        Use(1);
        Frames(30);
        string caught = Count(ItemType.TenchFish) == 1 ? "tench" : "cod";
        Assert.Equal(1, Count(ItemType.TenchFish) + Count(ItemType.CodFish));
        Assert.Equal("You have caught a " + caught + " fish! It's now in your inventory.", LastNotification);
        AssertNoException();
    }
}
