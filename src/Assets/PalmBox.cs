/*
 * Runs one planting spot that grows a palm and yields wood. A spot moves from Empty to Growing in
 * startGrowing, which draws a random 180–300 s growth. Update makes it Ready once nowGrowTime
 * reaches totalGrowTime. Five axe hits in onAxeHit return it to Empty, and each hit adds planks or
 * leaves to the inventory and posts a notification. onPlayerItemInHand creates, moves or removes a
 * 3D hint based on the state and the held item. applyDamage can destroy the spot outright, and
 * writeTo/readFrom save and restore its growth fields in a fixed order.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public class PalmBox : MonoBehaviour
{
    [HideInInspector]
    public PalmBoxState state;
    [HideInInspector]
    public MyButton3D but;

    GameObject palmModel;

    /// <summary>
    /// Counts down in onAxeHit. startGrowing sets it to 5, and the spot empties when it reaches 0.
    /// </summary>
    int axeHitsLeftToDestroyTree;
    /// <summary>
    /// Seconds a growth lasts, drawn at random in startGrowing.
    /// </summary>
    float totalGrowTime;
    /// <summary>
    /// Seconds grown so far. It is reset to 0 when the tree becomes Ready.
    /// </summary>
    float nowGrowTime;

    public int health = 200;

    /// <summary>
    /// Subtracts d. At zero or below it tells PlayerSystem before destroying the object, and
    /// returns true only in that case. For example, with health 200, two hits of 120 return false
    /// and then true.
    /// </summary>
    public bool applyDamage(int d)
    {
        health -= d;
        if (health <= 0)
        {
            PlayerSystem.Singleton.onObjectDestroyed(gameObject);

            Destroy(gameObject);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removing the spot also removes its 3D button or hint, which is a separate object.
    /// </summary>
    public void OnDestroy()
    {
        destroyButton();
    }

    public void OnClicked3DText()
    {

    }

    public void onAxeHit()
    {
        // Hits on a growing or empty spot are ignored, so once the fifth hit empties the spot,
        // further hits do nothing.
        if (state != PalmBoxState.Ready)
        {
            return;
        }
        axeHitsLeftToDestroyTree--;

        // Integer Range excludes the upper bound, so this is 0 (planks) or 1 (leaves) with even
        // odds.
        var type = UnityEngine.Random.Range(0, 2);

        // The harvest below still runs on the destroying hit, and its message then says the tree
        // was destroyed.
        if (axeHitsLeftToDestroyTree == 0)
        {
            palmModel.active = false;
            state = PalmBoxState.Empty;
            destroyButton();
        }

        if (type == 0)
        {
            // Gives 1 to 5 planks. A single plank leaves off the plural s.
            var i = UnityEngine.Random.Range(1, 6);

            InventorySystem.Singleton.addItem(ItemType.Plank, i);
            var s = "You've harvested ";
            s += i;
            s += " plank";
            if(i>1)
            {
                s += "s";
            }
            s += " from the tree";
            if(axeHitsLeftToDestroyTree == 0)
            {
                s += ", and you have destroyed the tree.";
            }
            else
            {
                s += ".";
            }
            UIGamePlayMain.Singleton.API_ShowNotification(s);
        }
        else
        {
            // Gives 1 or 2 leaves.
            var i = UnityEngine.Random.Range(1, 3);

            InventorySystem.Singleton.addItem(ItemType.Leaves, i);
            var s = "You've harvested ";
            s += i;
            s += " leaves";
            s += " from the tree";
            if (axeHitsLeftToDestroyTree == 0)
            {
                s += ", and you have destroyed the tree.";
            }
            else
            {
                s += ".";
            }
            UIGamePlayMain.Singleton.API_ShowNotification(s);
        }
    }

    /// <summary>
    /// Reuses an existing button. isHintOnly only chooses between a hint and a button when none
    /// exists yet. height lifts it above the spot.
    /// </summary>
    private void setupButton(string s, float height, bool isHintOnly=false)
    {
        if(but == null)
        {
            if(isHintOnly)
            {
                but = UIGamePlayMain.Singleton.createHint3D();
            }
            else
            {
                but = UIGamePlayMain.Singleton.createButton3D();
            }

        }
        but.SetButton3DPos(transform.position + Vector3.up * height);
        but.SetOwner(gameObject);
        but.SetButton3DText(s);
        but.gameObject.active = true;
    }

    /// <summary>
    /// Does nothing when there is no button. Clearing the field lets setupButton create a new one
    /// next time.
    /// </summary>
    public void destroyButton()
    {
        if (but == null)
        {
            return;
        }
        Destroy(but.gameObject);
        but = null;
    }

    /// <summary>
    /// Only an empty spot can be planted. The model starts at zero scale, and Update grows it.
    /// </summary>
    public void startGrowing()
    {
        if(state!=PalmBoxState.Empty)
        {
            return;
        }
        totalGrowTime = UnityEngine.Random.RandomRange(180f, 5*60f);

        destroyButton();
        state = PalmBoxState.Growing;
        palmModel.transform.localScale = Vector3.zero;
        palmModel.active = true;
        axeHitsLeftToDestroyTree = 5;
    }

    /// <summary>
    /// The first child is taken as the tree model and stays hidden until something is planted.
    /// </summary>
    private void setupPalmModelIfNeeded()
    {
        if(palmModel==null)
        {
            palmModel = transform.GetChild(0).gameObject;
            palmModel.active = false;
        }
    }

    private void Start()
    {
        setupPalmModelIfNeeded();
    }

    /// <summary>
    /// Only the Empty and Ready states have cases here. In any other state the current button is
    /// left as it is.
    /// </summary>
    public void onPlayerItemInHand(ItemType t)
    {
        switch(state)
        {
            case PalmBoxState.Empty:
                {
                    if(t==ItemType.Seeds)
                    {
                        setupButton("Hint: Plant the seeds in the ground.", 0.2f, true);
                    }
                    else
                    {
                        destroyButton();
                    }
                }; break;
            case PalmBoxState.Ready:
                {
                    if(t==ItemType.Axe)
                    {
                        setupButton("Hint: Use axe to harvest the palm.", 1, true);
                    }
                    else
                    {
                        destroyButton();
                    }
                    
                }; break;
        }

    }

    /// <summary>
    /// A Ready tree has scale 2. A growing tree scales linearly, e.g. 90 s into a 180 s growth
    /// gives 0.5 × 2 = 1.
    /// </summary>
    void setPalmScale()
    {
        if(state==PalmBoxState.Ready)
        {
            palmModel.transform.localScale = Vector3.one * 2;
        }
        else
        {
            var v = nowGrowTime / totalGrowTime;

            palmModel.transform.localScale = new Vector3(v * 2, v * 2, v * 2); 
        }
    }

    private void Update()
    {
        if(state == PalmBoxState.Growing)
        {
            nowGrowTime += Time.deltaTime;
            // The state becomes Ready before setPalmScale runs, so resetting nowGrowTime to 0
            // still leaves the tree at full size.
            if(nowGrowTime >= totalGrowTime)
            {
                nowGrowTime = 0;
                state = PalmBoxState.Ready;
            }
            setPalmScale();
        }
    }

    /// <summary>
    /// Reads the four fields in the order writeTo writes them. The model lookup runs first so this
    /// works whether or not Start has run yet.
    /// </summary>
    public void readFrom(BinaryReader br)
    {
        setupPalmModelIfNeeded();

        state = ((PalmBoxState)br.ReadInt32());
        axeHitsLeftToDestroyTree = br.ReadInt32();
        totalGrowTime = br.ReadSingle();
        nowGrowTime = br.ReadSingle();

        // Growing and Ready trees are shown at the size their saved progress gives.
        if (state != PalmBoxState.Empty)
        {
            palmModel.active = true;
            setPalmScale();
        }
        else
        {
            palmModel.active = false;
        }
    }

    /// <summary>
    /// The field order here must match readFrom.
    /// </summary>
    public void writeTo(BinaryWriter bw)
    {
        bw.Write((int)state);
        bw.Write(axeHitsLeftToDestroyTree);
        bw.Write(totalGrowTime);
        bw.Write(nowGrowTime);
    }
}
