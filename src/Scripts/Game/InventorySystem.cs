/*
 * Keeps the player's inventory as a list of slots and sends every change through
 * onInventoryModified. That method drops slots whose count is zero, refreshes the gameplay
 * inventory text, has PlayerSystem re-check the held item, and reports plank and slot-count
 * achievements. Purchases use three steps: canBuy tests each requirement with hasItem,
 * formatNeedString spells out what is missing, and takeFunds deducts the amounts. pickupItem turns
 * a world Item into inventory contents, rolls random loot for barrels and floating boxes, and then
 * destroys the object. Singleton is assigned only in Init, and pickupItem itself goes through
 * InventorySystem.Singleton, so Init must run before any pickup.
 */
using UnityEngine;
using System.Collections.Generic;


public class InventorySystem : ISystem {

    /// <summary>
    /// Assigned in Init; items, UI boxes and pickupItem reach the inventory through this.
    /// </summary>
    public static InventorySystem Singleton;


    /// <summary>
    /// Kept in insertion order. registerSlot only appends when no slot of that type exists, so
    /// slots added through it are unique per type.
    /// </summary>
    public List<InventorySlot> slots = new List<InventorySlot>();




    public InventorySystem()
    {


    }


    /// <summary>
    /// On an empty list removeEmptySlots removes nothing and so sends no notification. The explicit
    /// SendToAll_OnSlotRegistered call is what announces the cleared inventory.
    /// </summary>
    public void deleteAllItems()
    {
        slots.Clear();
        onInventoryModified();
        CoreGameplay.Singleton.SendToAll_OnSlotRegistered();
    }

    /// <summary>
    /// Writes one "count type" line per non-empty slot, in list order. For example, 3 planks then 2
    /// ropes give "3 Plank\n2 Rope\n". An empty inventory gives an empty string.
    /// </summary>
    public string generateInventoryText()
    {
        string s = string.Empty;
        for (int i=0; i<slots.Count; i++) {
            InventorySlot curs = slots[i];
            if (curs.count == 0) continue;

            s += curs.count + " " + curs.type.ToString() + "\n";
        }


        return s;
    }



    /// <summary>
    /// Removes slots in place. The i-- after RemoveAt re-checks the slot that shifted into index i.
    /// For counts [0,0,5], the first zero is removed at i=0, i drops to -1 and returns to 0, and
    /// the second zero is caught. Without it, that second zero would be skipped.
    /// </summary>
    public void removeEmptySlots()
    {
        int numRem = 0;
        for (int i = 0; i < slots.Count; i++) {
            InventorySlot slot = slots[i];
            if (slot.count == 0) {
                slots.RemoveAt(i);
                i--;
                numRem++;
            }
        }
        
        
        // Other systems are only notified when at least one slot actually disappeared.
        if (numRem != 0)
        {
            CoreGameplay.Singleton.SendToAll_OnSlotRegistered();
        }
    }

    /// <summary>
    /// Empty slots are pruned first, so the slot-count achievements below count only item types
    /// actually held. The hand check runs after the prune, so it sees the pruned list.
    /// </summary>
    public void onInventoryModified()
    {
        removeEmptySlots();



        string txt = generateInventoryText();
        // The gameplay UI may not exist yet, so the text is only pushed when it does.
        if (UIGamePlayMain.Singleton != null) UIGamePlayMain.Singleton.API_SetInventoryText(txt);

        PlayerSystem.Singleton.removeItemFromHandIfNotPresentInInventory();




        //achievments plank
        {
            // The checks are nested, so reaching 100 planks reports both achievements. With 150
            // planks, GetYourFirstPlank and Get100Planks are both reported. They are reported
            // again on every modification while the count holds.
            int num = getItemCount(ItemType.Plank);
            if (num >= 1)
            {
                ScoreSystem.ReportFinishedAchievment(GameAchievment.GetYourFirstPlank);

                if (num >= 100)
                {
                    ScoreSystem.ReportFinishedAchievment(GameAchievment.Get100Planks);
                }
            }
        }


        // slots.Count is the number of distinct item types held, not the total quantity.
        if (slots.Count >= 5)
        {
            ScoreSystem.ReportFinishedAchievment(GameAchievment.Get5ItemsInInv);
        }

        if (slots.Count >= 20)
        {
            ScoreSystem.ReportFinishedAchievment(GameAchievment.Get20ItemsInInv);
        }

    }


    /// <summary>
    /// reqTypes and reqCnts are parallel arrays, so reqCnts must be at least as long as reqTypes.
    /// Empty arrays yield true, and ItemType.None entries always pass through hasItem.
    /// </summary>
    public bool canBuy(ItemType[] reqTypes, int[] reqCnts)
    {
        for(int i=0; i<reqTypes.Length; i++)
        {
            if (!hasItem(reqTypes[i], reqCnts[i])) return false;
        }

        return true;
    }
    public bool canBuy(CraftableDef b)
    {
        return canBuy(b.reqTypes, b.reqCnts);
    }
    public bool canBuy(Buildable b)
    {
        return canBuy(b.reqTypes, b.reqCnts);
    }

    /// <summary>
    /// Gives 0 for a type with no slot, so callers never need to handle a missing slot.
    /// </summary>
    public int getItemCount(ItemType t)
    {

        InventorySlot slot = findSlot(t);
        if (slot == null) return 0;

        return slot.count;
    }


    /// <summary>
    /// Lists only the unmet requirements, each with the shortfall. For example, needing 3 Plank
    /// while holding 1, and 1 Rope while holding none, gives "You need 2 Planks, 1 Rope.". The
    /// result is an empty string when everything is met.
    /// </summary>
    public string formatNeedString(ItemType[] reqTypes, int[] reqCnts)
    {
        string needStr = string.Empty;


        for (int i = 0; i < reqTypes.Length; i++)
        {
            if (!hasItem(reqTypes[i], reqCnts[i]))
            {
                if (needStr.Length == 0) needStr += "You need ";
                else needStr += ", ";


                int toSub = reqCnts[i] - getItemCount(reqTypes[i]);

                needStr += toSub +  " " + reqTypes[i].ToString();

                // The plural is made by appending "s" to the enum name, so only a shortfall of
                // exactly 1 stays singular.
                if (toSub != 1) needStr += "s";



            }
        }

        if (needStr.Length != 0) needStr += ".";

        return needStr;
    }
    public string formatNeedString(CraftableDef b)
    {
        return formatNeedString(b.reqTypes, b.reqCnts);
    }
    public string formatNeedString(Buildable b)
    {
        return formatNeedString(b.reqTypes, b.reqCnts);
    }


    /// <summary>
    /// Returns the amount actually taken, clamped to what is held. Holding 2 and asking for 5
    /// empties the slot and returns 2. registerSlot creates a slot if the type is missing, and the
    /// onInventoryModified call prunes it again once it is empty.
    /// </summary>
    public int takeFunds(ItemType reqType, int reqCnt)
    {
        InventorySlot slot = registerSlot(reqType);

        if (slot.count < reqCnt)
        {
            int ret = slot.count;
            slot.count = 0;
            onInventoryModified();

            return ret;
        }


        slot.count -= reqCnt;



        onInventoryModified();

        return reqCnt;
    }


    /// <summary>
    /// Deducts with no check of its own. After a passing canBuy with the same arrays, every count
    /// stays at zero or above.
    /// </summary>
    public void takeFunds(ItemType[] reqTypes, int[] reqCnts)
    {


        for(int i=0; i< reqTypes.Length; i++)
        {
            InventorySlot slot = registerSlot(reqTypes[i]);
            
            slot.count -= reqCnts[i];


        }

        // One refresh after all deductions, so any slots emptied by this purchase are pruned
        // together.
        onInventoryModified();
    }
     
    public void takeFunds(CraftableDef b)
    {
        takeFunds(b.reqTypes, b.reqCnts);

    }
    public void takeFunds(Buildable b)
    {
        takeFunds(b.reqTypes, b.reqCnts);
    }







    /// <summary>
    /// cnt defaults to 1. ItemType.None always counts as owned.
    /// </summary>
    public bool hasItem(ItemType t, int cnt = 1)
    {
        //let it by buildable without having it
        //can act like a placeholder for a missing item
        //just like touching an empty place

        if (t == ItemType.None) return true;



        InventorySlot slot = findSlot(t);
        if (slot == null) return false;


        if (slot.count < cnt) return false;


        return true;


    }




    /// <summary>
    /// Linear search that returns the first slot of the type, or null when there is none.
    /// </summary>
    public InventorySlot findSlot(ItemType t)
    {
        for (int i = 0; i < slots.Count; i++)
        {
            InventorySlot s = slots[i];
            if (s.type == t)
            {
                return s;
            }
        }


        return null;
    }




    /// <summary>
    /// Returns the existing slot for the type, or appends a new one. Only the append path notifies
    /// other systems.
    /// </summary>
    public InventorySlot registerSlot(ItemType t)
    {

        //search for existing slot
        int i;
        for (i=0; i<slots.Count; i++)
        {
            InventorySlot s = slots[i];
            if (s.type == t)
            {
                //found one, cool
                return s;
            }
        }


        //crate a new one
        InventorySlot newS = new InventorySlot();
        newS.type = t;
        




        slots.Add(newS);







        // Other systems are told about the new slot before the caller changes its count.
        CoreGameplay.Singleton.SendToAll_OnSlotRegistered();
        return newS;


    }



    /// <summary>
    /// Barrels and floating boxes are opened into random loot. Any other item adds one of its own
    /// type. In both cases the world object is destroyed and the pickup sound plays.
    /// </summary>
    public void pickupItem(Item it)
    {
        if (it.type == ItemType.Barrel || it.type == ItemType.FloatingWoodenBox)
        {
            string str;

            if (it.type == ItemType.Barrel) 
            {
                //barrel 
                str = "barrel";
            }
            else
            {
                //box
                str = "box";
            }






            int scraps = 0;

            int planks = 0;
            int leaves = 0;

            int potatoes = 0;
            int ropes = 0;
            int seeds = 0;


            // The integer Range excludes its maximum, so id is 0 to 6. Ids 0 to 5 have their own
            // cases, and 6 falls to default.
            int id = UnityEngine.Random.Range(0, 7);
      




            // Every container yields 1 or 2 planks, whatever id was rolled.
            planks = UnityEngine.Random.RandomRange(1, 3);



            switch (id)
            {
                // Mixed roll: scrap, leaves, potatoes and rope each get 0 to 2.
                case 0:
                    scraps = UnityEngine.Random.RandomRange(0, 3);
                    leaves = UnityEngine.Random.RandomRange(0, 3);

                    potatoes = UnityEngine.Random.RandomRange(0, 3);
                    ropes = UnityEngine.Random.RandomRange(0, 3);
                    break;
                case 1:
                    scraps = UnityEngine.Random.RandomRange(1, 4);
                    break;
                case 2:
                    potatoes = UnityEngine.Random.RandomRange(1, 3);
                    break;
                case 3:
                    leaves = UnityEngine.Random.RandomRange(1, 4);
                    break;
                case 4:
                    ropes = UnityEngine.Random.RandomRange(1, 3);
                    break;
                case 5:
                    seeds = UnityEngine.Random.RandomRange(1, 3);
                    break;
                // Reached only by id 6. Each of five goods gets 0 or 1.
                default:
                    scraps = UnityEngine.Random.RandomRange(0, 2);
                    leaves = UnityEngine.Random.RandomRange(0, 2);

                    potatoes = UnityEngine.Random.RandomRange(0, 2);
                    ropes = UnityEngine.Random.RandomRange(0, 2);
                    seeds = UnityEngine.Random.RandomRange(0, 2);

                    break;
            }


            // The roll is 0 to 999, and the values 0, 1 and 2 pass, so gold is granted 3 times in
            // 1000.
            if (UnityEngine.Random.RandomRange(0, 1000) <= 2)
            {
                Main.GiveGold(1);
            }

            // Joins each non-zero amount with ", " in the order scrap, planks, leaves, potatoes,
            // ropes, seeds, and ends with "!". For example, 2 planks and 1 rope give "2 planks, 1
            // ropes!".
            string lootText = string.Empty;

            if (scraps != 0)
            {
                // Passing false shows a new-item notification for each loot type added.
                InventorySystem.Singleton.addItem(ItemType.Scrap, scraps, false);

                if (lootText.Length != 0) lootText += ", ";
                lootText += scraps + " scrap";

            }
            if (planks != 0)
            {
                InventorySystem.Singleton.addItem(ItemType.Plank, planks, false);

                if (lootText.Length != 0) lootText += ", ";
                lootText += planks + " planks";
            }
            if (leaves != 0)
            {
                InventorySystem.Singleton.addItem(ItemType.Leaves, leaves, false);

                if (lootText.Length != 0) lootText += ", ";
                lootText += leaves + " leaves";
            }
            if (potatoes != 0)
            {
                InventorySystem.Singleton.addItem(ItemType.Potato, potatoes, false);

                if (lootText.Length != 0) lootText += ", ";
                lootText += potatoes + " potatoes";
            }
            if (ropes != 0)
            {
                InventorySystem.Singleton.addItem(ItemType.Rope, ropes, false);

                if (lootText.Length != 0) lootText += ", ";
                lootText += ropes + " ropes";
            }
            if (seeds != 0)
            {
                InventorySystem.Singleton.addItem(ItemType.Seeds, seeds, false);

                if (lootText.Length != 0) lootText += ", ";
                lootText += seeds + " seeds";
            }

            lootText += "!";

   
        }
        else
        {
            // Adds a single item with a notification. Barrels never reach here, and addItem would
            // ignore them anyway.
            InventorySystem.Singleton.addItem(it.type);

        }




        // Destroy is deferred to the end of the frame. Disabling the component and unparenting
        // take effect immediately.
        it.enabled = false;
        it.gameObject.transform.SetParent(null);

        GameObject.Destroy(it.gameObject);



        SoundSystem.Singleton.OnItemPickup();
    }

	/// <summary>
	/// Returns the new total for the type. For example, 3 planks plus 2 returns 5. A cnt of 0,
	/// Barrel and None return 0 without touching the inventory.
	/// </summary>
	public int addItem(ItemType t, int cnt = 1, bool doNotShowNotif = false)
    {
		if (cnt == 0) return 0;
		if (t == ItemType.Barrel) return 0;
		if (t == ItemType.None) return 0;

		InventorySlot slot = registerSlot (t);

		// The count is raised before the placing-colour update and before onInventoryModified, so
		// both already see the new amount.
		slot.count += cnt;            //new item of that type was added

		//for some reason, we have to update who we are holding
		if(BuildSystem.Singleton!=null)BuildSystem.Singleton.updatePlacingObjectColor();

		// Runs before the notification, so the inventory text and achievements are already current
		// when the notification is queued.
		onInventoryModified();

        if (!doNotShowNotif) UINewItemQueue.Singleton.OnNewItem(t, cnt);

		return slot.count;
	}




    // Use this for initialization
    public override void Init()
    {

        // Other systems reach the inventory through this reference.
        Singleton = this;
        IsLoaded = true;
    }






    public void Update()
    {

    }



}
