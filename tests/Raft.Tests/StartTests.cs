/*
 * Drives the game through its start-up flow and checks the main menu, map creation with its name
 * checks, saving on pause, on F1 and by autosave, and reloading a saved map in a fresh session.
 * Each test issues command strings through Do, advances frames, and then asserts on singleton UI
 * and system state and on save files under DataPath. Tests that check saving delete the file
 * first, so its reappearance proves that the step under test wrote it.
 */
using System.IO;
using UnityEngine;
using Xunit;

// Issue 2: the start, a new map, the map list and loading.
public class StartTests : GameTest
{
    /// <summary>
    /// Builds the path of a map's save file, for example "Raft1" gives Raft1.sav in DataPath.
    /// </summary>
    string Save(string name) => Path.Combine(DataPath, name + ".sav");

    [Fact]
    public void StartsToTheMainMenuWithItemsFloating()
    {
        Frames(60);
        AssertNoException();
        Assert.True(UIGamePlayMain.Singleton.WindowMain.activeSelf);
        Assert.False(UIGamePlayMain.Singleton.Hud.activeSelf);
        Assert.True(PlayerMovement.Singleton == null);
        Assert.True(Object.FindObjectsOfType<Item>().Length > 5);
    }

    [Fact]
    public void NewMapChecksItsNameThenStartsOnTheRaftWithTheHook()
    {
        Do("key F1", "frames 1"); // a save with no map loaded leaves the next saves free
        Do("call DefaultButtonHandler[Show_CreateMap].OnClicked", "call DefaultButtonHandler[CreateMap].OnClicked");
        Assert.Equal("Name too short.", LastNotification);

        NewMap("Raft1");
        Assert.True(File.Exists(Save("Raft1")));
        Assert.True(UIGamePlayMain.Singleton.Hud.activeSelf);
        Assert.Equal(ItemType.Hook, PlayerSystem.Singleton.getActiveItem());
        Assert.Equal(1, Count(ItemType.Hook));
        Assert.False(PlayerMovement.Singleton.isInWater());

        // The save is removed so that its presence afterwards shows that pausing wrote it.
        File.Delete(Save("Raft1"));
        Do("call DefaultButtonHandler[Pause].OnClicked");
        Assert.True(File.Exists(Save("Raft1")));
        // Reusing the name of a map whose save exists must be refused.
        Do("call DefaultButtonHandler[Show_CreateMap].OnClicked",
           "set UIGamePlayMain.Input_NewGameName.text Raft1", "call DefaultButtonHandler[CreateMap].OnClicked");
        Assert.Equal("Map exists. Choose another name.", LastNotification);
        AssertNoException();
    }

    [Fact]
    public void MapListLoadsTheSavedMapBack()
    {
        Do("call DefaultButtonHandler[Show_MapList].OnClicked");
        Assert.Equal("You have no maps, you should start a new map.", LastNotification);

        NewMap("Raft1");
        Give(ItemType.Plank, 7);
        // Quick slot 1 is set by hand so the reload can show that slot assignments survive.
        UIInventory.Singleton.QuickInventoryItems[1].HoldingItemType = ItemType.Plank;
        BuildSystem.Singleton.spawnOnGrid(BuildableType.Wall, 0, 0, 0, 1);
        PlayerLifeFunctionsSystem.Singleton.food.set(42);
        PlayerMovement.Singleton.setPlayerPosition(new Vector3(1, 1, 1));
        Frames(1);
        Do("key F1", "frames 1");

        // a fresh session, as after restarting the game
        RaftScene.Boot();
        // The five frames give the load time to finish before the asserts.
        Do("call DefaultButtonHandler[Show_MapList].OnClicked", "call Button[Raft1].onClick.Invoke", "frames 5");
        Assert.True(UIGamePlayMain.Singleton.Hud.activeSelf);
        Assert.Equal(7, Count(ItemType.Plank));
        Assert.Equal(ItemType.Plank, UIInventory.Singleton.QuickInventoryItems[1].HoldingItemType);
        Assert.Equal(5, BuildSystem.Singleton.build.Count);
        Assert.True(BuildSystem.Singleton.isWallAtSlot(0, 0, 0, 1));
        // A range rather than an exact 42 allows food to drop slightly while frames run.
        Assert.InRange(PlayerLifeFunctionsSystem.Singleton.food.cur, 41f, 42f);
        Assert.Equal(1f, PlayerMovement.Singleton.pozition.x, 2);
        AssertNoException();
    }

    [Fact]
    public void AutosaveWritesTheMapEveryTenSeconds()
    {
        NewMap("Raft1");
        File.Delete(Save("Raft1"));
        // 9*60 frames stays short of the ten-second mark and 2*60 more passes it, which assumes 60
        // frames a second.
        Frames(9 * 60);
        Assert.False(File.Exists(Save("Raft1")));
        Frames(2 * 60);
        Assert.True(File.Exists(Save("Raft1")));

        // a save that fails (a folder stands at the file's path) stops none after it
        File.Delete(Save("Raft1"));
        Directory.CreateDirectory(Save("Raft1"));
        Do("key F1", "frames 1");
        // The failed save shows up only as a logged exception, not as a thrown one.
        Assert.Contains(Log, l => l.StartsWith("Exception"));
        Directory.Delete(Save("Raft1"));
        Do("key F1", "frames 1");
        Assert.True(File.Exists(Save("Raft1")));
    }
}
