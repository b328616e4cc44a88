/*
 * Creates, loads and saves maps, and puts the player back after death. Init starts an auto-save
 * every 10 seconds, and the game also saves on quit and when paused. Saves are written to curMapID
 * plus ".sav" unless NetworkManager reports that auto-save is off. Local and server loads both end
 * in onMapLoaded, which notifies all clients, marks the map ready and makes sure the player has a
 * Hook.
 */
using UnityEngine;

public class MapSystem : ISystem
{
    public static MapSystem Singleton;

    public override void Init()
    {
        Singleton = this;
        IsLoaded = true;
        InvokeRepeating("autoSaveGame", 10.0f, 10.0f);
    }

    /// <summary>
    /// Harsh respawn. Clears the inventory, sets health to 50 and raises drink and food only if
    /// they are below 40 and 30. Then hands back one Hook, because the cleared inventory has none.
    /// </summary>
    public void restorePlayerAfterDeath()
    {
        PlayerMovement.Singleton.setPlayerPosition(PlayerMovement.Singleton.pozition);
        InventorySystem.Singleton.deleteAllItems();
        SharkAI.moveSharkSomewhereElse();
        PlayerLifeFunctionsSystem.Singleton.setHealth(50);
        PlayerLifeFunctionsSystem.Singleton.setDrinkIfLower(40);
        PlayerLifeFunctionsSystem.Singleton.setFoodIfLower(30);
        if (InventorySystem.Singleton.getItemCount(ItemType.Hook) == 0)
        {
            InventorySystem.Singleton.addItem(ItemType.Hook, 1);
        }
    }

    /// <summary>
    /// Gentler respawn. Keeps the inventory and uses a lower drink floor of 25.
    /// </summary>
    public void restorePlayerNiceAfterDeath()
    {
        PlayerMovement.Singleton.setPlayerPosition(PlayerMovement.Singleton.pozition);
        SharkAI.moveSharkSomewhereElse();
        PlayerLifeFunctionsSystem.Singleton.setHealth(50);
        PlayerLifeFunctionsSystem.Singleton.setDrinkIfLower(25);
        PlayerLifeFunctionsSystem.Singleton.setFoodIfLower(30);
    }

    void OnApplicationQuit()
    {
        autoSaveGame();
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            autoSaveGame();
        }
    }

    public void autoSaveGame()
    {
        // Does nothing until a player exists, so the repeating call is harmless before a map is
        // loaded.
        if (PlayerMovement.Singleton == null)
        {
            return;
        }

        lastSavedPlayerPos = PlayerMovement.Singleton.transform.position;
        API_SaveCurrentMapProgress();
    }

    public static void API_SaveCurrentMapProgress()
    {
        // Guests in a networked room do not write saves.
        if (NetworkManager.isAutoSaveEnabled() == false)
        {
            return;
        }

        DataSystem.save(curMapID + ".sav");
    }

    public static void onMapLoaded()
    {
        CoreGameplay.Singleton.SendToAll_OnMapLoaded();
        bMapReady = true;

        if (InventorySystem.Singleton.getItemCount(ItemType.Hook) == 0)
        {
            InventorySystem.Singleton.addItem(ItemType.Hook, 1);
        }
    }


    public static void API_LoadMap(string id) // for local saves
    {
        curMapID = id;
        PlayerSystem.Singleton.enablePlayerMovement();
        DataSystem.read(id + ".sav");
        onMapLoaded();
    }

    public static void API_LoadMap(System.IO.Stream s)  // for server saves
    {
        // A map loaded from the server has no local save name.
        curMapID = null;
        PlayerSystem.Singleton.enablePlayerMovement();
        DataSystem.read(s);
        onMapLoaded();
    }

    public static bool API_CreateMap(string id)
    {
        // curMapID is set first so the final save uses it. The hook is added after
        // DataSystem.clearAll so the clear does not remove it.
        curMapID = id;
        DataSystem.clearAll();
        UIInventory.Singleton.API_ResetUIQuickInventory();
        BuildSystem.Singleton.createStartRaft();
        PlayerSystem.Singleton.enablePlayerMovement();
        
        SharkAI.moveSharkSomewhereElse();
        
        PlayerMovement.Singleton.setPlayerPosition(new Vector3(0, 2, 0));
        InventorySystem.Singleton.addItem(ItemType.Hook, 1);
        PlayerSystem.Singleton.setActiveItem(ItemType.Hook);
        PlayerLifeFunctionsSystem.Singleton.onMapCreated();
        // Refills the water with items around the new starting raft.
        ItemSystem.Singleton.resetFloatingItems();
        DataSystem.save(id + ".sav");
        CoreGameplay.Singleton.SendToAll_OnMapLoaded();
        bMapReady = true;

        ScoreSystem.ReportFinishedAchievment(GameAchievment.FirstMap);
        return true;
    }

    public static string curMapID = null;
    public static bool bMapReady = false;
    public static Vector3 lastSavedPlayerPos;
}
