/*
 * Drives the gameplay item UI, keeping six screens in step with the inventory, crafting, build and
 * chest systems: a quick-inventory bar, a paged inventory window, a crafting window, an item shop,
 * a buildable-requirements panel and a chest transfer window. Each screen is built from copies of
 * Prefab_ItemInfoBox that are destroyed and rebuilt whenever its contents change. Windows open
 * through HideAllWindows first, which closes every other window and restores the HUD, and they
 * stay closed unless UIGamePlayMain reports game-menu mode. The IsInventoryOpened and
 * IsCraftOpened flags gate the refresh work. After Init, AutoUpdater refreshes counts and colours
 * every half second.
 */
using Facebook.Unity;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class UIInventory : IUIController {
    /// <summary>
    /// Assigned in Init, so other code can only reach this instance through it after Init has run.
    /// </summary>
    public static UIInventory Singleton;

    public GameObject WindowQuickInventory;
    public GameObject WindowInventory;
    /// <summary>
    /// Several refresh methods return early while this is false, so it must be set before they are
    /// called.
    /// </summary>
    public bool IsInventoryOpened;
    public bool IsCraftOpened;

    public Object Prefab_ItemInfoBox;
    public ItemInfoBox DraggingInvItem;
    public IconData Icons;

    public Button BackPage;
    public Button NextPage;

    public Button ButtonShowCraft;
    public Button ButtonShowInv;

    private List<ItemInfoBox> InventoryItems = new List<ItemInfoBox>();

    /// <summary>
    /// Number of inventory slots shown on one page; SetInventoryPage uses it for both the page
    /// count and the first slot index.
    /// </summary>
    private int itemsPerPage = 12;
    /// <summary>
    /// Zero-based index of the inventory page shown; the label displays it plus one.
    /// </summary>
    private int page;
    public Button ButtonCloseInventoryWindows;
    public Transform InventoryWindowContent;
    public Text PageNum;

    /// <summary>
    /// Number of quick-inventory boxes Init creates; index 0 becomes the hands slot.
    /// </summary>
    private int quickInvSlotsNum = 6;
    public Transform QuickInvContent;
    public List<ItemInfoBox> QuickInventoryItems = new List<ItemInfoBox>();
    public GameObject QuickInvWindow;

    public GameObject InventorySelectedItemWindow;
    public Text InventorySelectedItemDesc, InventorySelectedItemName;

    public Transform CraftWindowContent;
    public GameObject CraftWindow;
    public Text CraftableItemInfo;
    public List<ItemInfoBox> CraftableItems = new List<ItemInfoBox>();
    public Transform RequiredItemsToCraftContent;
    public List<ItemInfoBox> RequiredItemsToCraftList = new List<ItemInfoBox>();
    /// <summary>
    /// Set by ShowInfoCraftableItem and crafted by CraftSelectedCraftableItem.
    /// </summary>
    private ItemType SelectedCraftableItem;

    public GameObject CraftWindowSubwindowInfo;
    public Text CraftableItemDesc;
    public Transform BuyableWindowContent;

    public GameObject WindowItemShop;
    public GameObject WindowItemShopInfo;
    public GameObject WindowGoldShop;
    /// <summary>
    /// Tracks the shop window so ToggleItemShop can flip between showing and hiding it.
    /// </summary>
    private bool IsItemShopVisible;

    private ItemType ItemShop_SelectedItemType;
    public Text ItemShop_ItemName;
    public Text ItemShop_ItemDesc;
    /// <summary>
    /// Runs every 0.5 s from the InvokeRepeating call in Init. The counts are refreshed before the
    /// colours, so slots emptied by UpdateQuickInventoryItemsCount are already cleared. Each step
    /// returns early or does nothing when its window is closed.
    /// </summary>
    private void AutoUpdater() {
        UpdateInventoryItemsCount();
        UpdateQuickInventoryItemsCount();

        UpdateRequiredCraftItems();
        UpdateInventoryItemsColor();

        UpdateCraftableItems();
        UpdateBuildableInfo();
    }

    public InputField ItemShop_Amount;
    public int ItemShop_ItemAmount;

    public Text ItemShop_GoldTxt;
    public int ItemShop_GoldPrice;

    public GameObject Window_Buildable;
    public Transform Window_Buildable_Content;
    public List<ItemInfoBox> Window_Buildable_Reqs = new List<ItemInfoBox>();
    public Text Buidlable_Window_Building_Item_Name;

    public GameObject MovingItemsWindow;
    public bool IsMovingItemsWindowOpened;

    public Transform MovingItemsLeftContent;
    public List<ItemInfoBox> MovingItemsLefts = new List<ItemInfoBox>();
    public Transform MovingItemsRightContent;
    public Text MovingItemsRightName;

    public List<ItemInfoBox> MovingItemsRights = new List<ItemInfoBox>();
    private Chest MovingItemsSrc;
    private ItemInfoBox MovingItemsSelected;
    private int MovingItems_ItemAmount;
    public InputField MovingItems_AmountInput;
    #region "UI_Manage"

    /// <summary>
    /// Closes every item window and also asks UIGamePlayMain to show an ad.
    /// </summary>
    public void Clicked_CloseInvWindows() {
        HideAllWindows();
        UIGamePlayMain.Singleton.ShowAd("video", null, true);
    }
    public void OnSelectedItemInInv(ItemInfoBox item) {
        InventorySelectedItemWindow.SetActive(true);
        InventorySelectedItemDesc.text = item.Desc;
        InventorySelectedItemName.text = item.Name.text;
    }
    /// <summary>
    /// Gives every inventory box whose item type matches the player's active item a light green
    /// background and every other box white. Each box keeps its current alpha. Does nothing while
    /// the inventory window is closed.
    /// </summary>
    public void UpdateInventoryItemsColor() {
        if (IsInventoryOpened == false) return;
        foreach (ItemInfoBox itemx in InventoryItems) {
            if (itemx.HoldingItemType == PlayerSystem.Singleton.getActiveItem()) {
                Color olda = itemx.BgImg.color;
                Color z = new Color(184.0f / 255.0f, 1.0f, 178.0f / 255.0f);
                z.a = olda.a;
                itemx.BgImg.color = z;
            }
            else {
                Color olda = Color.white;
                olda.a = itemx.BgImg.color.a;
                itemx.BgImg.color = olda;
            }
        }
    }
    /// <summary>
    /// Colours each craftable box green when the inventory holds at least the required count of
    /// every ingredient, and red otherwise. For example, a recipe that needs 3 of one type while
    /// the inventory holds 2 stops at that ingredient and turns red.
    /// </summary>
    public void UpdateCraftableItems() {
        if (IsCraftOpened == true) {
            foreach (ItemInfoBox itemx in CraftableItems) {
                bool canCraft = true;
                for (int x = 0; x < itemx.craftableDef.reqTypes.Length; x++) {
                    int reqc = itemx.craftableDef.reqCnts[x];
                    ItemType reqt = itemx.craftableDef.reqTypes[x];
                    int a = InventorySystem.Singleton.getItemCount(reqt);

                    if (a < reqc) {
                        canCraft = false;
                        break;
                    }
                }

                if (canCraft) {
                    Color rgb = Color.green;
                    itemx.BgImg.color = rgb;
                }
                else {
                    Color rgb = Color.red;
                    itemx.BgImg.color = rgb;
                }
            }
        }
    }
    /// <summary>
    /// Quick-bar highlight. A non-hands slot holding None is drawn half-transparent white. A slot
    /// matching the active item is drawn light green, and any other slot is drawn opaque white. The
    /// hands slot holds None, so it is highlighted when the active item is ItemType.None.
    /// </summary>
    public void LightUsingItemInQuickInv() {
        foreach (ItemInfoBox itemx in QuickInventoryItems) {
            if (itemx.HoldingItemType == ItemType.None && itemx.areQuickInvHands == false) {
                Color olda = Color.white;
                olda.a = 0.5f;
                itemx.BgImg.color = olda;
            }
            else {
                if (itemx.HoldingItemType == PlayerSystem.Singleton.getActiveItem()) {
                    Color rgb = new Color(184.0f / 255.0f, 1.0f, 178.0f / 255.0f);
                    itemx.BgImg.color = rgb;
                }
                else {
                    Color olda = Color.white;
                    itemx.BgImg.color = olda;
                }
            }
        }
    }
    private void UpdateInventoryItemsCount() {
        if (IsInventoryOpened == false) return;
        foreach (ItemInfoBox Item in InventoryItems) {
            Item.UpdateCount();
        }
    }
    /// <summary>
    /// Refreshes only the requirement boxes of the recipe currently shown, and only while the craft
    /// window is open.
    /// </summary>
    private void UpdateRequiredCraftItems() {
        if (IsCraftOpened == false) return;
        foreach (ItemInfoBox Item in RequiredItemsToCraftList) {
            Item.UpdateCount();
        }
    }
    /// <summary>
    /// Runs even when the inventory window is closed. The hands slot is skipped. A slot whose item
    /// count has dropped to 0 is reset to None and fully redrawn, so using up an item empties its
    /// quick-bar slot within half a second.
    /// </summary>
    private void UpdateQuickInventoryItemsCount() {
        foreach (ItemInfoBox Item in QuickInventoryItems) {
            if (Item.areQuickInvHands == false) {
                if (InventorySystem.Singleton.getItemCount(Item.HoldingItemType) == 0) {
                    Item.HoldingItemType = ItemType.None;
                    Item.UpdateData();
                }
                else {
                    Item.UpdateCount(); //updates item count...
                }
            }
        }
    }
    /// <summary>
    /// Hides every item window and the buttons that open them while another menu is on screen;
    /// OnMenuClosed shows them again.
    /// </summary>
    public override void OnMenuOpened() {
        HideAllWindows();
        ButtonShowInv.gameObject.SetActive(false);
        ButtonShowCraft.gameObject.SetActive(false);
        QuickInvWindow.SetActive(false);
    }
    public override void OnMenuClosed() {
        ButtonShowInv.gameObject.SetActive(true);
        ButtonShowCraft.gameObject.SetActive(true);
        QuickInvWindow.SetActive(true);
    }
    /// <summary>
    /// Shows the quick bar again, because Init leaves it inactive.
    /// </summary>
    public override void OnMapLoaded() {
        WindowQuickInventory.SetActive(true);
    }
    #endregion

    /// <summary>
    /// The flag is flipped first. ShowInventory then resets it through HideAllWindows and sets it
    /// to true only if game-menu mode allows the window to open.
    /// </summary>
    public void ToggleInventoryShow() {
        IsInventoryOpened = !IsInventoryOpened;
        if (IsInventoryOpened == true) ShowInventory();
        else HideInventory();
    }
    public void ToggleCraftShow() {
        IsCraftOpened = !IsCraftOpened;
        if (IsCraftOpened == true) OpenCraftWindow();
        else CloseCraftWindow();
    }
    /// <summary>
    /// Handled as a Unity per-frame message. The quick-bar highlight follows the active item only
    /// while the inventory is closed; ShowInventory recolours it once when the inventory opens.
    /// </summary>
    private void Update() {
        if (IsInventoryOpened == false) {
            LightUsingItemInQuickInv();
        }
    }
    /// <summary>
    /// Closes the chest, gold shop, craft, inventory, gold-purchase and item-shop windows, then
    /// shows the quick bar and the HUD. Every Show and Open method calls this first, so only one
    /// item window is open at a time.
    /// </summary>
    public void HideAllWindows() {
        QuickInvWindow.SetActive(true);
        CloseMovingItemsWindow();
        HideGoldShopWindow();
        CloseCraftWindow();
        HideInventory();
        UIGamePlayMain.Singleton.CloseGoldPurchables();
        HideItemShop();
        ButtonCloseInventoryWindows.gameObject.SetActive(false);
        UIGamePlayMain.Singleton.Hud.SetActive(true);
    }
    /// <summary>
    /// IsCraftOpened is set before UpdateCraftableItems is called, because that method does nothing
    /// while the flag is false.
    /// </summary>
    public void OpenCraftWindow() {
        HideAllWindows();
        if (UIGamePlayMain.Singleton.IsGameMenuMode == false) return;
        CraftWindow.gameObject.SetActive(true);
        ButtonCloseInventoryWindows.gameObject.SetActive(true);
        IsCraftOpened = true;
        UIGamePlayMain.Singleton.Hud.SetActive(false);
        UpdateCraftableItems();
    }
    private void CloseCraftWindow() {
        CraftWindow.gameObject.SetActive(false);
        IsCraftOpened = false;
        ButtonCloseInventoryWindows.gameObject.SetActive(false);
        UIGamePlayMain.Singleton.Hud.SetActive(true);
    }
    /// <summary>
    /// Out-of-range pages are handled by SetInventoryPage, which ignores negative values and pulls
    /// high values back to the last page.
    /// </summary>
    public void NextInventoryPage() {
        SetInventoryPage(page + 1);
    }

    public void BackInventoryPage() {
        SetInventoryPage(page - 1);
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so each box is detached from its parent first
    /// to take it out of the layout right away.
    /// </summary>
    private void RemoveAllInventoryItems() {
        foreach (ItemInfoBox Item in InventoryItems) {
            Item.gameObject.transform.SetParent(null);
            Destroy(Item.gameObject);
        }
        InventoryItems.Clear();
    }

    private void RefreshInventoryPage() {
        SetInventoryPage(this.page);
    }
    /// <summary>
    /// Rebuilds the current page while the inventory is open, so a newly registered slot appears
    /// immediately.
    /// </summary>
    public override void OnSlotRegistered() {
        if (IsInventoryOpened == true) RefreshInventoryPage();
    }
    /// <summary>
    /// Rebuilds the inventory page. Take 25 slots at 12 per page: that gives ceil(25/12) = 3 pages.
    /// A request for page 10 is lowered to index 2, whose first slot id is 24, so one box is
    /// created and the label reads "3/3". Negative requests are ignored and leave the current page
    /// as it is.
    /// </summary>
    private void SetInventoryPage(int requestedPage) {
        if (requestedPage < 0) return;

        int slotsCnt = InventorySystem.Singleton.slots.Count;
        int maxPagesCount = (int)Mathf.Ceil(slotsCnt / (float)itemsPerPage);

        // Decrements until the index is below the page count; with zero slots this ends at -1,
        // which the next check turns back into 0.
        for (; requestedPage + 1 > maxPagesCount; requestedPage--) ; //If trying to set page 10/3 set to (3-1(cause arr starts from 0 ))
        if (maxPagesCount == 0) {
            requestedPage = 0;
        }
        // The back and next buttons are disabled on the first and last pages.
        if (requestedPage == 0) BackPage.interactable = false;
        else BackPage.interactable = true;

        if (requestedPage + 1 == maxPagesCount) NextPage.interactable = false;
        else NextPage.interactable = true;

        //Requested page number here is correct

        int startId = requestedPage * itemsPerPage;

        // Old boxes are destroyed before the new page is built, so InventoryItems only ever holds
        // the boxes of the page on screen.
        RemoveAllInventoryItems();
        if (slotsCnt > 0) {
            int slotId = startId;
            for (int i = 0; i < itemsPerPage; i++) {
                // The last page can hold fewer than itemsPerPage slots; this check stops box
                // creation past the end of the slot list.
                if (InventorySystem.Singleton.slots.Count > slotId) {
                    InventorySlot slot = InventorySystem.Singleton.slots[slotId];
                    if (slot != null) {
                        GameObject obj_ = GameObject.Instantiate(this.Prefab_ItemInfoBox) as GameObject;
                        ItemInfoBox item = obj_.GetComponent<ItemInfoBox>();
                        item.transform.SetParent(InventoryWindowContent.transform);
                        item.transform.localScale = Vector3.one;
                        item.HoldingItemType = slot.type;
                        item.State = ItemInfoBoxType.Inventory;
                        item.UpdateData();
                        InventoryItems.Add(item);
                        slotId++;
                    }
                }
            }
        }

        // With no slots the label still reads "1/1" instead of "1/0".
        int fixedMaxPagesCount = maxPagesCount;

        if (maxPagesCount == 0) {
            fixedMaxPagesCount = 1;
        }

        this.page = requestedPage;
        PageNum.text = (page + 1) + "/" + fixedMaxPagesCount;
    }
    /// <summary>
    /// Destroys the page boxes as well as hiding the window, so reopening always rebuilds the page
    /// from the current inventory slots.
    /// </summary>
    private void HideInventory() {
        IsInventoryOpened = false;
        ButtonCloseInventoryWindows.gameObject.SetActive(false);
        WindowInventory.SetActive(false);
        RemoveAllInventoryItems();
        UIGamePlayMain.Singleton.Hud.SetActive(true);
    }
    /// <summary>
    /// HideAllWindows clears IsInventoryOpened, and it is set again only after the page is built.
    /// It must be true before UpdateInventoryItemsColor runs, because that method returns early
    /// otherwise. The stored page index is reused, so the window reopens on the last viewed page.
    /// </summary>
    public void ShowInventory() {
        HideAllWindows();
        InventorySelectedItemWindow.SetActive(false);
        if (UIGamePlayMain.Singleton.IsGameMenuMode == false) return;
        WindowInventory.SetActive(true);
        ButtonCloseInventoryWindows.gameObject.SetActive(true);
        SetInventoryPage(page);
        IsInventoryOpened = true;
        Singleton.LightUsingItemInQuickInv();
        Singleton.UpdateInventoryItemsColor();
        UIGamePlayMain.Singleton.Hud.SetActive(false);
    }
    /// <summary>
    /// Empties every quick-bar box and marks the first one as the hands slot, matching the layout
    /// Init builds.
    /// </summary>
    public void API_ResetUIQuickInventory() {
        int index = 0;
        foreach (ItemInfoBox itemBox in QuickInventoryItems) {
            itemBox.HoldingItemType = ItemType.None;
            itemBox.State = ItemInfoBoxType.QuickInventory;
            if (index == 0) {
                itemBox.areQuickInvHands = true;
            }
            itemBox.UpdateData();
            index++;
        }
    }
    /// <summary>
    /// Must run before the other methods: it sets Singleton, builds the quick bar and starts
    /// AutoUpdater. The quick bar is built while its window is active and is then hidden until
    /// OnMapLoaded.
    /// </summary>
    public override void Init() {
        ItemInfoBox.IsDraggingAnyItem = false;
        Singleton = this;
        WindowQuickInventory.SetActive(true);
        CraftWindowSubwindowInfo.SetActive(false);
        ButtonShowInv.gameObject.SetActive(false);
        ButtonShowCraft.gameObject.SetActive(false);

        //Quick Inv

        for (int i = 0; i < quickInvSlotsNum; i++) {
            // Quick-bar boxes are scaled to 0.9 and stay alive for the whole session; only their
            // item types change.
            GameObject obj_ = GameObject.Instantiate(this.Prefab_ItemInfoBox) as GameObject;
            ItemInfoBox item = obj_.GetComponent<ItemInfoBox>();
            item.transform.SetParent(QuickInvContent.transform);
            item.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            item.HoldingItemType = ItemType.None;
            item.State = ItemInfoBoxType.QuickInventory;
            if (i == 0) {
                item.areQuickInvHands = true;
            }
            item.UpdateData();
            QuickInventoryItems.Add(item);
        }

        WindowQuickInventory.SetActive(false);
        // Calls AutoUpdater by name, first after 0.5 s and then every 0.5 s.
        InvokeRepeating("AutoUpdater", 0.5f, 0.5f);
    }

    /// <summary>
    /// Handled as a Unity start message. Creates one craftable box per CraftSystem recipe, in the
    /// same order as the recipes, then fills the item shop.
    /// </summary>
    private void Start() {
        for (int i = 0; i < CraftSystem.Singleton.defs.Count; i++) {
            GameObject obj_ = GameObject.Instantiate(this.Prefab_ItemInfoBox) as GameObject;
            // These boxes lose the prefab's EventTrigger component, so they do not carry its event
            // handlers.
            Destroy(obj_.GetComponent<UnityEngine.EventSystems.EventTrigger>());
            CraftableDef cdef = CraftSystem.Singleton.defs[i];

            ItemInfoBox item = obj_.GetComponent<ItemInfoBox>();
            item.transform.SetParent(CraftWindowContent.transform);
            item.transform.localScale = Vector3.one;
            item.craftableDef = cdef;
            item.HoldingItemType = cdef.createdType;
            item.State = ItemInfoBoxType.CraftableItem;
            item.UpdateData();
            CraftableItems.Add(item);
        }

        InitItemShop();
    }
    /// <summary>
    /// While an inventory item is dragged, every non-hands quick slot turns red if that item type
    /// is already on the quick bar and green if it is not; the hands slot stays white.
    /// </summary>
    public void OnStartedDraggingInventoryItem(ItemInfoBox draggableItem) {
        bool isItemTypeInQuickInv = IsItemOfTypeInQuickInv(draggableItem.HoldingItemType);
        foreach (ItemInfoBox itemx in QuickInventoryItems) {
            if (itemx.areQuickInvHands == false)
            {
                if (isItemTypeInQuickInv) {
                    itemx.BgImg.color = Color.red;
                }
                else {
                    itemx.BgImg.color = Color.green;
                }
            }
            else {
                itemx.BgImg.color = Color.white;
            }
        }
    }
    /// <summary>
    /// Linear search of the quick bar. A query for ItemType.None matches any empty slot, including
    /// the hands slot.
    /// </summary>
    public bool IsItemOfTypeInQuickInv(ItemType type) {
        foreach (ItemInfoBox itemBox in QuickInventoryItems) {
            if (type == itemBox.HoldingItemType) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Resets the drag colours (empty slots half-transparent, filled slots opaque), then reapplies
    /// the active-item highlight on top.
    /// </summary>
    public void OnEndDraggingInventoryItem() {
        foreach (ItemInfoBox itemx in QuickInventoryItems) {
            if (itemx.areQuickInvHands == false)
            {
                if (itemx.HoldingItemType == ItemType.None) {
                    Color oldaa = Color.white;
                    oldaa.a = 0.5f;
                    itemx.BgImg.color = oldaa;
                }
                else {
                    Color oldaa = Color.white;
                    oldaa.a = 1.0f;
                    itemx.BgImg.color = oldaa;
                }
            }
        }
        LightUsingItemInQuickInv();
    }
    public List<ItemInfoBox> GetQuickInvSlots() {
        return QuickInventoryItems;
    }
    /// <summary>
    /// Crafts whatever ShowInfoCraftableItem last stored, then asks UIGamePlayMain to show an ad.
    /// </summary>
    public void CraftSelectedCraftableItem() {
        CraftSystem.Singleton.craft_item(SelectedCraftableItem);
        UIGamePlayMain.Singleton.ShowAd("video", null, true);
    }
    /// <summary>
    /// Replaces the requirement list with one box per ingredient, at 0.8 scale and with its button
    /// disabled. Each box carries the required count in NeededCountForCraft. It also records the
    /// item for CraftSelectedCraftableItem.
    /// </summary>
    public void ShowInfoCraftableItem(ItemInfoBox item) {
        CraftableItemInfo.text = item.Name.text;

        foreach (ItemInfoBox itemx in RequiredItemsToCraftList) {
            itemx.transform.SetParent(null);
            Destroy(itemx.gameObject);
        }
        RequiredItemsToCraftList.Clear();

        CraftWindowSubwindowInfo.SetActive(true);
        CraftableItemDesc.text = item.Desc;

        SelectedCraftableItem = item.HoldingItemType;

        for (int x = 0; x < item.craftableDef.reqTypes.Length; x++) {
            GameObject obj_ = GameObject.Instantiate(this.Prefab_ItemInfoBox) as GameObject;
            Destroy(obj_.GetComponent<UnityEngine.EventSystems.EventTrigger>());
            obj_.GetComponent<Button>().enabled = false;
            ItemInfoBox itemxx = obj_.GetComponent<ItemInfoBox>();
            itemxx.transform.SetParent(RequiredItemsToCraftContent.transform);
            itemxx.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            itemxx.HoldingItemType = item.craftableDef.reqTypes[x];
            itemxx.State = ItemInfoBoxType.CraftInfo;
            itemxx.NeededCountForCraft = item.craftableDef.reqCnts[x];
            itemxx.UpdateData();
            RequiredItemsToCraftList.Add(itemxx);
        }
    }
    #region "Item_Shop"
    public void ShowItemShop() {
        HideAllWindows();
        if (UIGamePlayMain.Singleton.IsGameMenuMode == false) return;
        WindowItemShop.SetActive(true);
        this.IsItemShopVisible = true;
        UIGamePlayMain.Singleton.Hud.SetActive(false);
    }
    public void HideItemShop() {

        WindowItemShop.SetActive(false);
        this.IsItemShopVisible = false;
        UIGamePlayMain.Singleton.Hud.SetActive(true);
    }
    /// <summary>
    /// Same pattern as the other toggles: the flag flips, then the Show or Hide method sets it to
    /// its final value.
    /// </summary>
    public void ToggleItemShop() {
        IsItemShopVisible = !IsItemShopVisible;
        if (IsItemShopVisible == true) ShowItemShop();
        else HideItemShop();
    }
    /// <summary>
    /// Charges ItemShop_GoldPrice as last computed by UpdateBuyableInfo. Only when Main.TryTakeGold
    /// succeeds are the items added, a notification shown and the first-purchase achievement
    /// reported. A zero amount returns without trying.
    /// </summary>
    public void RequestBuyActualBuyableItem() {
        if (ItemShop_ItemAmount == 0) return;
        if (Main.TryTakeGold(ItemShop_GoldPrice)) {
            InventorySystem.Singleton.addItem(ItemShop_SelectedItemType, ItemShop_ItemAmount, false);
            UIGamePlayMain.Singleton.API_ShowNotification("You have bought " + ItemShop_ItemName.text + " (Amount: " + ItemShop_ItemAmount + "). It's now in your inventory!");
            ScoreSystem.ReportFinishedAchievment(GameAchievment.BuyFirstItemForGold);
        }
    }
    public void RequestShowBuyGoldWindowFromBuyableItemWidnow() {
        WindowGoldShop.SetActive(true);
    }
    /// <summary>
    /// The amount is clamped first, then the price and the input field are recomputed from it.
    /// </summary>
    public void ItemShopIncreseAmount() {
        ValidateItemAmountNum(ItemShop_ItemAmount + 1);
        UpdateBuyableInfo();
    }
    /// <summary>
    /// Clamps to the range 1 to 1,000,000, so decreasing from 1 gives 0, which is raised back to 1.
    /// </summary>
    private void ValidateItemAmountNum(int amount) {
        if (amount < 1) amount = 1;
        if (amount > 1000000) amount = 1000000;
        ItemShop_ItemAmount = amount;
    }
    /// <summary>
    /// Text that does not parse as an integer is ignored and the previous amount is kept. Parsed
    /// values are clamped, and UpdateBuyableInfo writes the clamped value back, so "0" becomes "1".
    /// </summary>
    public void OnItemAmountChangedFromUI(string newAmount) {
        int value;
        bool isSuccess = int.TryParse(newAmount, out value);
        if (isSuccess) {
            ValidateItemAmountNum(value);
            UpdateBuyableInfo();
        }
    }
    /// <summary>
    /// Price is the per-item gold value times the amount; for example, 15 gold each times 3 gives
    /// 45, shown as "45 Gold".
    /// </summary>
    private void UpdateBuyableInfo() {
        ItemShop_Amount.text = ItemShop_ItemAmount.ToString();
        ItemShop_GoldPrice = ItemSystem.Singleton.getGoldValue(ItemShop_SelectedItemType) * ItemShop_ItemAmount;
        ItemShop_GoldTxt.text = ItemShop_GoldPrice + " Gold";
    }
    public void ItemShopDecreseAmount() {
        ValidateItemAmountNum(ItemShop_ItemAmount - 1);
        UpdateBuyableInfo();
    }
    /// <summary>
    /// Resets the amount to 1 and recomputes the price for the newly selected type before the info
    /// panel is used.
    /// </summary>
    public void OnSelectedBuyableItem(ItemInfoBox item) {
        ItemShop_ItemAmount = 1;
        ItemShop_GoldPrice = 0;
        ItemShop_SelectedItemType = item.HoldingItemType;
        WindowItemShopInfo.SetActive(true);
        
        ItemShop_ItemDesc.text = item.Desc;
        ItemShop_ItemName.text = item.Name.text;

        ValidateItemAmountNum(1);
        UpdateBuyableInfo();
    }
    /// <summary>
    /// Creates one buyable box for each integer below 35 cast to ItemType, skipping None, Barrel
    /// and FloatingWoodenBox. The boxes are not kept in a list, so they stay until their parent is
    /// destroyed.
    /// </summary>
    private void InitItemShop() {
        for (int i = 0; i < 35; i++) {
            switch ((ItemType)i) {
                case ItemType.None:
                case ItemType.Barrel:
                case ItemType.FloatingWoodenBox:
                    continue;
            }

            GameObject go = GameObject.Instantiate(this.Prefab_ItemInfoBox) as GameObject;
            Destroy(go.GetComponent<UnityEngine.EventSystems.EventTrigger>());
            ItemInfoBox itemxx = go.GetComponent<ItemInfoBox>();
            itemxx.transform.SetParent(BuyableWindowContent.transform);
            itemxx.transform.localScale = Vector3.one;
            itemxx.HoldingItemType = (ItemType)i;
            itemxx.State = ItemInfoBoxType.BuyableItem;
            itemxx.UpdateData();
        }
    }
    public void HideGoldShopWindow() {
        WindowGoldShop.SetActive(false);
    }
    #endregion
    public void OnClickedNextBuildable() {
        ReRenderBuildableWindow();
    }
    /// <summary>
    /// Inserts a space at three kinds of boundary: before the last capital of a capital run that is
    /// followed by a lowercase letter ("HTMLParser" becomes "HTML Parser"); between any non-capital
    /// and a capital ("WoodenFloor" becomes "Wooden Floor"); and between a letter and a non-letter
    /// ("Item2" becomes "Item 2"). No space is added at the start of the string.
    /// </summary>
    public static string HELPER_FormatFixEnumStringToSpaced(string stringToFix) {
        Regex r = new Regex(@"
                (?<=[A-Z])(?=[A-Z][a-z]) |
                 (?<=[^A-Z])(?=[A-Z]) |
                 (?<=[A-Za-z])(?=[^A-Za-z])", RegexOptions.IgnorePatternWhitespace);

        string finalString = r.Replace(stringToFix, " ");
        return finalString;
    }
    #region "Buildable_Win"
    public void ShowBuildableWindow() {
        Window_Buildable.SetActive(true);
    }
    public void HideBuildableWindow() {
        Window_Buildable.SetActive(false);
    }
    /// <summary>
    /// Called by AutoUpdater; while the panel is hidden the requirement boxes are left unchanged.
    /// </summary>
    public void UpdateBuildableInfo() {
        if (this.Window_Buildable.active == false) return;
        foreach (ItemInfoBox itemxx in Window_Buildable_Reqs) {
            itemxx.UpdateData();
        }
    }
    /// <summary>
    /// Rebuilds the panel for the active buildable; when there is none, the current panel is left
    /// as it is. Floor_Catcher gets a fixed label. Other names have their underscores removed
    /// before spacing, because keeping them would add a space on both sides; "Wall_Wood", for
    /// example, would become "Wall _ Wood" instead of "Wall Wood".
    /// </summary>
    public void ReRenderBuildableWindow() {
        Buildable buidlable = BuildSystem.Singleton.getActiveBuildable();
        if (buidlable == null) return;

        foreach (ItemInfoBox itemx in Window_Buildable_Reqs) {
            itemx.transform.SetParent(null);
            Destroy(itemx.gameObject);
        }
        Window_Buildable_Reqs.Clear();

        Window_Buildable.SetActive(true);
        if (buidlable.type == BuildableType.Floor_Catcher) {
            this.Buidlable_Window_Building_Item_Name.text = "Items Net";
        }
        else {
            this.Buidlable_Window_Building_Item_Name.text = HELPER_FormatFixEnumStringToSpaced(buidlable.type.ToString().Replace("_", string.Empty));
        }

        for (int x = 0; x < buidlable.reqTypes.Length; x++) {
            GameObject go = GameObject.Instantiate(this.Prefab_ItemInfoBox) as GameObject;
            Destroy(go.GetComponent<UnityEngine.EventSystems.EventTrigger>());
            go.GetComponent<Button>().enabled = false;
            // With raycast blocking off, these display-only boxes let pointer events pass through
            // to whatever lies behind them.
            go.GetComponent<CanvasGroup>().blocksRaycasts = false;
            ItemInfoBox itemxx = go.GetComponent<ItemInfoBox>();
            itemxx.transform.SetParent(Window_Buildable_Content.transform);
            itemxx.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            itemxx.HoldingItemType = buidlable.reqTypes[x];
            itemxx.State = ItemInfoBoxType.CraftInfo;
            itemxx.NeededCountForCraft = buidlable.reqCnts[x];
            itemxx.UpdateData();
            Window_Buildable_Reqs.Add(itemxx);
        }
    }
    #endregion

    #region "Moving_Items_Window"
    public void MovingItems_IncreseAmount() {
        MovingItems_ValidatemItemAmountNum(MovingItems_ItemAmount + 1);
        MovingItems_UpdateFieldInput();
    }
    /// <summary>
    /// Writes the stored amount back into the input field.
    /// </summary>
    private void MovingItems_UpdateFieldInput() {
        this.MovingItems_AmountInput.text = MovingItems_ItemAmount.ToString();
    }
    private void MovingItems_ValidatemItemAmountNum(int amount) {
        if (amount < 1) amount = 1;
        if (amount > 1000000) amount = 1000000;
        MovingItems_ItemAmount = amount;
    }
    /// <summary>
    /// Invalid text is ignored. A valid value is clamped to 1 to 1,000,000, but only the stored
    /// amount changes; the input field is not rewritten here.
    /// </summary>
    public void MovingItems_OnItemAmountChangedFromUI(string newAmount) {
        int value;
        bool isSuccess = int.TryParse(newAmount, out value);
        if (isSuccess) {
            MovingItems_ValidatemItemAmountNum(value);
        }
    }
    public void MovingItems_DecreseAmount() {
        MovingItems_ValidatemItemAmountNum(MovingItems_ItemAmount - 1);
        MovingItems_UpdateFieldInput();
    }
    public void MovingItems_RemoveInLeft() {
        foreach (ItemInfoBox itemxx in MovingItemsLefts) {
            itemxx.transform.SetParent(null);
            Destroy(itemxx.gameObject);
        }
        MovingItemsLefts.Clear();
    }
    public void MovingItems_RemoveInRight() {
        foreach (ItemInfoBox itemxx in MovingItemsRights) {
            itemxx.transform.SetParent(null);
            Destroy(itemxx.gameObject);
        }
        MovingItemsRights.Clear();
    }
    /// <summary>
    /// Left side mirrors every player inventory slot as a box in MovingItemsLeftSide state, then
    /// dims all boxes to show nothing is selected.
    /// </summary>
    private void MovingItems_FetchAndRenderLeft() {
        MovingItems_RemoveInLeft();

        List<InventorySlot> items = InventorySystem.Singleton.slots;
        int allItemsCnts = items.Count;

        for (int x = 0; x < allItemsCnts; x++) {
            InventorySlot itemt = items[x];

            GameObject go = GameObject.Instantiate(this.Prefab_ItemInfoBox) as GameObject;
            Destroy(go.GetComponent<UnityEngine.EventSystems.EventTrigger>());
            ItemInfoBox itemxx = go.GetComponent<ItemInfoBox>();

            itemxx.transform.SetParent(MovingItemsLeftContent.transform);
            itemxx.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            itemxx.HoldingItemType = itemt.type;
            itemxx.State = ItemInfoBoxType.MovingItemsLeftSide;
            itemxx.UpdateData();
            MovingItemsLefts.Add(itemxx);
        }
        MovingItems_DeselectAllFromLeft();
    }
    /// <summary>
    /// Right side mirrors the chest's slots, with each box showing the chest's own count through
    /// CustomItemCount. Returns early when no chest is set.
    /// </summary>
    private void MovingItems_FetchAndRenderRight() {
        if (MovingItemsSrc == null) return;
        MovingItems_RemoveInRight();

        List<InventorySlot> items = MovingItemsSrc.getItems();
        foreach (InventorySlot itemt in items) {
            GameObject go = GameObject.Instantiate(this.Prefab_ItemInfoBox) as GameObject;
            Destroy(go.GetComponent<UnityEngine.EventSystems.EventTrigger>());
            ItemInfoBox itemxx = go.GetComponent<ItemInfoBox>();

            itemxx.transform.SetParent(MovingItemsRightContent.transform);
            itemxx.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            itemxx.HoldingItemType = itemt.type;
            itemxx.CustomItemCount = itemt.count;
            itemxx.State = ItemInfoBoxType.MovingItemsRightSide;
            itemxx.UpdateData();
            MovingItemsRights.Add(itemxx);
        }
        MovingItems_DeselectAllFromRight();
    }
    /// <summary>
    /// Dims every box on both sides and brightens only the chosen one. Its State records which side
    /// it came from, which the move buttons check.
    /// </summary>
    public void MovingItems_OnSelected(ItemInfoBox item) {
        MovingItems_DeselectAllFromLeft();
        MovingItems_DeselectAllFromRight();

        MovingItemsSelected = item;

        (MovingItemsSelected.GetComponent<CanvasGroup>()).alpha = 1.0f;
    }
    private void MovingItems_DeselectAllFromRight() {
        foreach (ItemInfoBox itemxx in MovingItemsRights) {
            (itemxx.GetComponent<CanvasGroup>()).alpha = 0.6f;
        }
    }
    private void MovingItems_DeselectAllFromLeft() {
        foreach (ItemInfoBox itemxx in MovingItemsLefts) {
            (itemxx.GetComponent<CanvasGroup>()).alpha = 0.6f;
        }
    }
    /// <summary>
    /// Only a box selected on the left side can be moved. On success the selection is dropped and
    /// both sides are rebuilt, because the boxes no longer match the contents. A failed add leaves
    /// everything unchanged without a message.
    /// </summary>
    public void MovingItems_Clicked_MoveToRight() {
        if (MovingItemsSelected != null && MovingItemsSelected.State == ItemInfoBoxType.MovingItemsLeftSide) {
            bool isSucess = MovingItemsSrc.tryAddItem(MovingItemsSelected.HoldingItemType, MovingItems_ItemAmount);
            if (isSucess) {
                MovingItemsSelected = null;
                MovingItems_FetchAndRenderRight();
                MovingItems_FetchAndRenderLeft();
            }
        }
        else {
            UIGamePlayMain.Singleton.API_ShowNotification("Select any item!");
        }
    }
    /// <summary>
    /// Mirror of moving to the right: only a right-side box qualifies, and the chest's takeItem
    /// decides success.
    /// </summary>
    public void MovingItems_Clicked_MoveToLeft() {
        if (MovingItemsSelected != null && MovingItemsSelected.State == ItemInfoBoxType.MovingItemsRightSide) {
            bool isSucess = MovingItemsSrc.takeItem(MovingItemsSelected.HoldingItemType, MovingItems_ItemAmount);
            if (isSucess) {
                MovingItemsSelected = null;
                MovingItems_FetchAndRenderRight();
                MovingItems_FetchAndRenderLeft();
            }
        }
        else {
            UIGamePlayMain.Singleton.API_ShowNotification("Selecy any item!");
        }
    }
    /// <summary>
    /// Stores the chest and resets the amount to 1 before any window checks, so both stay set even
    /// when game-menu mode blocks opening. The quick bar is hidden after HideAllWindows, because
    /// that call shows it again.
    /// </summary>
    public void OpenMovingItemsWindowEx(Chest src) {
        MovingItemsSrc = src;
        MovingItems_ItemAmount = 1;
        MovingItems_UpdateFieldInput();

        //Cleaning old instances
        MovingItems_RemoveInLeft();
        // HideAllWindows clears both sides again through CloseMovingItemsWindow, so this only
        // matters for the lists' state before that call.
        MovingItems_RemoveInRight();

        HideAllWindows();
        QuickInvWindow.SetActive(false);
        if (UIGamePlayMain.Singleton.IsGameMenuMode == false) return;

        MovingItemsWindow.SetActive(true);
        IsMovingItemsWindowOpened = true;
        UIGamePlayMain.Singleton.Hud.SetActive(false);

        // The right side is rendered before the left; the left render dims its own boxes
        // afterwards, so both sides start unselected.
        MovingItems_FetchAndRenderRight();
        MovingItems_FetchAndRenderLeft();
    }
    /// <summary>
    /// Destroys both sides' boxes, so reopening always rebuilds them from current inventory and
    /// chest contents.
    /// </summary>
    public void CloseMovingItemsWindow() {
        MovingItems_RemoveInLeft();
        MovingItems_RemoveInRight();

        IsMovingItemsWindowOpened = false;
        MovingItemsWindow.SetActive(false);
        UIGamePlayMain.Singleton.Hud.SetActive(true);
    }
    #endregion
}
