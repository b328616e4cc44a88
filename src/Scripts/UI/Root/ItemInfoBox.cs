/*
 * Shows one item type in a UI box, with icon, name, count and description, and behaves according
 * to its State: quick-inventory slot, inventory entry, craft requirement, craftable, buyable, or
 * one side of moving items. UpdateData refreshes everything from HoldingItemType. Clicks are
 * routed to PlayerSystem or UIInventory depending on State. Dragging starts only from Inventory
 * boxes: a half-transparent clone follows the mouse, and on release a UI raycast finds
 * quick-inventory boxes, other than the hands box, that can take the dragged type. The static
 * IsDraggingAnyItem flag is shared by all boxes and is cleared by any box's cleanup.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemInfoBox : MonoBehaviour
{
	public Image Img;
    public RawImage BgImg;
	public Text Num;
	public Text Name;

	public ItemInfoBoxType State;
	public ItemType HoldingItemType = ItemType.None;
	public string Desc;

	/// <summary>
	/// The clone created by OnBeginDrag, which follows the mouse and is destroyed in
	/// CleanupDraggableInst.
	/// </summary>
	private ItemInfoBox DraggableInst;
	/// <summary>
	/// Shared by every box. It blocks a second drag from starting, is set on each OnDrag and is
	/// cleared by any box's cleanup.
	/// </summary>
	public static bool IsDraggingAnyItem;

	/// <summary>
	/// Marks the quick slot that stands for empty hands. It shows "Hands", can be selected, and is
	/// never a drop target.
	/// </summary>
	public bool areQuickInvHands;


	public CraftableDef craftableDef;




	//if State == CraftInfo
	public int NeededCountForCraft;


    //if State == MovingItemsRightSide, here it's a storage.
    public int CustomItemCount;

    /// <summary>
    /// Chooses the count text by State. Craftable and buyable boxes, and boxes holding None, show
    /// nothing. For craft info, holding 2 of 5 needed shows "2/5" on red, and holding 5 or more
    /// turns it green.
    /// </summary>
    public void UpdateCount()
	{
		if (HoldingItemType == ItemType.None || State == ItemInfoBoxType.CraftableItem ||
            State == ItemInfoBoxType.BuyableItem)
		{
			Num.text = string.Empty;
			return;
		}

        if(State == ItemInfoBoxType.CraftInfo)
        {
            int count = InventorySystem.Singleton.getItemCount(HoldingItemType);
            Num.text = count + "/" + NeededCountForCraft;


            if (count < NeededCountForCraft)
            {
                Color c = Color.red;
                BgImg.color = c;
            }
            else
            {
                Color c = Color.green;
                BgImg.color = c;

            }

            return;
        }

        if(State == ItemInfoBoxType.MovingItemsRightSide)
        {
            // The moving-items right side shows its own stored count instead of the player's
            // inventory count.
            Num.text = CustomItemCount.ToString();
            return;
        }


		// Inventory and quick-inventory boxes show the live inventory count.
		Num.text = InventorySystem.Singleton.getItemCount(HoldingItemType).ToString();
	}



    /// <summary>
    /// Prefers the name from ItemSystem. Otherwise it falls back to the enum name with spaces
    /// inserted.
    /// </summary>
    void UpdateNameBasedOnInfo()
    {
        var info = ItemSystem.API_GetItemInfo(HoldingItemType);
        if(info != null)
        {
            Name.text = info.Name;
        }
        else
        {
            Name.text = HELPER_FormatFixEnumStringToSpaced(HoldingItemType.ToString());
        }
    }

    /// <summary>
    /// Inserts a space at three kinds of zero-width position: where a run of capitals ends before a
    /// capital followed by a lowercase letter, before a capital that follows a non-capital, and
    /// between a letter and a non-letter. For example, "DrinkableWaterMug" becomes "Drinkable Water
    /// Mug", "ABCDef" becomes "ABC Def", and "Item2" becomes "Item 2". No space is added at the
    /// start.
    /// </summary>
    public static string HELPER_FormatFixEnumStringToSpaced(string stringToFix)
    {
        var r = new Regex(@"
                (?<=[A-Z])(?=[A-Z][a-z]) |
                 (?<=[^A-Z])(?=[A-Z]) |
                 (?<=[A-Za-z])(?=[^A-Za-z])", RegexOptions.IgnorePatternWhitespace);

        string withSpace = r.Replace(stringToFix, " ");
        return withSpace;
    }





    /// <summary>
    /// Resets the background to opaque white on every call. UpdateData calls UpdateCount
    /// afterwards, so the red or green of craft info is applied after this reset and survives.
    /// </summary>
    public void UpdateName()
	{
		Name.text = string.Empty;



        Color c = Color.white;
        BgImg.color = c;




        if (State == ItemInfoBoxType.QuickInventory)
		{
			if (HoldingItemType == ItemType.None)
			{
				if (areQuickInvHands)
				{
					Name.text = "Hands";
				}
				else
				{
					Name.text = "Free Slot";


                    // An empty, non-hands quick slot is drawn at half opacity.
                    c.a = 0.5f;
					BgImg.color = c;


				}
			}
			else
			{
				UpdateNameBasedOnInfo();
			}
		}
		else
		{
			UpdateNameBasedOnInfo();
		}
	}


	/// <summary>
	/// An empty, non-hands quick slot gets the free-slot icon. Elsewhere, None shows the hand icon.
	/// Mugs, fish, potatoes and torches share one sprite with their variants, and unlisted types
	/// get defaultico.
	/// </summary>
	public void UpdateIcon()
	{
		if (HoldingItemType == ItemType.None && !areQuickInvHands && State == ItemInfoBoxType.QuickInventory)
		{
			Img.sprite = UIInventory.Singleton.Icons.free_slot;
			return;
		}

	



		switch (HoldingItemType)
		{
			case ItemType.None:
				Img.sprite = UIInventory.Singleton.Icons.hand;
				break;
			case ItemType.Plank:
				Img.sprite = UIInventory.Singleton.Icons.plank;
				break;
            case ItemType.Barrel:
                Img.sprite = UIInventory.Singleton.Icons.barrel;
                break;
            case ItemType.Scrap:
                Img.sprite = UIInventory.Singleton.Icons.scrap;
                break;
            case ItemType.Leaves:
                Img.sprite = UIInventory.Singleton.Icons.leaves;
                break;
			case ItemType.Hammer:
				Img.sprite = UIInventory.Singleton.Icons.hammer;
				break;
			case ItemType.Hook:
				Img.sprite = UIInventory.Singleton.Icons.hook;
				break;
			case ItemType.Rope:
				Img.sprite = UIInventory.Singleton.Icons.rope;
				break;
			case ItemType.EmptyMug:
				Img.sprite = UIInventory.Singleton.Icons.mug;
				break;
			case ItemType.FishingRod:
				Img.sprite = UIInventory.Singleton.Icons.fishing_rod;
				break;
			case ItemType.Spear:
				Img.sprite = UIInventory.Singleton.Icons.spear;
				break;
			case ItemType.WaterPurifier:
				Img.sprite = UIInventory.Singleton.Icons.water_purifier;
				break;
			case ItemType.Cooker:
				Img.sprite = UIInventory.Singleton.Icons.cooker;
				break;
			case ItemType.Axe:
				Img.sprite = UIInventory.Singleton.Icons.axe;
				break;
			case ItemType.SaltWaterMug:
				Img.sprite = UIInventory.Singleton.Icons.mug;
				break;
			case ItemType.DrinkableWaterMug:
				Img.sprite = UIInventory.Singleton.Icons.mug;
				break;
			case ItemType.CodFish:
				Img.sprite = UIInventory.Singleton.Icons.fish;
				break;
			case ItemType.CookedCodFish:
				Img.sprite = UIInventory.Singleton.Icons.fish;
				break;
			case ItemType.TenchFish:
				Img.sprite = UIInventory.Singleton.Icons.fish;
				break;
			case ItemType.CookedTenchFish:
				Img.sprite = UIInventory.Singleton.Icons.fish;
				break;
			case ItemType.Potato:
				Img.sprite = UIInventory.Singleton.Icons.potato;
				break;
			case ItemType.CookedPotato:
				Img.sprite = UIInventory.Singleton.Icons.potato;
				break;
            case ItemType.SeedPot:
                Img.sprite = UIInventory.Singleton.Icons.seed_pot;
                break;
			case ItemType.Seeds:
				Img.sprite = UIInventory.Singleton.Icons.seeds;
				break;
			case ItemType.Torch:
				Img.sprite = UIInventory.Singleton.Icons.torch;
				break;
			case ItemType.Crowbar:
				Img.sprite = UIInventory.Singleton.Icons.crowbar;
				break;
			case ItemType.Bench:
				Img.sprite = UIInventory.Singleton.Icons.bench;
				break;
			case ItemType.Table:
				Img.sprite = UIInventory.Singleton.Icons.table;
				break;
			case ItemType.Nails:
				Img.sprite = UIInventory.Singleton.Icons.nails;
				break;
			case ItemType.Chair:
				Img.sprite = UIInventory.Singleton.Icons.chair;
				break;
			case ItemType.StandingTorch:
				Img.sprite = UIInventory.Singleton.Icons.torch;
				break;
			case ItemType.Chest:
				Img.sprite = UIInventory.Singleton.Icons.chest;
				break;
			case ItemType.Bed:
				Img.sprite = UIInventory.Singleton.Icons.bed;
				break;
			default:
				Img.sprite = UIInventory.Singleton.Icons.defaultico;
				break;
		}
	}


	/// <summary>
	/// Order matters: UpdateName resets the background colour before UpdateCount recolours it for
	/// craft info.
	/// </summary>
	public void UpdateData()
	{
		UpdateName();
		UpdateCount();
		UpdateIcon();


        var info = ItemSystem.API_GetItemInfo(HoldingItemType);
        if(info != null)
        {
            Desc = info.Desc;
        }
        else
        {
            Desc = string.Empty;
        }
	}







	/// <summary>
	/// Each State is tested separately. A box has one State, so only one branch acts.
	/// </summary>
	public void OnClicked()
	{

        if (State == ItemInfoBoxType.QuickInventory)
		{
			if (HoldingItemType == ItemType.None)
			{
				if (areQuickInvHands)
				{
					// Selecting the hands slot sets None as the active item, emptying the player's
					// hands.
					PlayerSystem.Singleton.setActiveItem(HoldingItemType, true);
				}
				else
				{
					// The highlight refresh below still runs for an empty slot, even though the
					// active item is unchanged.
					UIGamePlayMain.Singleton.API_ShowNotification("This slot is empty. Drag any item from the Inventory here!");
				}
			}
			else
			{
				PlayerSystem.Singleton.setActiveItem(HoldingItemType, true);
			}



            UIInventory.Singleton.LightUsingItemInQuickInv();

            UIInventory.Singleton.UpdateInventoryItemsColor();

        }


        if (State == ItemInfoBoxType.CraftableItem)
        {
            UIInventory.Singleton.ShowInfoCraftableItem(this);
        }

        

        if (State == ItemInfoBoxType.Inventory)
		{
			// Selecting from the inventory also activates the item, refreshes quick-slot
			// highlighting and colours, and then reports the selection.
			PlayerSystem.Singleton.setActiveItem(HoldingItemType, true);
			UIInventory.Singleton.LightUsingItemInQuickInv();
			UIInventory.Singleton.UpdateInventoryItemsColor();

			UIInventory.Singleton.OnSelectedItemInInv(this);
		}

		if (State == ItemInfoBoxType.BuyableItem)
		{
			UIInventory.Singleton.OnSelectedBuyableItem(this);
		}

        if (State == ItemInfoBoxType.MovingItemsLeftSide || State == ItemInfoBoxType.MovingItemsRightSide)
        {
            UIInventory.Singleton.MovingItems_OnSelected(this);
        }



    }

    /// <summary>
    /// Cleanup also runs on a plain press or release without a drag, which resets the shared flag
    /// and tells UIInventory that dragging has ended.
    /// </summary>
    public void OnPointerUp()
    {
        CleanupDraggableInst();
    }

    public void OnPointerDown()
    {
        CleanupDraggableInst();
    }



    /// <summary>
    /// Only a box that created a clone can drag. Otherwise the state is reset, which also clears
    /// IsDraggingAnyItem. The count is refreshed on every move, and the clone is placed at the
    /// mouse screen position.
    /// </summary>
    public void OnDrag()
	{

		if (DraggableInst == null)
		{
			CleanupDraggableInst();
			return;
		}


        DraggableInst.UpdateCount();







		var mousePos = Input.mousePosition;
		 
		DraggableInst.transform.position = mousePos;

		IsDraggingAnyItem = true;
	}




	/// <summary>
	/// Reports whether any UI element under the mouse is a quick-inventory box.
	/// </summary>
	private bool IsOverQuickInventoryItem()
	{

		PointerEventData pointer = new PointerEventData(EventSystem.current);
		pointer.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);


		List<RaycastResult> raycastResults = new List<RaycastResult>();
		EventSystem.current.RaycastAll(pointer, raycastResults);


		foreach (var result in raycastResults)
		{

			var itemBox = result.gameObject.GetComponent<ItemInfoBox>();
			if (itemBox != null && itemBox.State == ItemInfoBoxType.QuickInventory)
			{
				return true;
			}



		}


		//none, no changes


		return false;

	}



	/// <summary>
	/// Drags start only from Inventory boxes, and only while no other box is dragging.
	/// </summary>
	public void OnBeginDrag()
	{
		if (State != ItemInfoBoxType.Inventory) return;
        if (IsDraggingAnyItem) return;

		if (DraggableInst == null)
		{
			//make it child of the inventory
			DraggableInst = Instantiate(this.gameObject).GetComponent<ItemInfoBox>();
			
			
			// The clone is parented to the inventory root. Its size is copied and its local scale
			// reset to one, so it matches the source box under the new parent.
			DraggableInst.transform.SetParent(UIInventory.Singleton.transform);
			DraggableInst.GetComponent<RectTransform>().sizeDelta = GetComponent<RectTransform>().sizeDelta;

			DraggableInst.transform.localScale = Vector3.one;


			
			
			

			// Without this, the raycast in OnEndDrag would hit the clone under the pointer instead
			// of the quick slot beneath it.
			DraggableInst.GetComponent<CanvasGroup>().blocksRaycasts = false; // Signal to UI Raycasts to ignore the Object
			DraggableInst.GetComponent<CanvasGroup>().alpha = 0.5f;


            UIInventory.Singleton.DraggingInvItem = DraggableInst;
            UIInventory.Singleton.OnStartedDraggingInventoryItem(this);





			// The source box is dimmed while its clone is dragged. CleanupDraggableInst restores
			// full opacity.
			Color newC = BgImg.color;
			newC.a = 0.5f;
			BgImg.color = newC;






			// Positions the clone at once and sets the shared drag flag.
			OnDrag();
            
		}


	}

	private void OnDestroy()
    {
		CleanupDraggableInst();
	}

	/// <summary>
	/// Restoring the source alpha, clearing the flag and notifying UIInventory happen even when
	/// there is no clone. Only the clone's destruction depends on one existing.
	/// </summary>
	private void CleanupDraggableInst()
	{
		

        Color newC = BgImg.color;
        newC.a = 1f;
        BgImg.color = newC;



        IsDraggingAnyItem = false;



        UIInventory.Singleton.OnEndDraggingInventoryItem();




        if (DraggableInst == null) return;




        DraggableInst.transform.SetParent(null);
		Destroy(DraggableInst.gameObject);
	}



	public void OnPointerOver()
	{
		// Dims a quick slot that could receive the dragged item while the pointer is over it.
		if (IsDraggingAnyItem && State == ItemInfoBoxType.QuickInventory && !areQuickInvHands)
		{
			Color newC = BgImg.color;
            newC.a = 0.5f;
            BgImg.color = newC;
		}

    }

    public void OnPointerOverLeft()
    {
        // Restores full opacity when the pointer leaves that slot.
        if (IsDraggingAnyItem && State == ItemInfoBoxType.QuickInventory && !areQuickInvHands)
        {
            Color newC = BgImg.color;
            newC.a = 1f;
            BgImg.color = newC;
        }
    }

    /// <summary>
    /// Cleanup runs first, so the flag is cleared and the source restored before the drop is
    /// resolved. A drop lands on a hit quick slot only when it is not the hands slot and the type
    /// is not already in the quick inventory.
    /// </summary>
    public void OnEndDrag()
	{
		CleanupDraggableInst();


        PointerEventData pointer = new PointerEventData(EventSystem.current);
        pointer.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);


        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointer, raycastResults);


        foreach (var result in raycastResults)
        {

            var itemBox = result.gameObject.GetComponent<ItemInfoBox>();
            if (itemBox != null && itemBox.State == ItemInfoBoxType.QuickInventory && !UIInventory.Singleton.IsItemOfTypeInQuickInv(HoldingItemType) && !itemBox.areQuickInvHands)
            {
               //we can set the item now!
               itemBox.HoldingItemType = HoldingItemType;
               // Redraws the target slot's name, count, icon and description for its new type.
               itemBox.UpdateData();
            }



        }




    }



}
