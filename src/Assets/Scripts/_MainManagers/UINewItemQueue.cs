/*
 * Shows "+count" pop-ups for newly gained items, using a fixed pool of prefab instances, one per
 * entry of Slots, built in Start. OnNewItem fills the first inactive slot. When every slot is
 * showing, it recycles the first child of this transform instead. RespawnItem moves each shown
 * slot to the end of the sibling order, so that first child is the slot shown longest ago.
 */
using UnityEngine;

public class UINewItemQueue : MonoBehaviour {

    public static UINewItemQueue Singleton;
    public UnityEngine.Object Prefab_NewItem;

    public NewQueueItem[] Slots;

    private void Start() {
        // Each element of Slots is replaced with a fresh, hidden, unparented instance; a slot is
        // attached to this transform only when it is first shown.
        for (int i = 0; i < Slots.Length; i++) {
            NewQueueItem item = ((GameObject)Instantiate(Prefab_NewItem)).GetComponent<NewQueueItem>();
            item.transform.parent = null;
            item.transform.localScale = Vector3.one;
            item.alpha = 1.0f;
            item.gameObject.SetActive(false);
            Slots[i] = item;
        }
    }

    void Awake() { Singleton = this; }

    /// <summary>
    /// Inserts spaces at camel-case and letter/non-letter boundaries, so "DrinkableWaterMug"
    /// becomes "Drinkable Water Mug" and "Mug2" becomes "Mug 2".
    /// </summary>
    static public string HELPER_FormatFixEnumStringToSpaced(string stringToFix) {
        System.Text.RegularExpressions.Regex r =
                    new System.Text.RegularExpressions.Regex(@"
                (?<=[A-Z])(?=[A-Z][a-z]) |
                 (?<=[^A-Z])(?=[A-Z]) |
                 (?<=[A-Za-z])(?=[^A-Za-z])", System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace);
        return r.Replace(stringToFix, " ");
    }

    void RespawnItem(NewQueueItem slot, ItemType itemtype, int count) {
        slot.gameObject.SetActive(true);
        slot.gameObject.transform.parent = transform;
        slot.gameObject.transform.localScale = Vector3.one;
        slot.alpha = 1.0f;

        ItemInfo info = ItemSystem.API_GetItemInfo(itemtype);

        if (info != null) {
            slot.Name.text = info.Name;
        } else {
            // Items without registered info fall back to their enum name, made readable with
            // spaces.
            slot.Name.text = HELPER_FormatFixEnumStringToSpaced(itemtype.ToString());
        }

        slot.Num.text = "+" + count;

        slot.gameObject.transform.SetSiblingIndex(Slots.Length);
    }

    public void OnNewItem(ItemType type, int count) {

        bool isDisplayed = false;
        foreach (NewQueueItem slot in Slots) {
            if (!slot.gameObject.active) {
                RespawnItem(slot, type, count);
                isDisplayed = true;
                break;
            }
        }

        if (!isDisplayed) {
            Transform item = transform.GetChild(0);

            if (item != null) {
                RespawnItem(item.gameObject.GetComponent<NewQueueItem>(), type, count);
            } else {
                RespawnItem(Slots[Slots.Length - 1], type, count);
            }

        }
    }


}
