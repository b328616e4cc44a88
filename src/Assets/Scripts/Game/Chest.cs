/*
 * A chest's contents are kept as one list of type-and-count slots. tryAddItem adds to a slot what
 * it takes from the player's inventory with takeFunds, and takeItem gives items back with addItem.
 * A floating Open button from UIGamePlayMain follows the chest 0.4 above it each frame and opens
 * UIInventory's moving-items window with this chest, unless forceButtonHide has set bNoButton.
 * readFrom and writeTo store the list as a count followed by type and count pairs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class Chest : MonoBehaviour
{
    [HideInInspector]
    public MyButton3D but = null;
    [HideInInspector]
    public bool bNoButton = false;

    List<InventorySlot> items = new List<InventorySlot>();

    public List<InventorySlot> getItems()
    {
        return items;
    }

    /// <summary>
    /// Linear search for the first slot of the type, or null; tryAddItem only adds a slot when this
    /// finds none.
    /// </summary>
    InventorySlot findSlot(ItemType t)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].type == t)
            {
                return items[i];
            }
        }
        return null;
    }

    public bool tryAddItem(ItemType type, int count)
    {
        // Nothing changes unless the inventory holds the full count: adding 3 planks with 2 in the
        // inventory returns false and leaves both stores as they were.
        if (type == ItemType.None || count <= 0 || !InventorySystem.Singleton.hasItem(type, count))
        {
            return false;
        }
        InventorySlot slot = findSlot(type);
        if (slot == null)
        {
            slot = new InventorySlot();
            slot.type = type;
            items.Add(slot);
        }
        slot.count += count;
        InventorySystem.Singleton.takeFunds(type, count);
        ScoreSystem.ReportFinishedAchievment(GameAchievment.HideAnyItemInChest);
        return true;
    }

    public bool takeItem(ItemType type, int count)
    {
        InventorySlot slot = findSlot(type);
        if (slot == null || count <= 0 || slot.count < count)
        {
            return false;
        }
        slot.count -= count;
        if (slot.count == 0)
        {
            // A slot emptied here is removed, so takeItem never leaves a zero count behind.
            items.Remove(slot);
        }
        InventorySystem.Singleton.addItem(type, count, true);
        return true;
    }

    public void forceButtonHide()
    {
        bNoButton = true;
        destroyButton();
    }

    public void forceButtonShow()
    {
        bNoButton = false;
        setupButton();
    }

    public void destroyButton()
    {
        if (but == null) return;
        Destroy(but.gameObject);
        but = null;
    }

    public void OnDestroy()
    {
        destroyButton();
    }

    void setupButton()
    {
        if (bNoButton)
        {
            destroyButton();
            return;
        }
        if (but == null)
        {
            but = UIGamePlayMain.Singleton.createButton3D();
        }
        but.SetButton3DPos(transform.position + Vector3.up * 0.4f);
        but.SetOwner(gameObject);
        but.SetButton3DText("Open");
        but.gameObject.active = true;
    }

    public void OnClicked3DText()
    {
        UIInventory.Singleton.OpenMovingItemsWindowEx(this);
    }

    void Start()
    {
        setupButton();
    }

    void Update()
    {
        if (but != null)
            but.SetButton3DPos(transform.position + Vector3.up * 0.4f);
    }

    public void readFrom(BinaryReader br)
    {
        // Clearing first makes loading replace the contents; the read must follow writeTo's int32
        // layout exactly, and a count of 0 leaves the chest empty.
        items.Clear();
        int n = br.ReadInt32();
        for (int i = 0; i < n; i++)
        {
            InventorySlot slot = new InventorySlot();
            slot.type = (ItemType)br.ReadInt32();
            slot.count = br.ReadInt32();
            items.Add(slot);
        }
    }

    public void writeTo(BinaryWriter bw)
    {
        bw.Write(items.Count);
        for (int i = 0; i < items.Count; i++)
        {
            bw.Write((int)items[i].type);
            bw.Write(items[i].count);
        }
    }
}
