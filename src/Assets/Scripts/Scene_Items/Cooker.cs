/*
 * Cycles a cooking station between Idle, Cooking and Ready. startCooking accepts only raw items
 * that getCookedType maps to a cooked type, and Update counts timeLeft down until setState
 * switches to Ready and shows a pickup button. Clicking that button adds the cooked item to the
 * inventory and returns the station to Idle. setState keeps the Fire child and the floating button
 * in line with the state, and readFrom and writeTo save and restore the state, the timer and the
 * raw item.
 */
using UnityEngine;
using System.IO;

public class Cooker : MonoBehaviour
{
    [HideInInspector]
    public CookerState state;
    [HideInInspector]
    public float timeLeft;
    [HideInInspector]
    public ItemType cooking = ItemType.None;
    [HideInInspector]
    public MyButton3D but;

    public float cookingTime = 30f;

    GameObject fire;

    public void OnDestroy()
    {
        destroyButton();
    }

    public static ItemType getCookedType(ItemType raw)
    {
        if (raw == ItemType.Potato) return ItemType.CookedPotato;
        if (raw == ItemType.CodFish) return ItemType.CookedCodFish;
        if (raw == ItemType.TenchFish) return ItemType.CookedTenchFish;
        return ItemType.None;
    }

    void setupButton(string s, bool isHintOnly = false)
    {
        // A hint and a clickable button are created by different calls, so a button of the wrong
        // kind is destroyed and rebuilt instead of being reused.
        if (but != null && but.bIsHintOnly != isHintOnly)
        {
            destroyButton();
        }
        if (but == null)
        {
            if (isHintOnly)
                but = UIGamePlayMain.Singleton.createHint3D();
            else
                but = UIGamePlayMain.Singleton.createButton3D();
        }
        but.SetButton3DPos(transform.position + Vector3.up);
        but.SetOwner(gameObject);
        but.SetButton3DText(s);
        but.gameObject.active = true;
    }

    public void destroyButton()
    {
        if (but == null)
        {
            return;
        }
        Destroy(but.gameObject);
        but = null;
    }

    public void onPlayerItemInHand(ItemType t)
    {
        // Does nothing outside Idle, so the hint never replaces the Ready pickup button or shows
        // while cooking.
        if (state != CookerState.Idle)
        {
            return;
        }
        if (getCookedType(t) != ItemType.None)
        {
            setupButton("Hint: Use the raw food here to cook it.", true);
        }
        else
        {
            destroyButton();
        }
    }

    void setupFireIfNeeded()
    {
        if (fire == null)
        {
            // Requires a child named Fire, because Transform.Find gives null when there is none
            // and .gameObject then throws.
            fire = transform.Find("Fire").gameObject;
        }
    }

    void setState(CookerState s)
    {
        // setState is reached from readFrom and Start alike, so fire is looked up here the first
        // time it is needed.
        setupFireIfNeeded();
        state = s;
        fire.active = (s == CookerState.Cooking);
        if (s == CookerState.Ready)
        {
            ItemInfo inf = ItemSystem.API_GetItemInfo(getCookedType(cooking));
            // Falls back to "cooked food" when no ItemInfo exists. For example, raw Potato gives
            // CookedPotato's name in lower case.
            setupButton("Pickup " + (inf != null ? inf.Name.ToLower() : "cooked food") + ".");
        }
        else
        {
            destroyButton();
        }
    }

    public void startCooking(ItemType raw)
    {
        // Rejects a second start while busy, and any item without a cooked form; CookedPotato, for
        // example, maps to None.
        if (state != CookerState.Idle || getCookedType(raw) == ItemType.None)
        {
            return;
        }
        cooking = raw;
        timeLeft = cookingTime;
        setState(CookerState.Cooking);
    }

    void Start()
    {
        // Applies the serialized or loaded state, so the fire and button match it from the start.
        setState(state);
    }

    public void OnClicked3DText()
    {
        if (state != CookerState.Ready)
        {
            return;
        }
        // cooking holds the raw type, so the cooked type is derived from it again here.
        ItemType cooked = getCookedType(cooking);
        InventorySystem.Singleton.addItem(cooked, 1, false);
        // The cooked item becomes the active item only when the player holds nothing.
        if (!PlayerSystem.Singleton.hasActiveItem())
        {
            PlayerSystem.Singleton.setActiveItem(cooked, false);
        }
        cooking = ItemType.None;
        setState(CookerState.Idle);
    }

    void Update()
    {
        if (state == CookerState.Cooking)
        {
            timeLeft -= Time.deltaTime;
            // Ready comes on the first frame that timeLeft falls below zero, so at most one frame
            // after cookingTime runs out.
            if (timeLeft < 0)
            {
                setState(CookerState.Ready);
            }
        }
    }

    /// <summary>
    /// Reads in the same order writeTo writes: int32 state, float timeLeft, int32 raw item.
    /// setState then rebuilds the fire and button for the loaded state.
    /// </summary>
    public void readFrom(BinaryReader br)
    {
        state = (CookerState)br.ReadInt32();
        timeLeft = br.ReadSingle();
        cooking = (ItemType)br.ReadInt32();
        setState(state);
    }

    public void writeTo(BinaryWriter bw)
    {
        bw.Write((int)state);
        bw.Write(timeLeft);
        bw.Write((int)cooking);
    }
}
