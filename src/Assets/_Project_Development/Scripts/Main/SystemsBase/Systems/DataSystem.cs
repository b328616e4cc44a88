/*
 * Stores settings and game saves. Small values (GUI scale, sensitivity, gold, multiplayer name)
 * live in PlayerPrefs; a full game state goes to a binary file under persistentDataPath. save
 * serializes into memory in a fixed order and only then writes the file: version, player position,
 * camera rotation, player rotX/rotY, three life stats, inventory slots, active item, quick-bar
 * types, buildings, then placed objects with their extra state. read(BinaryReader) clears the
 * world and consumes exactly that order, so any change to one side must be mirrored in the other.
 * The static bIsBusyWriting flag stops a second save and makes read(string) skip while a save
 * runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = System.Object;

public class DataSystem : ISystem
{
    public static DataSystem Singleton;

    /// <summary>
    /// Written as the first Int32 of each save. The loader reads per-object state only when the
    /// stored value is at least 2, so new fields should be gated the same way.
    /// </summary>
    public static int RAFT_MAP_VERSION = 2;
    /// <summary>
    /// True only inside save's try block. While it is set, save returns early and read(string)
    /// returns true without loading.
    /// </summary>
    public static bool bIsBusyWriting = false;


    /// <summary>
    /// With 0.1 here the global sensitivity range below is 0.9 to 1.1.
    /// </summary>
    private static float SensvDeltaOffset = 0.1f;
    private static float MinGlobalSensv = 1 - SensvDeltaOffset;
    private static float MaxGlobalSensv = 1 + SensvDeltaOffset;

    public DataSystem()
    {
    }

    public override void Init()
    {
        Singleton = this;
        this.IsLoaded = true;
    }



    /// <summary>
    /// PlayerPrefs.GetFloat returns 0 when the key has never been set.
    /// </summary>
    public static float GetPlayerGUIScale()
    {
        return PlayerPrefs.GetFloat("gui_scale");
    }
    public static void SetPlayerGUISCale(float val)
    {
        PlayerPrefs.SetFloat("gui_scale", val);
    }


    public static float GetPlayerSensivity()
    {
        return PlayerPrefs.GetFloat("sensivity");
    }
    public static void SetPlayerSensivity(float val)
    {
        PlayerPrefs.SetFloat("sensivity", val);
    }


    /// <summary>
    /// Linear map of the stored value: 0 gives 0.9, 0.5 gives 1.0, 1 gives 1.1. It is not clamped,
    /// so values outside 0–1 extrapolate past that range.
    /// </summary>
    public static float GetGlobalControlSensivity()
    {
        return MinGlobalSensv + GetPlayerSensivity() * (MaxGlobalSensv - MinGlobalSensv);
    }

    /// <summary>
    /// Writes extra state only for Cooker, SeedPot, PalmBox and WaterPurifier; every other type
    /// writes nothing. loadObjectState must cover the same set so the reader stays aligned.
    /// </summary>
    public static void saveObjectState(BinaryWriter bw, ItemType t, GameObject go)
    {
        switch (t)
        {
            case ItemType.Cooker:
            {
                go.GetComponent<Cooker>().writeTo(bw);
                break;
            }

            case ItemType.SeedPot:
            {
                go.GetComponent<SeedBox>().writeTo(bw);
                break;
            }

            case ItemType.PalmBox:
            {
                go.GetComponent<PalmBox>().writeTo(bw);
                break;
            }

            case ItemType.WaterPurifier:
            {
                go.GetComponent<WaterPurifier>().writeTo(bw);
                break;
            }
        }
    }
    /// <summary>
    /// Mirror of saveObjectState: the same four types, each reading what its writeTo wrote.
    /// </summary>
    public static void loadObjectState(BinaryReader br, ItemType t, GameObject go)
    {
        switch (t)
        {
            case ItemType.Cooker:
            {
                go.GetComponent<Cooker>().readFrom(br);
                break;
            }

            case ItemType.SeedPot:
            {
                go.GetComponent<SeedBox>().readFrom(br);
                break;
            }

            case ItemType.PalmBox:
            {
                go.GetComponent<PalmBox>().readFrom(br);
                break;
            }

            case ItemType.WaterPurifier:
            {
                go.GetComponent<WaterPurifier>().readFrom(br);
                break;
            }
        }
    }


    /// <summary>
    /// read calls this first so loaded buildings, placed objects and items replace the current ones
    /// instead of adding to them.
    /// </summary>
    public static void clearAll()
    {
        //clear build system
        BuildSystem.Singleton.deleteAllBuildings();
        PlayerSystem.Singleton.deleteCreatedObjects();
        InventorySystem.Singleton.deleteAllItems();
    }

    /// <summary>
    /// Starts reading at byte offset 8, so the stream must carry 8 bytes ahead of the data save
    /// writes. The result is read(br)'s result, and that reader is closed at the end of a load.
    /// </summary>
    public static bool read(Stream s)
    {
        s.Position = 8;

        BinaryReader br = new BinaryReader(s);

        if (read(br))
            return true;
        return false;
    }
    
    
    /// <summary>
    /// saveName is combined with persistentDataPath as given, so it must include any extension;
    /// getSavesList returns names with ".sav" removed. File.Open throws if the file is missing.
    /// </summary>
    public static bool read(string saveName)
    {
        if (bIsBusyWriting)
        {
            Debug.Log("Read: "+saveName+" not reading because i am writing");

            return true;
        }

        string path = Path.Combine(Application.persistentDataPath, saveName);
        Debug.Log("Read: full path is " + path);
        FileStream fs = File.Open(path, FileMode.Open);
        BinaryReader br = new BinaryReader(fs);

        try
        {
            if (read(br))
                return true;
            return false;
        }
        finally
        {
            // Runs whether the load finished or threw; after a complete load the reader has
            // already been closed.
            fs.Close();
        }
    }
    
    /// <summary>
    /// Every read must match a write in save, in the same order and width. The return value is
    /// false after a full load; exceptions from short or malformed data propagate.
    /// </summary>
    public static bool read(BinaryReader br)
    {
        int version = br.ReadInt32();
        // The version is read before clearing, and everything after it is rebuilt from the stream.
        clearAll();

        Vector3 vec;
        vec.x = br.ReadSingle();
        vec.y = br.ReadSingle();
        vec.z = br.ReadSingle();
        PlayerMovement.Singleton.setPlayerPosition(vec);


        Quaternion camRotation;
        camRotation.x = br.ReadSingle();
        camRotation.y = br.ReadSingle();
        camRotation.z = br.ReadSingle();
        camRotation.w = br.ReadSingle();
        // All four components are set from the file, so the struct is fully assigned before use.
        Camera.main.transform.rotation = camRotation;
        

        float rotX = br.ReadSingle();
        float rotY = br.ReadSingle();
        PlayerMovement.Singleton.setRotX(rotX);
        PlayerMovement.Singleton.setRotY(rotY);


        PlayerLifeFunctionsSystem.Singleton.health.readBinary(br);
        PlayerLifeFunctionsSystem.Singleton.food.readBinary(br);
        PlayerLifeFunctionsSystem.Singleton.drink.readBinary(br);


        // Each entry is two Int32 values: item type, then count.
        int count;


        //INVENTORY
        count = br.ReadInt32();

        for (int i = 0; i < count; i++)
        {
            int savedItemType = br.ReadInt32();
            int iCount = br.ReadInt32();

            InventorySystem.Singleton.addItem((ItemType) savedItemType, iCount, true);
        }


        //quick inventory
        {
            int active = br.ReadInt32();
            PlayerSystem.Singleton.setActiveItem((ItemType) active, true);

            int invItmCount = br.ReadInt32();

            {
                // Every quick slot is first reset to None, so slots beyond the saved count end up
                // empty. Saved entries beyond the slot count are still read to keep the stream
                // aligned, but are discarded.
                for (int i = 0; i < UIInventory.Singleton.QuickInventoryItems.Count; i++)
                {
                    UIInventory.Singleton.QuickInventoryItems[i].HoldingItemType = ItemType.None;
                }

                for (int i = 0; i < invItmCount; i++)
                {
                    int itemSavedType = br.ReadInt32();
                    if (i < UIInventory.Singleton.QuickInventoryItems.Count)
                    {
                        UIInventory.Singleton.QuickInventoryItems[i].HoldingItemType = (ItemType) itemSavedType;
                    }
                }

                // The UI refresh runs after all types are set, so every slot shows its final item.
                for (int i = 0; i < UIInventory.Singleton.QuickInventoryItems.Count; i++)
                {
                    UIInventory.Singleton.QuickInventoryItems[i].UpdateData();
                    UIInventory.Singleton.QuickInventoryItems[i].UpdateCount();
                    UIInventory.Singleton.QuickInventoryItems[i].UpdateName();
                }
            }
        }

        //build data
        {
            // Each building is five Int32 values: type, grid X, Y, Z and rotation index.
            count = br.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                int savedType = br.ReadInt32();

                int savedGridX = br.ReadInt32();
                int savedGridY = br.ReadInt32();
                int savedGridZ = br.ReadInt32();
                int savedRot = br.ReadInt32();
                

                BuildSystem.Singleton.spawnOnGrid((BuildableType) savedType, savedGridX, savedGridY, savedGridZ,
                    savedRot);
            }
        }


        //placing items
        int createdCount = br.ReadInt32();
        Debug.Log("Load  furniture count "+createdCount);
        for (int createdIndex = 0; createdIndex < createdCount; createdIndex++)
        {
            int itemTypeInt = br.ReadInt32();
            ItemType type = (ItemType) itemTypeInt;

            Vector3 position;
            position.x = br.ReadSingle();
            position.y = br.ReadSingle();
            position.z = br.ReadSingle();

            Quaternion rotation;
            rotation.x = br.ReadSingle();
            rotation.y = br.ReadSingle();
            rotation.z = br.ReadSingle();
            rotation.w = br.ReadSingle();


            // Prefab chosen by saved type. The branch list must cover every type save can emit
            // other than None.
            GameObject pfb = null;
            if (type == ItemType.Cooker)
                pfb = PlayerSystem.Singleton.pfb_cooker;
            else if (type == ItemType.WaterPurifier)
                pfb = PlayerSystem.Singleton.pfb_waterPurifier;
            else if (type == ItemType.SeedPot)
                pfb = PlayerSystem.Singleton.pfb_seedBox;
            else if (type == ItemType.PalmBox)
                pfb = PlayerSystem.Singleton.pfb_palmBox;
            else if (type == ItemType.Table)
                pfb = PlayerSystem.Singleton.pfb_table;
            else if (type == ItemType.Bench)
                pfb = PlayerSystem.Singleton.pfb_bench;
            else if (type == ItemType.Chair)
                pfb = PlayerSystem.Singleton.pfb_chair;
            else if (type == ItemType.StandingTorch)
                pfb = PlayerSystem.Singleton.pfb_standingTorch;
            else if (type == ItemType.Chest)
                pfb = PlayerSystem.Singleton.pfb_chest;
            else if (type == ItemType.Bed)
                pfb = PlayerSystem.Singleton.pfb_bed;
            else
            {
                // The stream stays aligned on skip, because save writes only type, position and
                // rotation for such objects, and those have already been read.
                Debug.Log("LOAD: unsupported item type "+type);
                continue;
            }

            // The clone is registered in createdObjects so the next save includes it.
            pfb = GameObject.Instantiate(pfb);
            PlayerSystem.Singleton.createdObjects.Add(pfb);
            pfb.SetActive(true);
            pfb.transform.position = position;
            pfb.transform.rotation = rotation;

            // Chest contents come before the version-gated state, matching save's order.
            if (type == ItemType.Chest)
            {
                Chest chest = pfb.GetComponent<Chest>();
                chest.readFrom(br);
            }


            // Version 1 saves hold no per-object state, so nothing more is read for them.
            if (version >= 2)
            {
                DataSystem.loadObjectState(br, type, pfb);
            }
        }


        // Closing the reader also closes its underlying stream.
        br.Close();
        
        return false;
    }


    /// <summary>
    /// Non-recursive listing of persistentDataPath that keeps files whose extension compares equal
    /// to ".sav", returned without the extension.
    /// </summary>
    public static List<string> getSavesList()
    {
        string[] files = Directory.GetFiles(Application.persistentDataPath);
        List<string> filesToReturn = new List<string>();
        for (int i = 0; i < files.Length; i++)
        {
            string filePath = files[i];
            string extension = Path.GetExtension(filePath);
            if (extension.CompareTo(".sav") != 0)
                continue;

            string fileWithNoExt = Path.GetFileNameWithoutExtension(filePath);
            filesToReturn.Add(fileWithNoExt);
        }

        return filesToReturn;
    }

    /// <summary>
    /// Uses the same path combination as read and save, so saveName needs its extension here too.
    /// </summary>
    public static bool isMapExisting(string saveName)
    {
        string path = Path.Combine(Application.persistentDataPath, saveName);

        return File.Exists(path);
    }

    /// <summary>
    /// Order matters. The busy check and null checks on each system come first. Deleted objects and
    /// buildables are pruned next, then the flag is set. The whole save is built in a MemoryStream,
    /// and the file is opened only after serialization, so an exception mid-way leaves the existing
    /// file untouched.
    /// </summary>
    public static void save(string saveName)
    {
        if (bIsBusyWriting)
        {
            Debug.Log("Save: "+saveName+" not saving because I am already saving");
            return;
        }

        
        
        
        // Any missing system aborts the save with only a log entry.
        if (PlayerMovement.Singleton == null)
        {
            Debug.Log("save: not saving "+saveName+" because PM is null");
            return;
        }

        if (PlayerLifeFunctionsSystem.Singleton == null)
        {
            Debug.Log("save: not saving "+saveName+" because PlayerLifeFunctionsSystem is null");
            return;
        }

        if (InventorySystem.Singleton == null)
        {
            Debug.Log("save: not saving "+saveName+" because InventorySystem is null");
            return;
        }

        if (UIInventory.Singleton == null)
        {
            Debug.Log("save: not saving "+saveName+" because UIInventory is null");
            return;
        }

        if (BuildSystem.Singleton == null)
        {
            Debug.Log("save: not saving "+saveName+" because BuildSystem is null");
            return;
        }

        if (PlayerSystem.Singleton == null)
        {
            Debug.Log("save: not saving "+saveName+" because PlayerSystem is null");
            return;
        }

        if (MainSystem.Singleton == null)
        {
            Debug.Log("save: not saving "+saveName+" because MainSystem is null");
            return;
        }

        if (UIGamePlayMain.Singleton == null)
        {
            Debug.Log("save: not saving "+saveName+" because UIGamePlayMain is null");
            return;
        }

        if (DataSystem.Singleton == null)
        {
            Debug.Log("save: not saving "+saveName+" because DataSystem is null");
            return;
        }
        
        if (CoreGameplay.Singleton == null)
        {
            Debug.Log("save: not saving "+saveName+" because CoreGameplay is null");
            return;
        }
        
        if (SoundSystem.Singleton == null)
        {
            Debug.Log("save: not saving "+saveName+" because SoundSystem is null");
            return;
        }
        
        // Pruned first so destroyed objects are not serialized.
        PlayerSystem.Singleton.checkForDeletedObjects();
        BuildSystem.Singleton.checkForFriedBuildables();

        bIsBusyWriting = true;
        try
        {
            string path = Path.Combine(Application.persistentDataPath, saveName);


            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);

            // Must come first; read consumes it before anything else.
            bw.Write(RAFT_MAP_VERSION);


            PlayerMovement movement = PlayerMovement.Singleton;

            bw.Write(movement.pozition.x);
            bw.Write(movement.pozition.y);
            bw.Write(movement.pozition.z);


            Transform m = Camera.main.transform;
            bw.Write(m.rotation.x);
            bw.Write(m.rotation.y);
            bw.Write(m.rotation.z);
            bw.Write(m.rotation.w);


            bw.Write(PlayerMovement.Singleton.getRotX());
            bw.Write(PlayerMovement.Singleton.getRotY());


            PlayerLifeFunctionsSystem.Singleton.health.writeBinary(bw);
            PlayerLifeFunctionsSystem.Singleton.food.writeBinary(bw);
            PlayerLifeFunctionsSystem.Singleton.drink.writeBinary(bw);

            // Slot count, then type and count as two Int32 values per slot.
            bw.Write(InventorySystem.Singleton.slots.Count);
            for (int i = 0; i < InventorySystem.Singleton.slots.Count; i++)
            {
                InventorySlot slot = InventorySystem.Singleton.slots[i];

                int type = (int) slot.type;
                bw.Write(type);
                bw.Write(slot.count);
            }


            //active item
            {
                int activeItem = (int) PlayerSystem.Singleton.getActiveItem();
                bw.Write(activeItem);
            }


            //inventory
            {
                // Count of quick-bar slots, then one Int32 item type per slot.
                bw.Write(UIInventory.Singleton.GetQuickInvSlots().Count);
                for (int i = 0; i < UIInventory.Singleton.GetQuickInvSlots().Count; i++)
                {
                    ItemInfoBox invItem = UIInventory.Singleton.GetQuickInvSlots()[i];
                    int type = (int) invItem.HoldingItemType;

                    bw.Write(type);
                }
            }

            //save build data
            {
                bw.Write(BuildSystem.Singleton.build.Count);
                for (int j = 0; j < BuildSystem.Singleton.build.Count; j++)
                {
                    Buildable build = BuildSystem.Singleton.build[j];

                    int type = (int) build.type;

                    bw.Write(type);
                    bw.Write(build.gridX);
                    bw.Write(build.gridY);
                    bw.Write(build.gridZ);
                    bw.Write(build.rotIndex);
                }
            }


            //placing items
            {
                // Pruned again right before the count is taken, so the count matches the objects
                // written.
                PlayerSystem.Singleton.checkForDeletedObjects();

                int count = PlayerSystem.Singleton.createdObjects.Count;
                bw.Write(count);
            
            
                for (int i = 0; i < count; i++)
                {
                    GameObject createdItem = PlayerSystem.Singleton.createdObjects[i];

                    WaterPurifier purifier = createdItem.GetComponent<WaterPurifier>();
                    SeedBox box = createdItem.GetComponent<SeedBox>();
                    Cooker cooker = createdItem.GetComponent<Cooker>();
                    PalmBox palmBox = createdItem.GetComponent<PalmBox>();
                    SimpleBenchScript bench = createdItem.GetComponent<SimpleBenchScript>();
                    TableScript table = createdItem.GetComponent<TableScript>();
                    ChairScript chair = createdItem.GetComponent<ChairScript>();
                    StandingTorchScript standingTorch = createdItem.GetComponent<StandingTorchScript>();
                    Chest chest = createdItem.GetComponent<Chest>();
                    BedScript bedScript = createdItem.GetComponent<BedScript>();

                    // The type comes from whichever component is found first in this order, so an
                    // object with several of them is saved as the earliest match. Objects with
                    // none are saved as None, which read skips.
                    ItemType type;
                    if (purifier != null)
                        type = ItemType.WaterPurifier;
                    else if (chair != null)
                        type = ItemType.Chair;
                    else if (cooker != null)
                        type = ItemType.Cooker;
                    else if (box != null)
                        type = ItemType.SeedPot;
                    else if (palmBox != null)
                        type = ItemType.PalmBox;
                    else if (table != null)
                        type = ItemType.Table;
                    else if (bench != null)
                        type = ItemType.Bench;
                    else if (standingTorch != null)
                        type = ItemType.StandingTorch;
                    else if (chest != null)
                        type = ItemType.Chest;
                    else if (bedScript != null)
                        type = ItemType.Bed;
                    else
                    {
                        type = ItemType.None;
                    }


                    // Same layout read expects: type, position xyz, rotation xyzw.
                    bw.Write((int) type);
                    bw.Write(createdItem.transform.position.x);
                    bw.Write(createdItem.transform.position.y);
                    bw.Write(createdItem.transform.position.z);
                
                    bw.Write(createdItem.transform.rotation.x);
                    bw.Write(createdItem.transform.rotation.y);
                    bw.Write(createdItem.transform.rotation.z);
                    bw.Write(createdItem.transform.rotation.w);
                
                    // Chest contents follow the transform and come before the per-type state, as
                    // in read.
                    if (chest != null)
                    {
                        chest.writeTo(bw);
                    }


                    // Writes nothing for types outside the four handled in saveObjectState.
                    DataSystem.saveObjectState(bw, type, createdItem);
                }
            }


            // FileMode.Create truncates an existing file of the same name.
            FileStream file = File.Open(path, FileMode.Create);
            ms.WriteTo(file);

            file.Close();
            bw.Close();
        }
        finally
        {
            // Cleared even when serialization throws, so later saves and loads are not blocked.
            bIsBusyWriting = false;
        }
    }

    /// <summary>
    /// F1 saves through MapSystem. F3 builds the saves list and discards it.
    /// </summary>
    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.F1))
        {
            MapSystem.API_SaveCurrentMapProgress();
        }
        else if (Input.GetKeyDown(KeyCode.F3))
        {
            getSavesList();
        }
    }


    /// <summary>
    /// Gold is kept in PlayerPrefs, outside the binary save, so loading a save does not change it.
    /// </summary>
    public static void API_SetGold(int newAmount)
    {
        PlayerPrefs.SetInt("gold_amount", newAmount);
    }

    public static int API_GetGold()
    {
        return PlayerPrefs.GetInt("gold_amount");
    }
    
    
    /// <summary>
    /// Kept in PlayerPrefs under its own key, independent of save files.
    /// </summary>
    public static void Multiplayer_SetName(string newName)
    {
        PlayerPrefs.SetString("multiplayer_name", newName);
    }

    public static string Multiplayer_GetName()
    {
        return PlayerPrefs.GetString("multiplayer_name");
    }
}
