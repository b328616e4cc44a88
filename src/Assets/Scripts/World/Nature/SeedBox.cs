/*
 * Runs a three-slot planter: each planted seed grows over a random time, its model scales up from
 * zero, and ready slots can be harvested for potatoes. Update counts growth down every frame and,
 * once a slot passes zero, refreshes the 3D button that offers the harvest. showOrUpdateButton
 * picks between a collect button, a planting hint or no button, based on ready slots, free slots
 * and the player's active item. Slot state is saved and loaded as a fixed binary layout, and
 * loading rebuilds the plant models.
 */
using UnityEngine;

public class SeedBoxSlot
{
    /// <summary>
    /// totalTime is still 0 when copied here, so a new slot starts empty with timeLeft 0.
    /// </summary>
    public SeedBoxSlot()
    {
        type = ItemType.None;
        timeLeft = totalTime;
    }

    public float timeLeft;
    public float totalTime;
    public ItemType type;
    public GameObject inst;
}

public class SeedBox : MonoBehaviour
{
    public GameObject pfb_plant;
    [HideInInspector]
    public MyButton3D but;

    /// <summary>
    /// Slot i is placed at child i of this transform, so the object needs at least three children.
    /// </summary>
    SeedBoxSlot[] slots = new SeedBoxSlot[3] { new SeedBoxSlot(), new SeedBoxSlot(), new SeedBoxSlot() };

    public void OnDestroy()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i].inst != null)
                Destroy(slots[i].inst);
        }
        
        destroyButton();
    }

    /// <summary>
    /// A hint and a real button are made by different factory calls, so a change of kind destroys
    /// the old one and creates the new kind.
    /// </summary>
    void setupButton(string s,bool isHintOnly = false)
    {
        if (but != null && but.bIsHintOnly != isHintOnly)
        {
            destroyButton();
        }

        if (but == null)
        {
            if (isHintOnly == true)
            {
                but = UIGamePlayMain.Singleton.createHint3D();
            } else
            {
                but = UIGamePlayMain.Singleton.createButton3D();
            }
        }
            

        but.SetButton3DPos(transform.position + Vector3.up*0.5f);
        but.SetOwner(gameObject);

        but.SetButton3DText(s);

        but.gameObject.active = true;
    }

    public void destroyButton()
    {
        if (but == null)
            return;
        Destroy(but.gameObject);
        but = null;
    }
    
    public void onPlayerItemInHand(ItemType t)
    {
        showOrUpdateButton();
    }

    /// <summary>
    /// A slot counts as ready when it holds a seed and its timer is at or below zero.
    /// </summary>
    public int getReadySlotCount()
    {
        int readyc = 0;
        for (int i=0; i<slots.Length; i++)
        {
            if (slots[i].type == ItemType.None)
                continue;
            if (slots[i].timeLeft > 0.0f)
                continue;
            readyc++;
        }
        return readyc;
    }

    /// <summary>
    /// Ready slots take priority; with 2 ready slots the text reads "Collect 4 potatoes.", since
    /// each slot yields 2. The hint only appears while the player holds a potato and a slot is
    /// free.
    /// </summary>
    public void showOrUpdateButton()
    {
        if (getReadySlotCount() > 0)
        {
            setupButton("Collect "+(2*getReadySlotCount()).ToString()+" potatoes.");
        } else if (PlayerSystem.Singleton.getActiveItem() == ItemType.Potato)
        {
            if (getFreeSlots() > 0)
            {
                setupButton("Hint: Plant the potato in the ground.",true);
            } else
            {
                destroyButton();
            }
        } else
        {
            destroyButton();
        }
    }

    public int getFreeSlots()
    {
        int freeSlotCount = 0;
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i].type == ItemType.None)
                freeSlotCount++;
        }
        return freeSlotCount;
    }

    public void setupSlotModel(int si)
    {
        // The new model is stored in the slot so OnDestroy and harvesting can remove it.
        GameObject inst = slots[si].inst = GameObject.Instantiate(pfb_plant);

        inst.transform.position = transform.GetChild(si).transform.position;
        inst.transform.rotation = Quaternion.Euler(0.0f, Random.Range(0,360), 0.0f);
        // Starts at zero scale; updateSlotModel grows it as the timer counts down.
        inst.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Each call also moves the timer on by one frame. Example: totalTime 200 and timeLeft 50 give
    /// w 0.75; once timeLeft goes negative, w is held at 1.
    /// </summary>
    public void updateSlotModel(int si)
    {       
        slots[si].timeLeft -= Time.deltaTime;
        float w = slots[si].timeLeft / slots[si].totalTime;
     
        w = 1.0f - w;
        if (w > 1.0f) w = 1.0f;

        slots[si].inst.transform.localScale = new Vector3(w, w, w);
    }
    
    /// <summary>
    /// Fills only the first empty slot, with a growth time from 180 to 240 seconds; if every slot
    /// is taken, nothing happens.
    /// </summary>
    public void addSeed(ItemType it)
    {
        for (int i=0; i< slots.Length; i++)
        {
            if (slots[i].type == ItemType.None)
            {
                slots[i].type = it;
                slots[i].totalTime = Random.RandomRange(180f, 240f);
                slots[i].timeLeft = slots[i].totalTime;
                setupSlotModel(i);

                // Once the last slot is filled there is nowhere left to plant, so the planting
                // hint is removed.
                if (getFreeSlots() == 0)
                    destroyButton();

                break;
            }
        }
    }

	void Start () {
	}

   
    public void OnClicked3DText()
    {       
        if (getReadySlotCount() > 0)
        {
            Destroy(but.gameObject);
            but = null;
            // Each ready slot gives 2 potatoes and is cleared along with its model; slots still
            // growing are left as they are.
            for (int i=0; i< slots.Length; i++)
            {
                if (slots[i].type == ItemType.None)
                    continue;
                if (slots[i].timeLeft > 0.0f)
                    continue;

                InventorySystem.Singleton.addItem(ItemType.Potato, 2);
                slots[i].type = ItemType.None;
                Destroy(slots[i].inst);
            }
        }
    }
	
	void Update () {
	
        for (int i=0; i<slots.Length; i++)
        {
            if (slots[i].type != ItemType.None)
            {
                // A timer at exactly 0 still goes through updateSlotModel once more, so the button
                // shows only after the timer drops below zero.
                if (slots[i].timeLeft < 0.0f)
                {
                    showOrUpdateButton();
                } else
                {
                    updateSlotModel(i);
                }
            }
        }
	}

    /// <summary>
    /// Reads type, timeLeft and totalTime per slot in the same order writeTo writes them; any
    /// change to one must be made in the other.
    /// </summary>
    public void readFrom(System.IO.BinaryReader br)
    {       
        for (int i = 0; i < slots.Length; i++)
        {
            SeedBoxSlot slot = slots[i];
            slot.type = (ItemType)br.ReadInt32();
            slot.timeLeft = br.ReadSingle();
            slot.totalTime = br.ReadSingle();
        }
        // Models are built only after every slot is read; updateSlotModel sets their scale but
        // also takes one frame's time off the timer.
        for (int i = 0; i < slots.Length; i++)
        {
            SeedBoxSlot slot = slots[i];
            if (slot.type != ItemType.None)
            {
                setupSlotModel(i);
                updateSlotModel(i);
            }
        }
        // Brings the button in line with the loaded state.
        showOrUpdateButton();
    }

    /// <summary>
    /// Each slot takes 12 bytes (an Int32 and two Singles), 36 bytes for the three slots.
    /// </summary>
    public void writeTo(System.IO.BinaryWriter bw)
    {
        for (int i = 0; i < slots.Length; i++)
        {
            SeedBoxSlot slot = slots[i];
            bw.Write((int)slot.type);
            bw.Write(slot.timeLeft);
            bw.Write(slot.totalTime);
        }
    }
}
