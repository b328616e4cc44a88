/*
 * Awake publishes the instance as Singleton, notes a first launch in PlayerPrefs, and calls Init
 * on every system and both UI controllers in array order. Each SendToAll_ method later passes one
 * event, with any hold time, to the same array in the same order. The array is built once from the
 * Inspector fields, so these must be set before Awake. The IAP, image and time-of-day fields are
 * only held for others to reach.
 */
using AC.TimeOfDaySystemFree;
using UnityEngine;

// The start of the game: holds the systems and UI controllers, initializes them and sends them the game's events.
public class CoreGameplay : MonoBehaviour
{
    public static CoreGameplay Singleton;

    public DataSystem dataSystem;
    public MainSystem mainSystem;
    public ScoreSystem scoreSystem;
    public MapSystem mapSystem;
    public InventorySystem inventorySystem;
    public CraftSystem craftSystem;
    public BuildSystem buildSystem;
    public ItemSystem itemSystem;
    public PlayerSystem playerSystem;
    public PlayerLifeFunctionsSystem playerLifeFunctionsSystem;
    public SoundSystem soundSystem;

    public UIInventory uiInventory;
    public UIGamePlayMain uiGamePlayMain;

    public IAPManager iaps;
    public ItemImg imageStreamer;
    public TimeOfDayManager timeofdaymanager;

    [HideInInspector]
    public bool IsSharkAttackPlayerDisabled;
    [HideInInspector]
    public bool IsSharkAttackRaftDisabled;
    [HideInInspector]
    public bool bIsPlayingFirstTime;

    ISystem[] all;

    void Awake()
    {
        Singleton = this;
        // A missing key reads as 0, so the flag is true on the first launch only; the key is set
        // to 1 at once, so every later Awake finds it.
        bIsPlayingFirstTime = PlayerPrefs.GetInt("played_before") == 0;
        PlayerPrefs.SetInt("played_before", 1);

        // the systems, then the UI controllers, in the order their Init needs each other
        all = new ISystem[] { dataSystem, mainSystem, scoreSystem, mapSystem, inventorySystem, craftSystem, buildSystem, itemSystem, playerSystem, playerLifeFunctionsSystem, soundSystem, uiInventory, uiGamePlayMain };
        SendToAll(s => s.Init());
    }

    void SendToAll(System.Action<ISystem> send)
    {
        // Runs send on each entry in array order; an exception thrown by one entry stops the
        // entries after it from getting the event.
        foreach (ISystem s in all)
        {
            send(s);
        }
    }

    public bool IsUsingGUIScaleFirstTime()
    {
        // True until SetUsingGUISCaleFirstTime stores 1 under gui_scale_set; an unset key reads as
        // 0.
        return PlayerPrefs.GetInt("gui_scale_set") == 0;
    }

    public void SetUsingGUISCaleFirstTime()
    {
        PlayerPrefs.SetInt("gui_scale_set", 1);
    }

    public void SendToAll_OnMapLoaded()
    {
        SendToAll(s => s.OnMapLoaded());
    }

    public void SendToAll_OnSlotRegistered()
    {
        SendToAll(s => s.OnSlotRegistered());
    }

    public void SendToAll_OnChangedActiveItem()
    {
        SendToAll(s => s.OnChangedActiveItem());
    }

    public void SendToAll_OnMenuOpened()
    {
        SendToAll(s => s.OnMenuOpened());
    }

    public void SendToAll_OnMenuClosed()
    {
        SendToAll(s => s.OnMenuClosed());
    }

    public void SendToAll_OnUseBegin()
    {
        SendToAll(s => s.OnUseBegin());
    }

    public void SendToAll_OnUseHeld(float holdTime)
    {
        SendToAll(s => s.OnUseHeld(holdTime));
    }

    public void SendToAll_OnUseEnd(float holdTime)
    {
        SendToAll(s => s.OnUseEnd(holdTime));
    }

    public void SendToAll_OnRotateHeld(float holdTime)
    {
        SendToAll(s => s.OnRotateHeld(holdTime));
    }

    public void SendToAll_OnRotateEnd(float holdTime)
    {
        SendToAll(s => s.OnRotateEnd(holdTime));
    }
}
