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

    ISystem[] systems;
    IUIController[] uiControllers;

    void Awake()
    {
        Singleton = this;
        bIsPlayingFirstTime = PlayerPrefs.GetInt("played_before") == 0;
        PlayerPrefs.SetInt("played_before", 1);

        // in the order their Init needs each other
        systems = new ISystem[] { dataSystem, mainSystem, scoreSystem, mapSystem, inventorySystem, craftSystem, buildSystem, itemSystem, playerSystem, playerLifeFunctionsSystem, soundSystem };
        uiControllers = new IUIController[] { uiInventory, uiGamePlayMain };

        foreach (ISystem s in systems)
        {
            s.Init();
        }
        foreach (IUIController c in uiControllers)
        {
            c.Init();
        }
    }

    public bool IsUsingGUIScaleFirstTime()
    {
        return PlayerPrefs.GetInt("gui_scale_set") == 0;
    }

    public void SetUsingGUISCaleFirstTime()
    {
        PlayerPrefs.SetInt("gui_scale_set", 1);
    }

    public void SendToAll_OnMapLoaded()
    {
        foreach (ISystem s in systems) s.OnMapLoaded();
        foreach (IUIController c in uiControllers) c.OnMapLoaded();
    }

    public void SendToAll_OnSlotRegistered()
    {
        foreach (ISystem s in systems) s.OnSlotRegistered();
        foreach (IUIController c in uiControllers) c.OnSlotRegistered();
    }

    public void SendToAll_OnChangedActiveItem()
    {
        foreach (ISystem s in systems) s.OnChangedActiveItem();
        foreach (IUIController c in uiControllers) c.OnChangedActiveItem();
    }

    public void SendToAll_OnMenuOpened()
    {
        foreach (ISystem s in systems) s.OnMenuOpened();
        foreach (IUIController c in uiControllers) c.OnMenuOpened();
    }

    public void SendToAll_OnMenuClosed()
    {
        foreach (ISystem s in systems) s.OnMenuClosed();
        foreach (IUIController c in uiControllers) c.OnMenuClosed();
    }

    public void SendToAll_OnUseBegin()
    {
        foreach (ISystem s in systems) s.OnUseBegin();
    }

    public void SendToAll_OnUseHeld(float holdTime)
    {
        foreach (ISystem s in systems) s.OnUseHeld(holdTime);
    }

    public void SendToAll_OnUseEnd(float holdTime)
    {
        foreach (ISystem s in systems) s.OnUseEnd(holdTime);
    }

    public void SendToAll_OnRotateHeld(float holdTime)
    {
        foreach (ISystem s in systems) s.OnRotateHeld(holdTime);
    }

    public void SendToAll_OnRotateEnd(float holdTime)
    {
        foreach (ISystem s in systems) s.OnRotateEnd(holdTime);
    }
}
