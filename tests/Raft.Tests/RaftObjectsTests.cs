/*
 * Checks the furniture that can be placed on the raft: placing each with a preview, saving and
 * loading them, and what each does. That covers filling and purifying mugs, cooking and eating,
 * growing potatoes and palms, moving items in and out of a chest, and sleeping for gold or an ad.
 * Most tests call Start to get a new map looking down at the floor, and Place to build an item
 * from the inventory and get its object back. Load ends the session with F1 and boots again into
 * Raft1, and the tests that use it check that objects and chest contents come back. Timing tests
 * count frames or raise Time.timeScale to push durations past their limits.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// Issue 6: objects placed on the raft, and what is purified, cooked, grown, stored and slept in them.
public class RaftObjectsTests : GameTest
{
    /// <summary>
    /// Ten placeable items, in the same order as the component types checked after loading, so
    /// index i matches both arrays.
    /// </summary>
    static readonly ItemType[] Placeables = { ItemType.Cooker, ItemType.WaterPurifier, ItemType.SeedPot, ItemType.PalmBox, ItemType.Table,
        ItemType.Chair, ItemType.Bench, ItemType.StandingTorch, ItemType.Chest, ItemType.Bed };

    static PlayerLifeFunctionsSystem Life => PlayerLifeFunctionsSystem.Singleton;

    // A new map, the player on the start raft looking down at its floor, 0.57 ahead.
    void Start()
    {
        NewMap();
        Look(0, -60);
    }

    /// <summary>
    /// Reads the player system's private creatingObject field by reflection; the tests check its
    /// visibility and position as the preview of the held item.
    /// </summary>
    static GameObject Ghost => (GameObject)typeof(PlayerSystem).GetField("creatingObject", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(PlayerSystem.Singleton);

    /// <summary>
    /// Sets the turn and then the tilt, then waits 60 frames so the view has settled before the
    /// next use.
    /// </summary>
    void Look(int x, int y) => Do("call PlayerMovement.setRotX " + x, "call PlayerMovement.setRotY " + y, "frames 60");


    void Hold(ItemType t) => Do("call PlayerSystem.setActiveItem " + t);

    void Tap(string label) => Do("call Button[" + label + "].onClick.Invoke");

    GameObject Place(ItemType t)
    {
        Give(t, 1);
        Hold(t);
        Frames(2);
        Use();
        Assert.Equal("Congratulations, you have build a " + t + "!", LastNotification);
        // The new object is taken as the last entry in createdObjects.
        return PlayerSystem.Singleton.createdObjects.Last();
    }

    void Load()
    {
        Do("key F1", "frames 1");
        RaftScene.Boot();
        Do("call DefaultButtonHandler[Show_MapList].OnClicked", "call DefaultButtonHandler[Raft1].OnClicked", "frames 5");
    }

    [Fact]
    public void HeldObjectShowsOnTheFloorTurnsIsPlacedAndIsSavedWithTheMap()
    {
        NewMap();
        // Adds floor at grid x 2 to 9 so that each placement at player x = i below has floor
        // ahead.
        for (int x = 2; x < Placeables.Length; x++) BuildSystem.Singleton.spawnOnGrid(BuildableType.Floor, x, 0, 0, 0);
        Look(0, -70);
        // too far from the spot where the ray met the floor: hidden, USE places nothing
        Give(ItemType.Cooker, 1);
        Hold(ItemType.Cooker);
        Frames(2);
        PlayerMovement.Singleton.setPlayerPosition(new Vector3(0, 1.1f, -4));
        Frames(2);
        // After the player moves to z -4, the preview is hidden and a use keeps the cooker in the
        // inventory.
        Assert.False(Ghost.activeSelf);
        Use();
        Assert.Equal(1, Count(ItemType.Cooker));
        Assert.Empty(PlayerSystem.Singleton.createdObjects);

        for (int i = 0; i < Placeables.Length; i++)
        {
            PlayerMovement.Singleton.setPlayerPosition(new Vector3(i, 1.1f, 0));
            Frames(2);
            // The cooker for i = 0 is still in the inventory from the failed use above, so only
            // the later items are given.
            if (i > 0) Give(Placeables[i], 1);
            Hold(Placeables[i]);
            Frames(2);
            Assert.True(Ghost.activeSelf);
            Assert.Equal(0.1f, Ghost.transform.position.y, 2);
            // Every preview sits on the floor at height 0.1, between 0.2 and 0.6 ahead along z.
            Assert.InRange(Ghost.transform.position.z, 0.2f, 0.6f);
            // Only the cooker is rotated down and then up; the 90 degree angle checked after the
            // loop, and again after loading, comes from this.
            if (i == 0) Do("call UIGamePlayMain.Clicked_RotateItemDown", "frames 1", "call UIGamePlayMain.Clicked_RotateItemUp");
            Use();
            Assert.Equal("Congratulations, you have build a " + Placeables[i] + "!", LastNotification);
            Assert.Equal(0, Count(Placeables[i]));
            // Each placement uses up the only item, so the hand ends up empty.
            Assert.Equal(ItemType.None, PlayerSystem.Singleton.getActiveItem());
        }
        var cooker = PlayerSystem.Singleton.createdObjects[0].transform;
        Assert.Equal(90f, cooker.rotation.eulerAngles.y, 1);

        Load();
        var objs = PlayerSystem.Singleton.createdObjects;
        Assert.Equal(Placeables.Length, objs.Count);
        System.Type[] comps = { typeof(Cooker), typeof(WaterPurifier), typeof(SeedBox), typeof(PalmBox), typeof(TableScript), typeof(ChairScript),
            typeof(SimpleBenchScript), typeof(StandingTorchScript), typeof(Chest), typeof(BedScript) };
        for (int i = 0; i < objs.Count; i++)
        {
            Assert.NotNull(objs[i].GetComponent(comps[i]));
            // After loading, each object keeps its component type and the x equal to its index, so
            // order and position are restored.
            Assert.Equal(i, objs[i].transform.position.x, 1);
        }
        Assert.Equal(90f, objs[0].transform.rotation.eulerAngles.y, 1);
        AssertNoException();
    }

    [Fact]
    public void MugIsFilledAtTheWaterPurifiedAndDrunk()
    {
        Start();
        var wp = Place(ItemType.WaterPurifier).GetComponent<WaterPurifier>();
        Look(90, -60);
        Place(ItemType.Cooker);
        Give(ItemType.EmptyMug, 1);
        Hold(ItemType.EmptyMug);
        // Looking at the cooker with an empty mug only brings up the water message.
        Use();
        Assert.StartsWith("You must be at the water", LastNotification);
        Look(180, -45);
        // Tilting to -45 while facing away from the raft reaches the water. The mug becomes salt
        // water and stays the held item.
        Use();
        Assert.Equal(1, Count(ItemType.SaltWaterMug));
        Assert.Equal(0, Count(ItemType.EmptyMug));
        Assert.Equal(ItemType.SaltWaterMug, PlayerSystem.Singleton.getActiveItem());

        Look(90, -60);
        Use();
        Assert.Equal("You can only use mug of salt water on water purifier.", LastNotification);
        Look(0, -60);
        Use();
        // Only the purifier accepts the salt water mug, and using it there starts purifying and
        // takes the mug.
        Assert.Equal(WaterPurifierState.Purifying, wp.state);
        Assert.Equal(0, Count(ItemType.SaltWaterMug));
        Give(ItemType.SaltWaterMug, 1);
        Hold(ItemType.SaltWaterMug);
        Use();
        Assert.StartsWith("This water purifier is busy.", LastNotification);
        Frames(1780);
        Assert.Equal(WaterPurifierState.Purifying, wp.state);
        Frames(20);
        // Still purifying after 1780 frames, ready by 1800, so the limit lies between those two
        // frame counts.
        Assert.Equal(WaterPurifierState.Ready, wp.state);
        Use();
        Assert.StartsWith("This water purifier is ready.", LastNotification);
        // Using a salt water mug on a ready purifier only reports that it is ready, and the mug is
        // kept.
        Assert.Equal(1, Count(ItemType.SaltWaterMug));

        Tap("Pickup drinkable water.");
        Assert.Equal(WaterPurifierState.Empty, wp.state);
        Assert.Equal(1, Count(ItemType.DrinkableWaterMug));
        Life.drink.set(50);
        Hold(ItemType.DrinkableWaterMug);
        Use();
        // Drinking raises drink from 50 to 90 and hands back an empty mug.
        Assert.Equal(90f, Life.drink.cur, 1);
        Assert.Equal(0, Count(ItemType.DrinkableWaterMug));
        Assert.Equal(1, Count(ItemType.EmptyMug));
        Assert.Equal(ItemType.EmptyMug, PlayerSystem.Singleton.getActiveItem());
        AssertNoException();
    }

    [Fact]
    public void RawFoodIsCookedOnTheCookerAndFoodIsEaten()
    {
        Start();
        var cooker = Place(ItemType.Cooker).GetComponent<Cooker>();
        Give(ItemType.Potato, 2);
        Give(ItemType.TenchFish, 2);
        Hold(ItemType.Potato);
        // Holding raw food shows the cook hint button on the cooker.
        Assert.NotNull(RaftScene.Find<MyButton3D>("Hint: Use the raw food here to cook it."));
        Use();
        Assert.Equal(CookerState.Cooking, cooker.state);
        Assert.True(cooker.transform.Find("Fire").gameObject.activeSelf);
        // One of the two potatoes is cooking, and the fire is lit while it cooks.
        Assert.Equal(1, Count(ItemType.Potato));
        Use();
        Assert.StartsWith("This cooker is busy.", LastNotification);
        Frames(1780);
        Assert.Equal(CookerState.Cooking, cooker.state);
        Frames(30);
        // Still cooking at 1780 frames and ready by 1810; the fire goes out when ready.
        Assert.Equal(CookerState.Ready, cooker.state);
        Assert.False(cooker.transform.Find("Fire").gameObject.activeSelf);
        Use();
        Assert.StartsWith("This cooker is ready.", LastNotification);
        Tap("Pickup cooked potato.");
        Assert.Equal(CookerState.Idle, cooker.state);
        Assert.Equal(1, Count(ItemType.CookedPotato));

        Hold(ItemType.TenchFish);
        Use();
        Assert.Equal(CookerState.Cooking, cooker.state);
        // Time scale 30 over 61 frames counts as about 1830 normal frames, past the 1810 that the
        // potato needed.
        Do("set Time.timeScale 30", "frames 61", "set Time.timeScale 1");
        Tap("Pickup");
        Assert.Equal(1, Count(ItemType.CookedTenchFish));
        Assert.Equal(1, Count(ItemType.TenchFish));

        // eaten looking at the sky: raw +15 food +5 health, cooked potato +25 +15, cooked fish +40 +30
        Look(0, 60);
        (ItemType t, float food, float health)[] meals = { (ItemType.Potato, 35, 25), (ItemType.TenchFish, 35, 25),
            (ItemType.CookedPotato, 45, 35), (ItemType.CookedTenchFish, 60, 50) };
        foreach (var m in meals)
        {
            // Each meal starts from 20 food and 20 health, so a raw potato gives 20+15 = 35 food
            // and 20+5 = 25 health, and cooked fish gives 60 and 50.
            Life.food.set(20);
            Life.health.set(20);
            Hold(m.t);
            Use();
            Assert.Equal(m.food, Life.food.cur, 1);
            Assert.Equal(m.health, Life.health.cur, 1);
            Assert.Equal(0, Count(m.t));
        }
        AssertNoException();
    }

    [Fact]
    public void PotatoesAndPalmGrowAndAreHarvested()
    {
        Start();
        var sb = Place(ItemType.SeedPot).GetComponent<SeedBox>();
        Look(90, -60);
        var pb = Place(ItemType.PalmBox).GetComponent<PalmBox>();
        Give(ItemType.Seeds, 2);
        Hold(ItemType.Seeds);
        Use();
        Assert.Equal(PalmBoxState.Growing, pb.state);
        Assert.Equal(1, Count(ItemType.Seeds));
        Hold(ItemType.Seeds);
        Use();
        Assert.Equal("There is already a growing tree planted.", LastNotification);

        Look(0, -60);
        Give(ItemType.Potato, 4);
        Hold(ItemType.Potato);
        // The fourth potato is refused once the box is full, so 3 are planted and 1 remains.
        for (int i = 0; i < 4; i++) Use();
        Assert.Equal("This seedbox is full.", LastNotification);
        Assert.Equal(1, Count(ItemType.Potato));
        Assert.Equal(0, sb.getFreeSlots());

        // five minutes pass (the shark kept away, or it eats the raft under the player)
        Do("set GameObject[Shark].active false", "set Time.timeScale 20", "frames 960", "set Time.timeScale 1", "frames 1");
        Tap("Collect 6 potatoes.");
        // Collecting gives 6 potatoes: 1 left in hand plus 6 makes 7, and the box frees 3 slots.
        Assert.Equal(7, Count(ItemType.Potato));
        Assert.Equal(3, sb.getFreeSlots());
        Assert.Equal(PalmBoxState.Ready, pb.state);

        Look(90, -60);
        Give(ItemType.Axe, 1);
        Hold(ItemType.Axe);
        for (int i = 1; i <= 5; i++)
        {
            int before = Count(ItemType.Plank) + Count(ItemType.Leaves), n = Host.Notifications.Count;
            Use();
            Frames(40);
            // Every axe hit within 40 frames adds planks or leaves and makes exactly one harvest
            // message. Only the fifth message says the tree was destroyed.
            string note = Host.Notifications.Skip(n).Single(s => s.StartsWith("You've harvested"));
            Assert.True(Count(ItemType.Plank) + Count(ItemType.Leaves) > before);
            Assert.Equal(i == 5, note.EndsWith("and you have destroyed the tree."));
        }
        Assert.Equal(PalmBoxState.Empty, pb.state);
        Assert.False(pb.transform.GetChild(0).gameObject.activeSelf);
        AssertNoException();
    }

    [Fact]
    public void ChestTakesAndGivesBackItemsAndKeepsThemInTheSave()
    {
        Start();
        Place(ItemType.Chest);
        Give(ItemType.Plank, 10);
        Frames(1);
        Tap("Open");
        Assert.True(UIInventory.Singleton.MovingItemsWindow.activeSelf);
        var chest = RaftScene.Find<Chest>();
        Do("call UIInventory.MovingItems_Clicked_MoveToRight");
        // Moving with nothing selected only asks for an item.
        Assert.Equal("Select any item!", LastNotification);

        Tap("Plank");
        Do("set UIInventory.MovingItems_AmountInput.text 11");
        Tap("MoveToRight");
        // Asking for 11 planks with only 10 moves nothing.
        Assert.Empty(chest.getItems());
        Do("set UIInventory.MovingItems_AmountInput.text 4");
        Tap("MoveToRight");
        Frames(1);
        Assert.Equal(4, chest.getItems().Single(s => s.type == ItemType.Plank).count);
        Assert.Equal(6, Count(ItemType.Plank));

        Do("call UIInventory.MovingItems_OnItemAmountChangedFromUI 0");
        Tap("MovingItemsIncrese");
        // From 0, one increase shows 2.
        Assert.Equal("2", UIInventory.Singleton.MovingItems_AmountInput.text);
        Do("call UIInventory.MovingItems_OnItemAmountChangedFromUI 99999999", "call UIInventory.MovingItems_IncreseAmount");
        // Increasing from 99999999 shows 1000000, and one decrease gives 999999.
        Assert.Equal("1000000", UIInventory.Singleton.MovingItems_AmountInput.text);
        Tap("MovingItemsDecrese");
        Assert.Equal("999999", UIInventory.Singleton.MovingItems_AmountInput.text);

        Do("call UIInventory.MovingItemsRights[0].OnClicked", "call UIInventory.MovingItems_OnItemAmountChangedFromUI 5",
           "call UIInventory.MovingItems_Clicked_MoveToLeft");
        // Asking to take back 5 when the chest holds only 4 leaves the chest unchanged.
        Assert.Equal(4, chest.getItems()[0].count);
        Do("call UIInventory.MovingItems_OnItemAmountChangedFromUI 3");
        Tap("MoveToLeft");
        Frames(1);
        Assert.Equal(1, chest.getItems()[0].count);
        // Taking back 3 leaves 1 in the chest and gives the player 6 + 3 = 9.
        Assert.Equal(9, Count(ItemType.Plank));

        Tap("CloseMovingItemsWindow");
        Assert.False(UIInventory.Singleton.MovingItemsWindow.activeSelf);
        Load();
        chest = RaftScene.Find<Chest>();
        Assert.Equal(ItemType.Plank, chest.getItems().Single().type);
        Assert.Equal(1, chest.getItems()[0].count);
        Frames(1);
        Tap("Open");
        // After loading, the chest still holds the one plank, and opening it lists a single entry.
        Assert.Single(UIInventory.Singleton.MovingItemsRights);
        AssertNoException();
    }

    [Fact]
    public void BedSleepsForGoldOrAnAdMovingTheTimeOn()
    {
        Start();
        Place(ItemType.Bed);
        Frames(1);
        var ui = UIGamePlayMain.Singleton;
        var tod = CoreGameplay.Singleton.timeofdaymanager;
        Tap("Sleep");
        Assert.True(ui.SleepingWindow.activeSelf);
        Do("set UIGamePlayMain.SleepingTimeSlider.value 0.5");
        Assert.Equal("12 h", ui.SleepingTxtTime.text);
        // Slider 0.5 means 12 hours at 1 gold per hour, so the price is 12.
        Assert.Equal("-12 Gold", ui.SleepingTxtPriceGold.text);
        float t0 = tod.timeline;
        Tap("SleepForGold");
        Assert.Equal("Not enough gold!", LastNotification);
        // Without enough gold the clock stays where it was.
        Assert.Equal(t0, tod.timeline);

        Do("call Main.GiveGold 20");
        Life.health.set(50);
        Tap("SleepForGold");
        Assert.Equal("You slept for 12 hours.", LastNotification);
        Assert.Equal(((int)t0 + 12) % 24, tod.timeline);
        Assert.Equal(8, DataSystem.API_GetGold());
        // With 20 gold, sleeping 12 hours leaves 8. The clock moves to the whole hour 12 later,
        // wrapped at 24, and health rises from 50 to 62.
        Assert.Equal(62f, Life.health.cur, 1);
        Assert.False(ui.SleepingWindow.activeSelf);

        int ads = Advertisement.StubShowCount;
        Tap("Sleep");
        Do("set UIGamePlayMain.SleepingTimeSlider.value 0.25");
        Tap("SleepForAd");
        Assert.Equal(ads + 1, Advertisement.StubShowCount);
        // Slider 0.25 gives 6 hours for one ad: the clock ends 18 hours after t0, gold stays at 8
        // and health goes from 62 to 68.
        Assert.Equal(((int)t0 + 18) % 24, tod.timeline);
        Assert.Equal(8, DataSystem.API_GetGold());
        Assert.Equal(68f, Life.health.cur, 1);
        AssertNoException();
    }
}
