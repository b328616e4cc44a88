/*
 * Plays the raft game from a fresh map through host command strings and direct calls. It checks
 * hammer building, axe damage, the shark's reactions to the player, torches and the raft, and the
 * catch net. Each test calls NewMap and sets up items, positions and the view with the helpers
 * here. It then advances frames and checks notifications, the BuildSystem's build list (four raft
 * tiles at start), inventory counts and reported achievements. Each test ends with
 * AssertNoException.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Issue 4: building with the hammer, melee, the shark, the catch net.
public class BuildingSharkTests : GameTest
{
    static BuildSystem BS => BuildSystem.Singleton;
    static GameObject Preview => BS.tempObject;
    static Transform Shark => Object.FindObjectOfType<SharkAI>().transform;
    static float SharkDist => Vector3.Distance(Shark.position, PlayerMovement.Singleton.transform.position);
    static bool Reported(string id) => Social.StubReportedAchievements.Contains(id);

    /// <summary>
    /// Each call adds one of the item to the inventory, makes it the active item and runs two
    /// frames.
    /// </summary>
    void Hold(ItemType t) { Give(t, 1); Do($"call PlayerSystem.setActiveItem {t} true", "frames 2"); }

    // The player (at 0,1.1,0 on the raft's corner tile) looks `down` degrees below the horizon, turned `yaw` from +z.
    void Look(float down, float yaw = 0) => Do($"call PlayerMovement.setRotY {-down}", $"call PlayerMovement.setRotX {yaw}", "frames 60");


    /// <summary>
    /// Only x, z and yaw vary: the shark always sits at depth -0.5, and yaw 90 points it towards
    /// +x.
    /// </summary>
    void SharkAt(float x, float z, float yaw = 0) => Do($"set SharkAI.transform.position {x},-0.5,{z}", $"set SharkAI.transform.rotation 0,{yaw},0");

    string WindowName => Get("UIInventory.Buidlable_Window_Building_Item_Name.text");

    const string RaftAttack = "THE SHARK STARTED ATTACKING YOUR RAFT!";

    /// <summary>
    /// Polls in 30-frame steps and stops at the first multiple of 30 not below maxFrames, so 600
    /// allows at most 20 steps; a note that never comes fails the Assert.Contains.
    /// </summary>
    void WaitFor(string note, int maxFrames)
    {
        for (int i = 0; i < maxFrames && !Host.Notifications.Contains(note); i += 30) Frames(30);
        Assert.Contains(note, Host.Notifications);
    }

    [Fact]
    public void HammerBuildsAFloorBesideTheRaftForPlanks()
    {
        NewMap();
        // Gives the floor prefab a second material, a copy of its first, so the tint check below
        // covers both slots.
        var floor = BS.findBuildableDefForType(BuildableType.Floor).GetComponent<MeshRenderer>();
        var second = new Material(floor.sharedMaterial);
        floor.sharedMaterials = new[] { floor.sharedMaterial, second };
        Hold(ItemType.Hammer);
        Look(27);
        Assert.True(Preview.activeSelf);
        // the red preview is tinted through copies of both of the prefab's materials
        Assert.Equal(Color.red, Preview.GetComponent<MeshRenderer>().sharedMaterials[1].GetColor("_Color"));
        Assert.NotEqual(Color.red, second.GetColor("_Color"));
        Assert.Equal(new Vector3(0, 0, 2), Preview.transform.position);
        Assert.Equal("Floor", WindowName);
        Assert.Equal("[ItemInfoBox(Clone)[Plank]]", Get("UIInventory.Window_Buildable_Reqs"));

        Use(1, 40);
        Assert.Equal("You do not have enough resources. You need 2 Planks.", LastNotification);
        Assert.Equal(4, BS.build.Count);

        // The floor takes 2 of the 5 planks given, which leaves the 3 checked below, and its tile
        // at 0,0,2 raises the build list from 4 to 5.
        Give(ItemType.Plank, 5);
        Use(1, 40);
        Assert.Equal(5, BS.build.Count);
        Assert.True(BS.isTileAtSlot(0, 0, 2));
        Assert.Equal(3, Count(ItemType.Plank));
        Assert.False(Preview.activeSelf); // the slot is taken now
        AssertNoException();
    }

    [Fact]
    public void ElementsCycleTurnAndShowOnlyWhereTheyFit()
    {
        NewMap();
        Hold(ItemType.Hammer);
        var names = new System.Collections.Generic.List<string>();
        // Seven presses of NextItemBtn read each element name once and return to Floor;
        // BtnBackBuildable from Floor then wraps to the last element, Door.
        for (int i = 0; i < 7; i++)
        {
            names.Add(WindowName);
            Do("call Button[NextItemBtn].onClick.Invoke");
        }
        Assert.Equal("Floor,Stairs,Wall,Wall With Window,Wall Balustrade,Items Net,Door", string.Join(",", names));
        Assert.Equal("Floor", WindowName);
        Do("call Button[BtnBackBuildable].onClick.Invoke");
        Assert.Equal("Door", WindowName);
        Do("call Button[NextItemBtn].onClick.Invoke");

        // looking at the water beside the 2x2 raft: a floor fits, stairs (three tiles) and a wall (a tile) don't
        Look(27);
        Assert.True(Preview.activeSelf);
        Do("call Button[NextItemBtn].onClick.Invoke", "frames 5");
        Assert.Equal("[ItemInfoBox(Clone)[Plank], ItemInfoBox(Clone)[Rope]]", Get("UIInventory.Window_Buildable_Reqs"));
        Assert.False(Preview.activeSelf);
        Do("key Q", "frames 5");
        Assert.Equal(BuildableType.Wall, BS.getActiveBuildable().type);
        Assert.False(Preview.activeSelf);

        // with a tile there, the wall shows on it and R turns it; the stairs now have three tiles in a row
        BS.spawnOnGrid(BuildableType.Floor, 0, 0, 2, 0);
        Frames(5);
        Assert.True(Preview.activeSelf);
        Assert.Equal(new Vector3(0, 0, 2), Preview.transform.position);
        float before = Preview.transform.eulerAngles.y;
        Do("key R", "frames 5");
        // R turns the preview a quarter turn; the modulo keeps the expected angle below 360, so
        // 270 before gives 0, compared to one decimal place.
        Assert.Equal((before + 90) % 360, Preview.transform.eulerAngles.y, 1);
        Do("call Button[BtnBackBuildable].onClick.Invoke", "frames 5");
        Assert.Equal(BuildableType.Stairs, BS.getActiveBuildable().type);
        Assert.True(Preview.activeSelf);

        // one level up (looking at the upper placing plane) beside a tile there: a floor fits, the net doesn't
        BS.spawnOnGrid(BuildableType.Floor, 0, 1, 1, 0);
        Look(-22);
        Do("call Button[BtnBackBuildable].onClick.Invoke", "frames 5");
        Assert.Equal(new Vector3(0, 2, 2), Preview.transform.position);
        Do("call Button[BtnBackBuildable].onClick.Invoke", "call Button[BtnBackBuildable].onClick.Invoke", "frames 5");
        Assert.Equal("Items Net", WindowName);
        Assert.False(Preview.activeSelf);
        AssertNoException();
    }

    [Fact]
    public void AxeDamagesBuildablesAndPalmBoxesAndRemovesOtherObjects()
    {
        NewMap();
        Give(ItemType.Axe, 1);
        Look(50, 90); // at tile 1,0,0
        Hold(ItemType.Table);
        Use(1, 2);
        Assert.Single(PlayerSystem.Singleton.createdObjects);
        Do("call PlayerSystem.setActiveItem Axe true");
        Use(1, 40);
        Assert.Empty(PlayerSystem.Singleton.createdObjects);
        Assert.True(Object.FindObjectOfType<TableScript>() == null);

        Hold(ItemType.PalmBox);
        Use(1, 2);
        Do("call PlayerSystem.setActiveItem Axe true");
        Use(1, 40);
        Assert.Equal("You have damaged the palmbox, health left: 175!", LastNotification);

        Look(50); // at tile 0,0,1
        Use(1, 40);
        Assert.Equal("You have damaged the Floor, health left: 75!", LastNotification);
        // After 75 is left from the first hit, the fourth hit destroys the floor, gives back one
        // plank and frees slot 0,0,1, so the build list drops from 4 to 3.
        Use(1, 40); Use(1, 40); Use(1, 40);
        Assert.Equal("You have destroyed the Floor!", LastNotification);
        Assert.Equal(1, Count(ItemType.Plank));
        Assert.Equal(3, BS.build.Count);
        Assert.False(BS.isTileAtSlot(0, 0, 1));
        AssertNoException();
    }

    [Fact]
    public void AxeHitMakesTheSharkSwimAway()
    {
        NewMap();
        Hold(ItemType.Axe);
        // Turned 180 degrees the player faces -z, and the shark at -1,-1.4 heads +x across that
        // view.
        Look(50, 180);
        SharkAt(-1, -1.4f, 90); // crossing the view towards +x
        Use(1, 25);
        Assert.True(Reported("rft.achievement.defeindyourselffromshark"));
        Frames(180);
        Assert.True(Shark.position.x < -3); // it turned and swam back the way it came
        AssertNoException();
    }

    [Fact]
    public void SharkBitesAPlayerInTheWater()
    {
        NewMap();
        PlayerMovement.Singleton.setPlayerPosition(new Vector3(4, 0, -4));
        SharkAt(10, -10);
        Frames(300);
        Assert.Contains("BEWARE! THERE'S A SHARK IN THE WATER!", Host.Notifications);
        Assert.True(PlayerLifeFunctionsSystem.Singleton.health.cur <= 80);
        AssertNoException();
    }

    [Fact]
    public void LitTorchInHandScaresTheSharkAway()
    {
        NewMap();
        // The extra tile and the player are both at x 10, so the shark at x 6 starts between them
        // and the origin; the assert wants it past x -3 and over 18 units from the player.
        BS.spawnOnGrid(BuildableType.Floor, 10, 0, 0, 0); // the player stands away from the scene's origin
        PlayerMovement.Singleton.setPlayerPosition(new Vector3(10, 1.1f, 0));
        Hold(ItemType.Torch);
        Assert.True(PlayerSystem.Singleton.isPlayerHoldingFire());
        SharkAt(6, 0);
        Frames(300);
        Assert.True(Shark.position.x < -3 && SharkDist > 18);
        AssertNoException();
    }

    [Fact]
    public void SharkBitesATileAwayAfterItsTimerUnlessATorchStandsNear()
    {
        NewMap();
        // The same view as the axe test aims at tile 1,0,0, where the standing torch is placed,
        // and the zeroed timer lets the shark attack at once.
        Look(50, 90);
        Hold(ItemType.StandingTorch);
        Use(1, 2);
        Do("set SharkAI.timeUntilNextAttackPossibiltiy 0");
        SharkAt(14, 0);
        Frames(600);
        Assert.DoesNotContain(RaftAttack, Host.Notifications);

        // The axe removes the torch; the attack then comes within 600 frames, and 360 frames later
        // one of the four tiles is gone.
        Hold(ItemType.Axe);
        Use(1, 40);
        Assert.Empty(PlayerSystem.Singleton.createdObjects);
        WaitFor(RaftAttack, 600);
        Assert.Equal(4, BS.build.Count);
        Frames(360);
        Assert.Equal(3, BS.build.Count);
        AssertNoException();
    }

    [Fact]
    public void HitOrDisabledRaftAttacksStopTheBites()
    {
        NewMap();
        Give(ItemType.Axe, 1);
        Do("call PlayerSystem.setActiveItem Axe true", "set SharkAI.timeUntilNextAttackPossibiltiy 0");
        PlayerMovement.Singleton.setPlayerPosition(new Vector3(1, 1.1f, 0));
        Look(50, 90);
        SharkAt(14, 0);
        WaitFor(RaftAttack, 600);
        Use(1, 25);
        Assert.True(Reported("rft.achievment.defendraftfromshark"));
        Frames(300);
        Assert.Equal(4, BS.build.Count);

        Host.Notifications.Clear();
        Do("set SharkAI.timeUntilNextAttackPossibiltiy 0");
        SharkAt(14, 0);
        WaitFor(RaftAttack, 600);
        // The sum of every tile's health is the measure: an unchanged sum after 300 frames means
        // no bite landed once raft attacks were disabled.
        int hp = BS.build.Sum(b => b.health);
        Do("call Main.GiveGold 20", "call Button[DisableSharkAttackRaft].onClick.Invoke", "frames 300");
        Assert.Equal(hp, BS.build.Sum(b => b.health));
        AssertNoException();
    }

    [Fact]
    public void CatchNetHoldsDriftingItemsUntilThePlayerComes()
    {
        NewMap();
        BS.spawnOnGrid(BuildableType.Floor_Catcher, 0, 0, -1, 0);
        // Picks the first Plank that has a Collider; First throws if the map has none.
        var it = Object.FindObjectsOfType<Item>().First(i => i.GetComponent<Collider>() != null && i.type == ItemType.Plank);
        it.transform.position = new Vector3(0, 0, -3);
        Frames(300);
        Assert.True(it.ownerNet != null);
        Vector3 held = it.transform.position;
        Frames(120);
        Assert.Equal(held, it.transform.position);

        // Placing the player 0.3 units past the held item at raft height gets it picked up within
        // 5 frames, which gives the one plank counted below.
        PlayerMovement.Singleton.setPlayerPosition(new Vector3(0, 1.1f, held.z + 0.3f));
        Frames(5);
        Assert.True(it == null);
        Assert.Equal(1, Count(ItemType.Plank));
        AssertNoException();
    }
}
