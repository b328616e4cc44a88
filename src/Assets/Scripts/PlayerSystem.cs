using System.Collections.Generic;
using UnityEngine;

public class PlayerSystem : ISystem
{
    /// <summary>
    /// Assigned in Init. doMeleeAttack calls removeObject through it, and other systems reach this
    /// instance the same way.
    /// </summary>
    public static PlayerSystem Singleton;
    /// <summary>
    /// enablePlayerMovement forwards to this component after hiding the menu camera.
    /// </summary>
    public PlayerMovement pm;
    // cameraview prefabs
    public GameObject cam_hook;
    public GameObject cam_spear;
    public GameObject cam_mug;
    public GameObject cam_fishingRod;
    public GameObject cam_fish;
    public GameObject cam_fish_cooked;
    public GameObject cam_potato_cooked;
    public GameObject cam_axe;
    public GameObject cam_potato;
    public GameObject cam_fish2;
    public GameObject cam_fish2_cooked;
    public GameObject cam_hammer;
    public GameObject cam_seeds;
    public GameObject cam_crowbar;
    public GameObject cam_torch;
    
    // water prefabs
    public GameObject fishingRodFloater;
    // building prefabs
    public GameObject pfb_waterPurifier;
    /// <summary>
    /// The pfb_ fields are prefabs that setupCreatingObject instantiates as the placement preview
    /// for a buildable item. The preview only becomes a real placed object when Update handles the
    /// use press.
    /// </summary>
    public GameObject pfb_cooker;
    public GameObject pfb_seedBox;
    public GameObject pfb_fire;
    public GameObject pfb_palmBox;
    public GameObject pfb_table;
    public GameObject pfb_bench;
    public GameObject pfb_chair;
    public GameObject pfb_standingTorch;
    public GameObject pfb_chest;
    public GameObject pfb_bed;

    /// <summary>
    /// Optional. When it is null, showLineRenderer builds a gray material from a shader looked up
    /// by name instead.
    /// </summary>
    public Material mat_line;

    /// <summary>
    /// Placement preview for the held buildable item; null when none is being placed. setActiveItem
    /// destroys it on any item change. Update hands it over to createdObjects when it is placed,
    /// clearing this field first so that the following setActiveItem call does not destroy it.
    /// </summary>
    GameObject creatingObject; // like: cooker
    /// <summary>
    /// Scaled by hookFlyTime and added once per frame while the hook flies, so the vertical step
    /// changes as the flight goes on. At hookFlyTime -0.5 it adds +0.1 on y (upward); at +0.5 it
    /// adds -0.1.
    /// </summary>
    Vector3 hookDownForce = new Vector3(0, -0.2f, 0f);
    /// <summary>
    /// Spear thrust distance along its forward axis. At spearSpeed 2 units per second the thrust
    /// lasts about 0.125 s out and the same back.
    /// </summary>
    float spearForwardOfs = 0.25f;
    float spearSpeed = 2.0f;
    /// <summary>
    /// Every object placed through Update's building branch. Destroyed entries compare equal to
    /// null under Unity's overloaded ==, which is what checkForDeletedObjects relies on to prune
    /// them.
    /// </summary>
    [HideInInspector]
    public List<GameObject> createdObjects = new List<GameObject>();
    /// <summary>
    /// Limits both the placement ray length and how far placePos may be from the camera. A preview
    /// further away than this is hidden.
    /// </summary>
    float maxSpawnDist = 2.0f; // so u cannot create objects from other side of the map
    /// <summary>
    /// Shared state machine for every tool, not only the hook. InHand means idle, and any other
    /// value makes isBusy return true, which makes setActiveItem ignore item changes until the
    /// action finishes.
    /// </summary>
    HookState hookState = HookState.InHand;
    GameObject activeHook;
    GameObject hookLine;
    LineRenderer hookLineLR;
    ItemType activeItem = ItemType.None;
    /// <summary>
    /// How far the spear model has moved from its rest pose along its forward axis. The thrust ends
    /// above spearForwardOfs and the return ends below 0.
    /// </summary>
    float curSpearForward;
    /// <summary>
    /// Accumulated rotation in degrees applied to the rod, axe, hammer and crowbar models. The rod
    /// swings it down to about -70 and back to 0 or above; the melee tools swing it up to their
    /// limit and back to 0 or below.
    /// </summary>
    float curFishingRot;
    Transform fishingRodEnd; // endpoint on fishing rod to show up
    /// <summary>
    /// Set negative in OnUseEnd (-0.1 minus holdFrac) and increased by deltaTime in flight. While
    /// it is negative, hookDownForce lifts the hook, so a longer hold gives a longer rise and a
    /// longer flight.
    /// </summary>
    float hookFlyTime = 0;
    /// <summary>
    /// Hook rotation at throw time with its roll (z) removed. The flying hook slerps toward it.
    /// </summary>
    Quaternion tgQ;
    /// <summary>
    /// True while the floater is cast. It switches the rod's FlyingToTarget branch from the back
    /// swing before a cast to reeling in and resolving the catch.
    /// </summary>
    [HideInInspector]
    public bool bDuringFishing;
    /// <summary>
    /// Floater position when reeling starts, used as the Lerp start point toward the rod tip.
    /// </summary>
    Vector3 savedPos; // used during lerp

    /// <summary>
    /// Last ground point under the center ray within maxSpawnDist. It keeps its old value on frames
    /// where the ray finds no valid ground.
    /// </summary>
    Vector3 placePos = Vector3.zero;

    /// <summary>
    /// Cap for the use-button hold time. holdFrac = min(holdTime, maxTime) / maxTime, so a
    /// non-negative hold maps into 0..1.
    /// </summary>
    float maxTime = 1.0f;
    float minTime = 0.0f;

    /// <summary>
    /// Tint applied to the object under the crosshair while the axe is held.
    /// </summary>
    Color darkGrey = new Color(0.25f, 0.25f, 0.25f);
    /// <summary>
    /// Rotate presses shorter than this snap the preview by 90 degrees; longer holds turn it
    /// continuously once this time has passed.
    /// </summary>
    float minRotTime = 0.25f;
    /// <summary>
    /// Last normalized hold strength. It sets the hook's initial rise in OnUseEnd and the floater
    /// launch speed in Update.
    /// </summary>
    float holdFrac = 0.0f;

    /// <summary>
    /// True between OnUseBegin and OnUseEnd. The rod waits in WaitForReleaseBeforeReturningToHand
    /// until this becomes false.
    /// </summary>
    bool bUseHeld;
    /// <summary>
    /// Object currently tinted by setAxeHighLight, remembered so its colour can be restored when
    /// the target changes.
    /// </summary>
    GameObject lastAxeHL;

    /// <summary>
    /// True only when the torch is the active item and its first child, treated here as the flame,
    /// is active. Update forces that child off when it dips below y 0. The torch model must have at
    /// least one child.
    /// </summary>
    public bool isPlayerHoldingFire()
    {
        if( activeItem != ItemType.Torch )
        {
            return false;
        }
        if( cam_torch == null )
        {
            return false;
        }
        GameObject go0 = cam_torch.transform.GetChild(0).gameObject;
        if( !go0.active )
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Drops the held model when the inventory no longer has at least one of the active item. It
    /// goes through setActiveItem, so that call's busy and inventory checks still apply.
    /// </summary>
    public void removeItemFromHandIfNotPresentInInventory()
    {
        if( !InventorySystem.Singleton.hasItem( activeItem , 1 ))
        {
            setActiveItem(ItemType.None, false);
        }
    }

    /// <summary>
    /// The n-- compensates for RemoveAt shifting later entries down. For [A, null, B], removing
    /// index 1 moves B to index 1, and n returning to 0 then incrementing to 1 checks B rather than
    /// skipping it.
    /// </summary>
    public void checkForDeletedObjects()
    {
        for(int n=0; n<createdObjects.Count; n++)
        {
            if( createdObjects[n] == null )
            {
                createdObjects.RemoveAt(n);
                n--;
            }
        }
    }

    /// <summary>
    /// Removes only the first matching entry; the IndexOf test makes an unknown object a no-op.
    /// </summary>
    public void onObjectDestroyed( GameObject go )
    {
        if( createdObjects.IndexOf( go ) != -1 )
        {
            createdObjects.Remove(go);
        }
    }

    /// <summary>
    /// GameObject.Find only finds active objects, so once the menu camera has been deactivated
    /// later calls skip straight to the movement component.
    /// </summary>
    public void enablePlayerMovement()
    {
        GameObject go = GameObject.Find("MenuCamera");
        if( go != null )
        {
            go.active = false;            
        }
        pm.enablePlayerMovement();

    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, but the list is cleared right away, so nothing
    /// in this system refers to these objects afterward.
    /// </summary>
    public void deleteCreatedObjects()
    {
        for( int n=0; n<createdObjects.Count; n++ )
        {
            GameObject go = createdObjects[n];
            Destroy(go);
        }
        createdObjects.Clear();
    }

    /// <summary>
    /// ReturningToHand is the only hook state with the hook collider enabled (Update's AtTarget
    /// branch turns it on), so this is when the hook can pick things up.
    /// </summary>
    public bool isHookInLootingMode()
    {
        if( activeItem != ItemType.Hook )
        {
            return false;
        }
        if( hookState != HookState.ReturningToHand )
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns true exactly when the use button went down this frame. In the raw fish and potato
    /// branches it is called inside a block already gated on that flag, so it is true there.
    /// </summary>
    public bool checkDoubleTap()
    {
        if(UIGamePlayMain.bUseDownThisFrame )
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Only the MeshRenderer on the object itself is changed; renderers on child objects keep their
    /// shadow settings.
    /// </summary>
    public void SetupViewMesh( GameObject go )
    {
        MeshRenderer mr = go.GetComponent<MeshRenderer>();
        if( mr != null )
        {
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            mr.receiveShadows = false;
        }
    }

    /// <summary>
    /// Hides every view model and turns off its shadows, then caches the rod tip. Every view model
    /// and the floater must be assigned in the inspector or this throws before IsLoaded takes
    /// effect.
    /// </summary>
    public override void Init()
    {
        Singleton = this;
        IsLoaded = true;
        // sea stuff
        fishingRodFloater.active = false;
        // model stuff
        cam_hook.active = false;
        SetupViewMesh( cam_hook );
        cam_spear.active = false;
        SetupViewMesh(cam_spear);
        cam_mug.active = false;
        SetupViewMesh(cam_mug);
        cam_fish.active = false;
        SetupViewMesh(cam_fish);
        cam_fish_cooked.active = false;
        SetupViewMesh( cam_fish_cooked );
        cam_axe.active = false;
        SetupViewMesh(cam_axe);
        cam_potato.active = false;
        SetupViewMesh(cam_potato);
        cam_potato_cooked.active = false;
        SetupViewMesh(cam_potato_cooked);
        cam_fish2.active = false;
        SetupViewMesh(cam_fish2);
        cam_fish2_cooked.active = false;
        SetupViewMesh( cam_fish2_cooked );
        cam_fishingRod.active = false;
        SetupViewMesh( cam_fishingRod );
        cam_hammer.active = false;
        SetupViewMesh( cam_hammer );
        cam_seeds.active = false;
        SetupViewMesh( cam_seeds );
        cam_crowbar.active = false;
        SetupViewMesh( cam_crowbar );
        cam_torch.active = false;
        SetupViewMesh( cam_torch );

        // The rod's first child marks the line start and the point the floater is reset to on a
        // cast.
        fishingRodEnd = cam_fishingRod.transform.GetChild(0);
    }


    /// <summary>
    /// True for any item other than None, including buildables that show a preview instead of a
    /// view model.
    /// </summary>
    public bool hasActiveItem()
    {
        if( activeItem == ItemType.None )
        {
            return false;
        }
        return true;
    }

    public ItemType getActiveItem()
    {
        return activeItem;
    }

    /// <summary>
    /// Resets activeItem to None and hookState to InHand, which aborts any throw or swing in
    /// progress. It hides the floater, hook, line and every view model and clears the axe tint. The
    /// hold circle is reset only when the UI singleton exists.
    /// </summary>
    public void hideAllStuff()
    {
        if( UIGamePlayMain.Singleton != null )
        {
            UIGamePlayMain.Singleton.API_SetFracCircleFrac(0);
        }
        activeItem = ItemType.None;
        hookState = HookState.InHand;
        fishingRodFloater.active = false;
        if( hookLine != null )
        {
            hookLine.active = false;
        }
        if( activeHook != null )
        {
            activeHook.active = false;
        }
        // models
        cam_hook.active = false;
        cam_spear.active = false;
        cam_mug.active = false;
        cam_fishingRod.active = false;
        cam_hammer.active = false;
        cam_fish.active = false;
        cam_fish_cooked.active = false;
        cam_axe.active = false;
        cam_potato.active = false;
        cam_potato_cooked.active = false;
        cam_fish2_cooked.active = false;
        cam_fish2.active = false;
        cam_seeds.active = false;
        cam_crowbar.active = false;
        cam_torch.active = false;

        // Passing null restores the colour of the previously tinted object and forgets it.
        setAxeHighLight( null );
    }

    /// <summary>
    /// BoxColliders are disabled so the center ray in Update does not hit the preview itself and
    /// keep placement off the ground. Chest and bed use buttons stay hidden until Update places the
    /// object and shows them again.
    /// </summary>
    void setupCreatingObject( GameObject pfb )
    {
        creatingObject = Object.Instantiate(pfb);
        creatingObject.active = true; // show it during building

        Component[] cs = creatingObject.GetComponents(typeof(BoxCollider));
        foreach ( Component c in cs )
        {
            BoxCollider bc=(BoxCollider)c;
            bc.enabled = false;
        }

        Chest pc = creatingObject.GetComponent<Chest>();
        if( pc != null )
        {
            pc.forceButtonHide();
        }

        BedScript br = creatingObject.GetComponent<BedScript>();
        if( br != null )
        {
            br.forceButtonHide();
        }
    }

    /// <summary>
    /// Returns float.MaxValue when createdObjects has no StandingTorchScript, so callers comparing
    /// against a range treat that as out of range.
    /// </summary>
    public float findMinDistToNearestStandingTorch( Vector3 v )
    {
        float minDist = float.MaxValue;
        for(int n=0; n<createdObjects.Count; n++)
        {
            GameObject go = createdObjects[n];
            StandingTorchScript sts = go.GetComponent<StandingTorchScript>();
            if( sts == null )
            {
                continue;
            }
            Vector3 delta = sts.transform.position-v;
            float d = delta.magnitude;
            if( d<minDist )
            {
                minDist = d;
            }
        }
        return minDist;
    }

    /// <summary>
    /// The preview is destroyed before the busy and inventory checks, so a rejected call still
    /// removes it. A successful call resets everything through hideAllStuff and then shows the
    /// model or creates a preview for the item. activeItem is set afterward because hideAllStuff
    /// cleared it, and then placed objects and other systems are told. For example, Cooker creates
    /// a pfb_cooker preview with colliders off, while Axe shows cam_axe.
    /// </summary>
    public void setActiveItem(ItemType it, bool bShowNotif = false )
    {
        if( creatingObject != null )
        {
            Destroy(creatingObject);
            creatingObject = null;
        }

        if( isBusy() )
        {
            return;
        }

        if( !InventorySystem.Singleton.hasItem(it, 1) )
        {
            // he has no such item available in his bag
            return;
        }

        hideAllStuff();

        if ( it == ItemType.FishingRod )
        {
            cam_fishingRod.active = true;
        }
        if (it == ItemType.Spear )
        {
            cam_spear.active = true;
        }
        if( it == ItemType.Hook )
        {
            cam_hook.active = true;
        }
        if( it == ItemType.EmptyMug )
        {
            cam_mug.active = true;
            // The water child is off for the empty mug and on for both the salt and drinkable
            // mugs, so those two look the same.
            setMugState( false );
        }
        if( it == ItemType.SaltWaterMug )
        {
            cam_mug.active = true;
            setMugState( true );
        }
        if( it == ItemType.DrinkableWaterMug )
        {
            cam_mug.active = true;
            setMugState( true );
        }
        if( it == ItemType.CookedPotato )
        {
            cam_potato_cooked.active = true;
        }
        if( it == ItemType.Potato )
        {
            cam_potato.active = true;
        }
        if( it == ItemType.WaterPurifier )
        {
            setupCreatingObject( pfb_waterPurifier );
        }
        if( it == ItemType.Cooker )
        {
            setupCreatingObject( pfb_cooker );
        }
        if( it == ItemType.SeedPot )
        {
            setupCreatingObject( pfb_seedBox );
        }
        if( it == ItemType.PalmBox )
        {
            setupCreatingObject( pfb_palmBox );
        }
        if( it == ItemType.Table )
        {
            setupCreatingObject( pfb_table );
        }
        if( it == ItemType.Chair )
        {
            setupCreatingObject( pfb_chair );
        }
        if( it == ItemType.StandingTorch )
        {
            setupCreatingObject( pfb_standingTorch );
        }
        if( it == ItemType.Chest )
        {
            setupCreatingObject( pfb_chest );
        }
        if( it == ItemType.Bed )
        {
            setupCreatingObject( pfb_bed );
        }
        if( it == ItemType.Bench )
        {
            setupCreatingObject( pfb_bench );
        }
        if( it == ItemType.CodFish )
        {
            cam_fish.active = true;
        }
        if( it == ItemType.Axe )
        {
            cam_axe.active = true;
        }
        if( it == ItemType.CookedCodFish )
        {
            cam_fish_cooked.active = true;
        }
        if( it == ItemType.CookedTenchFish )
        {
            cam_fish2_cooked.active = true;
        }
        if( it == ItemType.Seeds )
        {
            cam_seeds.active = true;
        }
        if( it == ItemType.Crowbar )
        {
            cam_crowbar.active = true;
        }
        if( it == ItemType.Torch )
        {
            cam_torch.active = true;
        }
        if( it == ItemType.TenchFish )
        {
            cam_fish2.active = true;
        }
        if( it == ItemType.Hammer )
        {
            cam_hammer.active = true;
        }

        // Set only after hideAllStuff, which resets it to None.
        activeItem = it;

        // notify all objects
        foreach( GameObject go in createdObjects )
        {
            Cooker c=go.GetComponent<Cooker>();
            if( c != null )
            {
                c.onPlayerItemInHand(activeItem);
            }
            SeedBox sb = go.GetComponent<SeedBox>();
            if( sb != null )
            {
                sb.onPlayerItemInHand(activeItem);
            }
            WaterPurifier wp = go.GetComponent<WaterPurifier>();
            if( wp != null )
            {
                wp.onPlayerItemInHand(activeItem);
            }
            PalmBox pb = go.GetComponent<PalmBox>();
            if( pb != null )
            {
                pb.onPlayerItemInHand(activeItem);
            }
        }

        CoreGameplay.Singleton.SendToAll_OnChangedActiveItem();
        SoundSystem.Singleton.OnChangedActiveItem();

        // Only shown when asked, so the silent item changes after eating or placing do not
        // overwrite their own notification.
        if( bShowNotif == true )
        {
            showHintForActiveItem();
        }

    }

    /// <summary>
    /// Only SeedPot, PalmBox, WaterPurifier and Cooker can return true; those check for a placed
    /// object with the matching component. Any other type returns false even if such an object was
    /// placed.
    /// </summary>
    public bool isObjectOnRaft( ItemType t )
    {
        foreach( GameObject go in createdObjects )
        {
            SeedBox sb = go.GetComponent<SeedBox>();
            if( sb != null )
            {
                if( t == ItemType.SeedPot )
                {
                    return true;
                }
            }

            PalmBox pb = go.GetComponent<PalmBox>();
            if( pb != null )
            {
                if( t == ItemType.PalmBox )
                {
                    return true;
                }
            }

            WaterPurifier wp = go.GetComponent<WaterPurifier>();
            if( wp != null )
            {
                if( t == ItemType.WaterPurifier )
                {
                    return true;
                }
            }

            Cooker c = go.GetComponent<Cooker>();
            if( c != null )
            {
                if( t == ItemType.Cooker )
                {
                    return true;
                }
            }

        }
        return false;
    }

    /// <summary>
    /// Some hints depend on isObjectOnRaft: the salt water, raw food and seed hints say "use" when
    /// the station is already placed and "craft" when it is not. Items with no entry, such as Spear
    /// or Torch, hide the current notification instead of showing an empty one.
    /// </summary>
    public void showHintForActiveItem()
    {
        string hint = string.Empty;
        if( activeItem == ItemType.Hook )
        {
            hint = "Throw the hook to grab items from the water. Hold the USE button longer to cast it further away. Use the hook or other tools to defend the raft or yourself from the shark.";
        }else if( activeItem == ItemType.Scrap )
        {
            hint = "Go to craft menu and craft some useful things from this scrap.";
        }else if( activeItem == ItemType.EmptyMug )
        {
            hint = "Go near the ocean and press USE to fill the mug with salt water.";
        }else if( activeItem == ItemType.SaltWaterMug )
        {
            if( isObjectOnRaft(ItemType.WaterPurifier) )
            {
                hint = "Go to the water purifier and USE it to make this water drinkable.";
            }else{
                hint = "Craft the water purifier and USE it to make this water drinkable.";
            }        
        }else if( activeItem == ItemType.Potato || activeItem == ItemType.TenchFish || activeItem == ItemType.CodFish )
        {
            if( isObjectOnRaft(ItemType.Cooker) )
            {
                hint = "Eat it raw or use the cooker to cook it. Cooked food gives you more life.";
            }else{
                hint = "Eat it raw or craft the cooker to cook it. Cooked food gives you more life.";
            }
        }else if( activeItem == ItemType.CookedPotato|| activeItem == ItemType.CookedTenchFish || activeItem == ItemType.CookedCodFish )
        {
            if( activeItem == ItemType.CookedPotato )
            {
                hint = "Press use to it the cooked potato and restore your hunger and health.";
            }else{
                hint = "Press use to it the cooked fish and restore your hunger and health.";
            }
        }else if( activeItem == ItemType.Axe )
        {
            hint = "Use this to destroy pieces of the raft or to harvest the palm tree.";
        }else if( activeItem == ItemType.FishingRod )
        {
            hint = "Press USE to start fishing and wait for the fish, then press USE again to catch it.";
        }else if( activeItem == ItemType.Hammer )
        {
            hint = "Use this to expand your raft. Look around to find a suitable place for building.";
        }else if( activeItem == ItemType.PalmBox )
        {
            hint = "Build it somewhere and use the palm seeds to plant the palm. Wait until it's ready and then use axe to cut down the palm.";
        }else if( activeItem == ItemType.Cooker )
        {
            hint = "Build it somewhere and start using it to cook potatos and fishes.";
        }else if( activeItem == ItemType.WaterPurifier )
        {
            hint = "Build it somewhere and start using it to purify the salt water.";
        }else if( activeItem == ItemType.Seeds )
        {
            if( isObjectOnRaft( ItemType.PalmBox) )
            {
                hint = "Use the big palm box to plant the palm seeds. Then wait until it grows and cut it down with axe.";
            }else{
                hint = "Craft the big palm box and use the seeds there to plant the palm tree.";
            }

        }else{
            UIGamePlayMain.Singleton.API_HideNotification();
            return;
        }
        UIGamePlayMain.Singleton.API_ShowNotification(hint);
    }

    /// <summary>
    /// Any hookState other than InHand counts as busy, including a swing or cast that is only
    /// partly done.
    /// </summary>
    public bool isBusy()
    {
        if( hookState == HookState.InHand )
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Only the hammer counts as building mode. Holding a buildable item shows a preview but does
    /// not count.
    /// </summary>
    public bool isBuildingModeActive()
    {
        return (activeItem == ItemType.Hammer);
    }

    /// <summary>
    /// Expects a child named "mug_water" directly under the mug model; FindChild is the older name
    /// for Transform.Find.
    /// </summary>
    public void setMugState( bool s )
    {
        Transform tr = cam_mug.transform.FindChild("mug_water");
        tr.gameObject.active = s;
    }    

    /// <summary>
    /// Ray through the middle of the screen. The integer division floors odd sizes, so 1081x721
    /// gives (540, 360).
    /// </summary>
    public Ray GetCenterRay()
    {
        // Construct a ray from the current touch coordinates
        var screenPoint = new Vector2(Screen.width / 2, Screen.height / 2);
        Ray ray = Camera.main.ScreenPointToRay(screenPoint);
        return ray;
    }

	/// <summary>
	/// A 2-unit ray against layers 4, 10 and 11; layer 4 is Unity's built-in Water layer. The
	/// Raycast result is ignored, but the out parameter is left default on a miss, so hit.collider
	/// is null and the method returns false. A nearer collider on layer 10 or 11 blocks the water,
	/// and only the two object names below count as water.
	/// </summary>
	public bool isLookingAtWater()
	{
        Ray ray = GetCenterRay();
        RaycastHit hit;
        // also uses 10th layer
        int layerMask = (1<<4) | (1<<10) | (1<<11);
        if (Physics.Raycast(ray, out hit, 2.0f, layerMask ))
        {
        }
        if( hit.collider == null )
        {
            return false;
        }
        GameObject go = hit.collider.gameObject;
        if( go == null )
        {
            return false;
        }
        if( go.name.CompareTo("WaterPlane") == 0 )
        {
            return true;
        }
        if( go.name.CompareTo("WaterProDaytime") == 0 )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Up to 100 units on layer 10 only. It returns the GameObject owning the hit collider, and
    /// callers look for Cooker, SeedBox, WaterPurifier or PalmBox directly on that object.
    /// </summary>
    public GameObject checkLookAtUseable()
    {
        Ray ray = GetCenterRay();
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 100.0f, ( 1<<10 ) ))
        {
        }
        if( hit.collider == null )
        {
            return null;
        }
        GameObject go = hit.collider.gameObject;
        return go;
    }


    /// <summary>
    /// Runs after Update has moved the hook, floater and view models, so the line endpoints match
    /// this frame's positions. Point 0 is the rod tip or the thrown hook and point 1 is the floater
    /// or the hand model. In AtTarget the hook no longer moves, so only the hand end is refreshed.
    /// </summary>
    public void LateUpdate()
    {
        if( activeItem == ItemType.FishingRod )
        {
            if( hookLineLR != null && hookLineLR.gameObject.active )
            {
                hookLineLR.SetPosition( 0, fishingRodEnd.transform.position );
                hookLineLR.SetPosition( 1, fishingRodFloater.transform.position );
            }
        }else if( activeItem == ItemType.Hook )
        {
            if( hookState == HookState.InHand )
            {
            }else if(hookState == HookState.FlyingToTarget )
            {
                hookLineLR.SetPosition( 0, activeHook.transform.position );
                hookLineLR.SetPosition( 1, cam_hook.transform.position );
            }else if( hookState == HookState.AtTarget )
            {
                hookLineLR.SetPosition( 1, cam_hook.transform.position );
            }else if( hookState == HookState.ReturningToHand )
            {
                hookLineLR.SetPosition( 0, activeHook.transform.position );
                hookLineLR.SetPosition( 1, cam_hook.transform.position );
            }
        }
    }

    /// <summary>
    /// Creates one LineRenderer object on first use and afterward only reactivates it; the hook and
    /// the fishing rod share it. SetWidth and SetColors are the older LineRenderer API for start
    /// and end width and colour.
    /// </summary>
    public void showLineRenderer()
    {
        if( hookLine == null )
        {
            hookLine = new GameObject("ViewLineRenderer");
            hookLineLR = hookLine.AddComponent<LineRenderer>();

            float lineWidth = 0.015f;
            hookLineLR.SetWidth(lineWidth, lineWidth);
            hookLineLR.SetColors(Color.gray, Color.gray);

            if( mat_line == null )
            {
                hookLineLR.material = new Material(Shader.Find("Legacy Shaders/Diffuse Fast"));
                hookLineLR.material.color = Color.gray;
            }else{
                hookLineLR.material = mat_line;
            }
        }else{
            hookLine.active = true;
        }
    }

    /// <summary>
    /// Uses placePos from the latest valid ground hit, so before any hit it measures to the world
    /// origin.
    /// </summary>
    public float calcCamDistToSpawnPos()
    {
        return Vector3.Distance( Camera.main.transform.position, placePos);
    }

    /// <summary>
    /// A 2-unit reach against layers 10, 11 and 12, with the Raycast result ignored in favour of
    /// the null collider check as in isLookingAtWater.
    /// </summary>
    public GameObject doMeleeRay()
    {
        Ray ray = GetCenterRay();
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 2.0f, (1<<11) | (1<<12) |(1<<10)))
        {
        }
        if( hit.collider == null )
        {
            return null;
        }
        GameObject go = hit.collider.gameObject;
        return go;
    }

    /// <summary>
    /// The hammer sound plays before the ray, even on a miss. A layer 12 hit looks for SharkAI on
    /// the hit object, its parent and then its grandparent, and gives up when none has it. Any
    /// other hit only has an effect with the axe: a PalmBox on the parent takes an axe hit, then
    /// Buildable or PalmBox on the hit object takes 25 damage, and anything else is destroyed
    /// outright. Other items on non-shark hits do nothing more.
    /// </summary>
    public void doMeleeAttack()
    {
        if( activeItem == ItemType.Hammer )
        {
            SoundSystem.Singleton.OnHammerHit();
        }
        GameObject hit = doMeleeRay();
        if( hit == null )
        {
            return;
        }

        if( hit.layer == 12 )
        {
            SharkAI sai = hit.GetComponent<SharkAI>();
            if( sai == null )
            {
                if( hit.transform.parent == null )
                {
                    return;
                }
                GameObject parent = hit.transform.parent.gameObject;
                sai = parent.GetComponent<SharkAI>();
                if( sai == null )
                {
                    if( hit.transform.parent.parent == null )
                    {
                        return;
                    }
                    GameObject parent2 = hit.transform.parent.parent.gameObject;
                    sai = parent2.GetComponent<SharkAI>();
                    if( sai == null )
                    {
                        return;
                    }
                }
            }
            // Any active item can strike the shark this way, including the hook when it reaches
            // the water and the spear at full extension.
            sai.onPlayerHitShark(activeItem);
        }else if( activeItem == ItemType.Axe )
        {
            GameObject hitAddObj;
            if( hit.transform.parent != null )
            {
                hitAddObj = hit.transform.parent.gameObject;
                PalmBox pb2 = hitAddObj.GetComponent<PalmBox>();
                if(pb2!=null)
                {
                    pb2.onAxeHit();
                    SoundSystem.Singleton.OnWoodDestruction();
                    return;
                }
            }else{
                hitAddObj = null;
            }

            Buildable b = hit.GetComponent<Buildable>();
            PalmBox pb = hit.GetComponent<PalmBox>();
            if( b != null )
            {
                // A true result from applyDamage is treated as destroyed and yields one Plank.
                // Otherwise the remaining health is read back for the message.
                if( b.applyDamage( 25 ) )
                {
                    UIGamePlayMain.Singleton.API_ShowNotification( "You have destroyed the " + b.getStringName() + "!" );
                    InventorySystem.Singleton.addItem( ItemType.Plank, 1, false );
                }else{
                    int hl = b.health;
                    UIGamePlayMain.Singleton.API_ShowNotification( "You have damaged the " + b.getStringName() + ", health left: " + hl + "!" );
                }
                SoundSystem.Singleton.OnWoodDestruction();
            }else if( pb != null )
            {
                if( pb.applyDamage( 25 ) )
                {
                    UIGamePlayMain.Singleton.API_ShowNotification( "You have destroyed the palmbox!" );
                    InventorySystem.Singleton.addItem( ItemType.Plank, 1, false );
                }else{
                    int hl = pb.health;
                    UIGamePlayMain.Singleton.API_ShowNotification( "You have damaged the palmbox, health left: "+ hl +"!" );
                }
                SoundSystem.Singleton.OnWoodDestruction();
            }else
            {
                // Anything on layers 10 or 11 within reach that has no Buildable or PalmBox is
                // destroyed and dropped from createdObjects.
                Destroy(hit);
                Singleton.removeObject( hit );
            }
        }
        
    }

    /// <summary>
    /// Removes the first matching entry only and does nothing when the object is absent.
    /// </summary>
    public void removeObject( GameObject go )
    {
        for(int n=0; n<createdObjects.Count; n++ )
        {
            if( createdObjects[n] == go )
            {
                createdObjects.RemoveAt(n);
                return;
            }
        }
    }

    /// <summary>
    /// Caps the hold, normalizes it and shows it on the UI circle. With maxTime 1, a hold of 0.4
    /// gives 0.4 and a hold of 2.5 gives 1.
    /// </summary>
    public void updateHoldTime(float holdTime)
    {
        if(holdTime > maxTime)
        {
            holdTime = maxTime;
        }
        holdFrac = holdTime / maxTime;
        UIGamePlayMain.Singleton.API_SetFracCircleFrac( holdFrac );
    }

    /// <summary>
    /// The hook charges only while still in hand. The rod charges only before a cast, during the
    /// back swing and the wait for release, so holding through the back swing sets the floater's
    /// launch speed.
    /// </summary>
    public override void OnUseHeld(float holdTime)
    {
        if( activeItem == ItemType.Hook )
        {
            if( hookState == HookState.InHand )
            {
                updateHoldTime( holdTime );
            }
        }

        if( activeItem == ItemType.FishingRod )
        {
            if( bDuringFishing == false )
            {
                if(hookState == HookState.WaitForReleaseBeforeReturningToHand ||
                    hookState == HookState.FlyingToTarget )
                {
                    updateHoldTime( holdTime );
                }
            }
        }
    }

    public override void OnUseBegin()
    {
        bUseHeld = true;
    }

    /// <summary>
    /// Releasing use throws the hook. The clone is made once and reused on later throws. Its
    /// collider stays off in flight so it collects nothing until the player reels it in. It is
    /// detached from the camera so it moves in world space, and it starts from the hand model's
    /// pose.
    /// </summary>
    public override void OnUseEnd(float holdTime)
    {
        bUseHeld = false;

        if( activeItem == ItemType.Hook )
        {
            if( hookState == HookState.InHand )
            {
                updateHoldTime( holdTime );
                SoundSystem.Singleton.OnThrowGeneric();
                // hook throw
                hookState = HookState.FlyingToTarget;
                if( activeHook == null )
                {
                     activeHook = Instantiate(cam_hook);
                }else{
                    activeHook.active = true;
                }
                showLineRenderer();
                cam_hook.active = false;
                activeHook.GetComponent<Collider>().enabled = false;
                activeHook.transform.SetParent(null);
                activeHook.transform.position = cam_hook.transform.position;
                activeHook.transform.rotation = cam_hook.transform.rotation;

                // make hook rotation 
                Vector3 v = activeHook.transform.rotation.eulerAngles;
                // Keeps pitch and yaw and drops roll, so the flying hook levels out as it slerps
                // toward tgQ.
                tgQ = Quaternion.Euler(v.x,v.y,0);

                // With a full hold (holdFrac 1) this starts at -1.1, so the first vertical step is
                // +0.22 and it rises until hookFlyTime reaches 0. A quick tap starts at -0.1 and
                // drops almost at once.
                hookFlyTime = -0.1f-holdFrac;
            }
        }
    }

    /// <summary>
    /// Does nothing when the target is unchanged, so the colour is not reapplied every frame.
    /// Otherwise it restores the old target's colour before tinting the new one; null only clears.
    /// </summary>
    public void setAxeHighLight(GameObject go)
    {
        if(go==lastAxeHL)
        {
            return;
        }        
        if( lastAxeHL != null )
        {
            // set it to default mat
            BuildSystem.Singleton.restoreObjectColor( lastAxeHL );
        }
        if( go != null )
        {
            BuildSystem.Singleton.setObjectColor( go, darkGrey );
        }
        lastAxeHL = go;
    }

    /// <summary>
    /// Called every frame while the axe is held, so the tint follows whatever doMeleeRay hits
    /// within 2 units.
    /// </summary>
    public void updateAxeHighLight()
    {
        GameObject hit = doMeleeRay();
        setAxeHighLight(hit);
    }

    public bool isPlacingItemOnMap()
    {
        if( creatingObject == null )
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Chest, cooker and purifier previews turn about their local Y axis; every other buildable
    /// turns about its local Z axis.
    /// </summary>
    void rotateCreatingObject(float delta)
    {
        if( activeItem == ItemType.Chest )
        {
            creatingObject.transform.Rotate(0,delta,0 );
        }else if( activeItem == ItemType.Cooker )
        {
            creatingObject.transform.Rotate(0,delta,0 );
        }else if( activeItem == ItemType.WaterPurifier )
        {
            creatingObject.transform.Rotate(0,delta,0 );
        }else{
            creatingObject.transform.Rotate(0,0,delta );
        }
    }

    /// <summary>
    /// A release before minRotTime counts as a tap and snaps 90 degrees. A longer hold has already
    /// been rotating in OnRotateHeld, so its release adds nothing.
    /// </summary>
    public override void OnRotateEnd( float holdTime )
    {
        if( creatingObject == null )
        {
            return;
        }
        if( holdTime < minRotTime )
        {
            rotateCreatingObject( 90 );
        }
    }

    /// <summary>
    /// After minRotTime the preview turns at 30 degrees per second for as long as the button is
    /// held.
    /// </summary>
    public override void OnRotateHeld( float holdTime )
    {
        if( creatingObject == null )
        {
            return;
        }
        if( holdTime > minRotTime )
        {
            rotateCreatingObject( Time.deltaTime*30 );
        }
    }

    /// <summary>
    /// Nothing runs until the map is ready. The building block comes first; then an else-if chain
    /// handles rod, spear, hook, mugs and food; then separate blocks handle axe, torch, hammer and
    /// crowbar. A single frame can run both the building block and one of those.
    /// </summary>
    public void Update()
    {
        if( !MapSystem.bMapReady )
        {
            return;
        }
        // Building branch for items that place a preview rather than showing a view model.
        if( activeItem == ItemType.WaterPurifier ||
            activeItem == ItemType.Cooker ||
            activeItem == ItemType.SeedPot ||
            activeItem == ItemType.PalmBox ||
            activeItem == ItemType.Table ||
            activeItem == ItemType.Bench ||
            activeItem == ItemType.Chair ||
            activeItem == ItemType.StandingTorch ||
            activeItem == ItemType.Chest ||
            activeItem == ItemType.Bed )
        {

            // Measured against the previous frame's placePos, so a preview hidden for distance
            // reappears only after the ray below finds ground in range again.
            float dist = calcCamDistToSpawnPos();
            if( dist > maxSpawnDist )
            {
                // object is too far away, hide it
                if( creatingObject != null )
                {
                    creatingObject.active = false;
                }
            }else{
                if( creatingObject != null && creatingObject.active == true )
                {
                    // Placing turns the colliders and chest or bed buttons back on and hands the
                    // object to createdObjects. It clears creatingObject so setActiveItem(None)
                    // will not destroy it, and then removes one of the item from the inventory.
                    if( UIGamePlayMain.bUseDownThisFrame )
                    {
                        // place it on the ground
                        // enable collider back
                        Component[] cs = creatingObject.GetComponents(typeof(BoxCollider));
                        foreach ( Component c in cs )
                        {
                            BoxCollider bc=(BoxCollider)c;
                            bc.enabled = true;
                        }

                        Chest pc = creatingObject.GetComponent<Chest>();
                        if( pc != null )
                        {
                            pc.forceButtonShow();
                        }

                        BedScript br = creatingObject.GetComponent<BedScript>();
                        if( br != null )
                        {
                            br.forceButtonShow();
                        }

                        createdObjects.Add( creatingObject );
                        creatingObject = null;
                        UIGamePlayMain.Singleton.API_ShowNotification("Congratulations, you have build a " + activeItem.ToString() + "!" );
                        InventorySystem.Singleton.takeFunds( activeItem, 1 );
                        setActiveItem(ItemType.None, false);
                        return;
                    }

                }
            }

            // Unmasked ray limited to maxSpawnDist. Because the preview's BoxColliders are off,
            // the ray reaches the ground under it.
            Ray ray = GetCenterRay();
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, maxSpawnDist ))
            {
            }
            if( hit.collider == null )
            {
                return;
            }
            GameObject go = hit.collider.gameObject;
            if( go == null )
            {
                return;
            }
            // Only colliders tagged BuildableGround update placePos; other hits leave the preview
            // where it was.
            if( !go.CompareTag("BuildableGround") )
            {
                return; // only allow to place object on ground
            }
            if( Vector3.Distance( hit.point, Camera.main.transform.position ) <= maxSpawnDist )
            {
                placePos = hit.point;

                if( creatingObject != null )
                {
                    creatingObject.active = true;
                    creatingObject.transform.position = placePos;
                }
            }
        }

        // Rod cycle: a press in hand starts the back swing (FlyingToTarget) to -70 degrees. Then
        // it waits for release, launches the floater and swings forward to 0 (ReturningToHand),
        // then waits in FishingRod_FlyingToTarget until the floater reports it is in water, then
        // InHand with bDuringFishing set. The next press repeats the back swing, this time pulling
        // the floater to the tip and resolving the catch.
        if( activeItem == ItemType.FishingRod )
        {
            if( hookState == HookState.InHand )
            {
                if( UIGamePlayMain.bUseDownThisFrame )
                {
                    SoundSystem.Singleton.OnRopeSound();
                    SoundSystem.Singleton.OnThrowGeneric();
                    // throw it
                    hookState = HookState.FlyingToTarget;
                    // Reeling in: the floater is told it was taken out and its position is saved
                    // so the back swing can pull it from there to the rod tip.
                    if( bDuringFishing )
                    {
                        UIGamePlayMain.Singleton.API_SetFracCircleFrac(0);
                        FishingRodFloater frf = fishingRodFloater.GetComponent<FishingRodFloater>();
                        frf.onTakeOut();
                        savedPos = fishingRodFloater.transform.position;
                    }
                }
            }else if( hookState == HookState.WaitForReleaseBeforeReturningToHand )
            {
                // The cast waits for the button to be released, so OnUseHeld keeps charging
                // holdFrac until then.
                if( bUseHeld == false )
                {
                    hookState = HookState.ReturningToHand;
                    bDuringFishing = true;
                    fishingRodFloater.transform.position = fishingRodEnd.position;
                    fishingRodFloater.active = true;
                    FishingRodFloater frf = fishingRodFloater.GetComponent<FishingRodFloater>();
                    Vector3 vel = Camera.main.transform.forward;
                    vel.y = 0;
                    vel.Normalize();
                    frf.ResetFloater();
                    // Horizontal speed is 0.5 + 2 * holdFrac along the camera's flattened forward:
                    // 0.5 for a tap, 1.5 at half charge, 2.5 at full.
                    frf.velocity =  vel*(0.5f+holdFrac*2);
                    showLineRenderer();
                }
            }else if( hookState == HookState.FlyingToTarget )
            {
                // Tilts back 250 degrees per second, so the -70 limit takes about 0.28 s.
                float rotSpeed = -Time.deltaTime*250;
                curFishingRot += rotSpeed;
                cam_fishingRod.transform.Rotate(rotSpeed,0,0);

                float maxRotTime = -70.0f; // in degrees

                if( bDuringFishing )
                {
                    // curFishingRot runs from 0 toward -70, so at -35 frac is 0.5 and the floater
                    // is halfway to the tip. Vector3.Lerp clamps frac above 1 on the frame that
                    // passes -70.
                    float frac = curFishingRot / maxRotTime;
                    fishingRodFloater.transform.position = Vector3.Lerp( savedPos, fishingRodEnd.position, frac );
                }


                if( curFishingRot < maxRotTime )
                {
                    if( bDuringFishing == false )
                    {
                        hookState = HookState.WaitForReleaseBeforeReturningToHand;
                    }else{
                        hookState = HookState.ReturningToHand;
                        FishingRodFloater frf = fishingRodFloater.GetComponent<FishingRodFloater>();
                        if( frf.hasFish() )
                        {
                            // Random.Range with ints excludes 100, giving 0..99. Values 51..99 (49
                            // of 100) give a tench fish and 0..50 (51 of 100) give a cod fish.
                            if( Random.Range(0,100) > 50 )
                            {
                                UIGamePlayMain.Singleton.API_ShowNotification("You have caught a tench fish! It's now in your inventory.");
                                InventorySystem.Singleton.addItem( ItemType.TenchFish,1, false );
                            }else{
                                UIGamePlayMain.Singleton.API_ShowNotification("You have caught a cod fish! It's now in your inventory.");
                                InventorySystem.Singleton.addItem( ItemType.CodFish,1, false );
                            }
                        }else{
                            UIGamePlayMain.Singleton.API_ShowNotification("Sorry, no fish this time. Try again!");
                        }
                        bDuringFishing = false;
                        fishingRodFloater.active = false;
                        hookLine.active = false;
                    }
                }
            }else if( hookState == HookState.ReturningToHand )
            {
                // Swings forward at 120 degrees per second until the shared angle is back at 0 or
                // above.
                float rotSpeed = Time.deltaTime*120;
                curFishingRot += rotSpeed;
                cam_fishingRod.transform.Rotate(rotSpeed,0,0);
                if( curFishingRot >= 0 )
                {
                    hookState = HookState.FishingRod_FlyingToTarget;
                }
            }else if( hookState == HookState.FishingRod_FlyingToTarget )
            {
                FishingRodFloater frf = fishingRodFloater.GetComponent<FishingRodFloater>();
                if( frf.isInWater() )
                {
                    hookState = HookState.InHand;
                }
            }
        }else if( activeItem == ItemType.Spear )
        {
            if( hookState == HookState.InHand )
            {
                if( UIGamePlayMain.bUseDownThisFrame )
                {
                    SoundSystem.Singleton.OnThrowGeneric();
                    hookState = HookState.FlyingToTarget;
                }
            }else if( hookState == HookState.FlyingToTarget )
            {
                float dist = Time.deltaTime*spearSpeed;
                curSpearForward += dist;
                cam_spear.transform.position += cam_spear.transform.forward*dist;
                if( curSpearForward > spearForwardOfs )
                {
                    doMeleeAttack();
                    hookState = HookState.ReturningToHand;
                }
            }else if( hookState == HookState.ReturningToHand )
            {
                float dist = -Time.deltaTime*spearSpeed;
                curSpearForward += dist;
                cam_spear.transform.position += cam_spear.transform.forward*dist;
                if( curSpearForward < 0 )
                {
                    hookState = HookState.InHand;
                }
            }
        }else if( activeItem == ItemType.Hook )
        {
            // The hook travels 4 units per second along its negative local right axis, plus the
            // hookDownForce step. Falling below world height 0 counts as reaching the water
            // surface and triggers one melee ray from the camera.
            if( hookState == HookState.FlyingToTarget )
            {
                Vector3 pos = activeHook.transform.position;
                if( pos.y < 0 )
                {
                    // hook hit the water surface
                    hookState = HookState.AtTarget;
                    // do melee ray
                    doMeleeAttack();
                }else{
                    float speed = 4;
                    Vector3 right = activeHook.transform.right;
                    hookFlyTime += Time.deltaTime;
                    activeHook.transform.position += -right* speed * Time.deltaTime + hookDownForce*hookFlyTime;
                    activeHook.transform.rotation = Quaternion.Slerp(activeHook.transform.rotation, tgQ, 0.1f);
                }
            }else if( hookState == HookState.AtTarget )
            {
                // Pressing use at the target enables the hook collider so it collects items on the
                // way back, and starts the return.
                if( UIGamePlayMain.bUseDownThisFrame )
                {
                    UIGamePlayMain.Singleton.API_SetFracCircleFrac(0);
                    activeHook.GetComponent<Collider>().enabled = true;
                    hookState = HookState.ReturningToHand;
                    SoundSystem.Singleton.OnRopeSound();
                }
            }else if (hookState == HookState.ReturningToHand )
            {
                // The direction is flattened to the horizontal plane, so the return keeps the
                // hook's height and moves it 2 units per second toward the camera. The extra 90
                // degree yaw matches the flight axis along its local right.
                Vector3 camPos = Camera.main.transform.position;
                Vector3 forwardDir = activeHook.transform.position - camPos;
                forwardDir.y = 0;
                Quaternion fQ = Quaternion.LookRotation (forwardDir, Vector3.up);
                fQ *= Quaternion.Euler( 0,90,0 );
                activeHook.transform.rotation = Quaternion.Slerp(activeHook.transform.rotation, fQ, 0.1f);

                float len = forwardDir.magnitude;
                // Within 0.5 horizontal units the hook counts as back. Collected items go to the
                // inventory, skipping entries that became null, and then the hand model replaces
                // the thrown copy.
                if( len < 0.5f )
                {
                    activeHook.GetComponent<Collider>().enabled = false;
                    HookLogic hl = activeHook.GetComponent<HookLogic>();
                    for(int n=0;n<hl.pickedUp.Count;n++ )
                    {
                        Item it = hl.pickedUp[n];
                        if( it == null )
                        {
                            continue;
                        }
                        InventorySystem.Singleton.pickupItem( it );
                    }
                    hookLine.active = false;
                    activeHook.active = false;
                    cam_hook.active = true;
                    hookState = HookState.InHand;
                }else{
                    forwardDir.Normalize();
                    activeHook.transform.position -=  forwardDir * Time.deltaTime*2; // move in direction before the turn
                }
            }
        }else if( activeItem == ItemType.EmptyMug )
        {
            // Filling needs the center ray to hit water. The salt water mug is added and selected
            // only when takeFunds reports exactly one empty mug taken.
            if( UIGamePlayMain.bUseDownThisFrame )
            {
				if( isLookingAtWater() )
				{
                    int r1 = InventorySystem.Singleton.takeFunds( ItemType.EmptyMug, 1 );
                    if( r1 == 1 )
                    {
                        InventorySystem.Singleton.addItem( ItemType.SaltWaterMug, 1,false );
                        setActiveItem(  ItemType.SaltWaterMug, false );
                        UIGamePlayMain.Singleton.API_ShowNotification("You have filled the mug with salt water. Use the water purifier to get fresh water.");
                    }
				}else{
                    UIGamePlayMain.Singleton.API_ShowNotification("You must be at the water to fill the mug. Get closer to the edge of the raft to fill the mug with water.");
                }
            }
        }else if( activeItem == ItemType.SaltWaterMug )
        {
            // Salt water only works on a WaterPurifier under the crosshair on layer 10. Only an
            // Idle purifier accepts it and consumes the mug; Purifying and Ready just explain why
            // not.
            if( UIGamePlayMain.bUseDownThisFrame )
            {
                GameObject go = checkLookAtUseable();
                if( go != null )
                {
                    WaterPurifier wp = go.GetComponent<WaterPurifier>();
                    if( wp == null )
                    {
                        UIGamePlayMain.Singleton.API_ShowNotification("You can only use mug of salt water on water purifier.");
                    }else{
                        if( wp.state == WaterPurifierState.Idle )
                        {
                            // start purifier
                            wp.startPurifier();
                            UIGamePlayMain.Singleton.API_ShowNotification("You have started the water purifier. Wait until it's ready and take the drinkable water.");
                            InventorySystem.Singleton.takeFunds(ItemType.SaltWaterMug, 1 );
                            setActiveItem(ItemType.None, false);
                        }else if( wp.state == WaterPurifierState.Purifying )
                        {
                            UIGamePlayMain.Singleton.API_ShowNotification("This water purifier is busy. You have already supplied it with a mug of salt water.");
                        }else if( wp.state == WaterPurifierState.Ready )
                        {
                            UIGamePlayMain.Singleton.API_ShowNotification("This water purifier is ready. You should first take the created mug of drinkable water.");
                        }
                    }

                }
            }
        }else if( activeItem == ItemType.CookedCodFish || activeItem == ItemType.CookedTenchFish )
        {
            // Cooked fish is eaten on any use press; it needs no target.
            if( checkDoubleTap() )
            {
                PlayerLifeFunctionsSystem.Singleton.onItemEaten(activeItem);
                if(activeItem == ItemType.CookedCodFish)
                {
                    UIGamePlayMain.Singleton.API_ShowNotification("You have eaten the cooked cod fish.");
                }else{
                    UIGamePlayMain.Singleton.API_ShowNotification("You have eaten the cooked tench fish.");
                }
                InventorySystem.Singleton.takeFunds( activeItem, 1 );
                setActiveItem(ItemType.None, false);
            }
        }else if( activeItem == ItemType.CodFish || activeItem == ItemType.TenchFish )
        {
            // Aiming at a layer 10 object sends the fish to an Idle cooker or shows a message.
            // Aiming at nothing eats it raw. After cooking, the same fish stays selected with its
            // hint if more remain; otherwise the hand is cleared.
            if( UIGamePlayMain.bUseDownThisFrame )
            {
                GameObject go = checkLookAtUseable();
                if( go != null )
                {
                    Cooker c = go.GetComponent<Cooker>();
                    if( c == null )
                    {
                        UIGamePlayMain.Singleton.API_ShowNotification("You can only use fish on a cooker.");
                    }else{
                        if( c.state == CookerState.Idle )
                        {
                            // start cooking
                            if( activeItem == ItemType.CodFish )
                            {
                                c.startCooking( activeItem );
                            }else{
                                c.startCooking( activeItem );
                            }

                            UIGamePlayMain.Singleton.API_ShowNotification("You have started the cooking.");
                            InventorySystem.Singleton.takeFunds(activeItem, 1 );
                            if( InventorySystem.Singleton.hasItem( activeItem, 1 ) )
                            {
                                setActiveItem(activeItem, true );
                            }else{
                                setActiveItem(ItemType.None, false );
                            }
                        }else if( c.state == CookerState.Cooking )
                        {
                            UIGamePlayMain.Singleton.API_ShowNotification("This cooker is busy. You have already supplied it with a raw food.");
                        }else if( c.state == CookerState.Ready )
                        {
                            UIGamePlayMain.Singleton.API_ShowNotification("This cooker is ready. You should first take the cooked food.");
                        }
                    }

                }else{
                    if( checkDoubleTap() )
                    {
                        PlayerLifeFunctionsSystem.Singleton.onItemEaten(activeItem);
                        if(activeItem == ItemType.CodFish)
                        {
                            UIGamePlayMain.Singleton.API_ShowNotification("You have eaten the raw cod fish.");
                        }else{
                            UIGamePlayMain.Singleton.API_ShowNotification("You have eaten the raw tench fish.");
                        }
                        InventorySystem.Singleton.takeFunds( activeItem, 1 );
                        setActiveItem(ItemType.None, false);
                    }
                }
            }

        }else if( activeItem == ItemType.Potato )
        {
            // The potato goes to an Idle cooker or into a seed box with a free slot when one is
            // under the crosshair; aiming at nothing eats it raw. The cooker takes precedence when
            // both components are on the same object.
            if( UIGamePlayMain.bUseDownThisFrame )
            {            
                GameObject go = checkLookAtUseable();
                if( go != null )
                {
                    Cooker c = go.GetComponent<Cooker>();
                    SeedBox sb = go.GetComponent<SeedBox>();
                    if( c != null )
                    {
                        if( c.state == CookerState.Idle )
                        {
                            // start cooking
                            c.startCooking(ItemType.Potato);
                            UIGamePlayMain.Singleton.API_ShowNotification("You have started the cooking.");
                            InventorySystem.Singleton.takeFunds(ItemType.Potato, 1 );
                            if( InventorySystem.Singleton.hasItem( activeItem, 1 ) )
                            {
                                setActiveItem(activeItem, false );
                            }else{
                                setActiveItem(ItemType.None, false );
                            }
                        }else if( c.state == CookerState.Cooking )
                        {
                            UIGamePlayMain.Singleton.API_ShowNotification("This cooker is busy. You have already supplied it with a raw food.");
                        }else if( c.state == CookerState.Ready )
                        {
                            UIGamePlayMain.Singleton.API_ShowNotification("This cooker is ready. You should first take the cooked food.");
                        }
                    }else if( sb != null )
                    {
                        // seed pot
                        int nFreeSlots = sb.getFreeSlots();
                        // Zero free slots means full. Otherwise one potato is planted and consumed
                        // and the potato stays selected if more remain.
                        if( nFreeSlots != 0 )
                        {
                            sb.addSeed( ItemType.Potato );
                            UIGamePlayMain.Singleton.API_ShowNotification("You have planted the potato. Wait until it grows...");
                            InventorySystem.Singleton.takeFunds(ItemType.Potato, 1 );
                            if( InventorySystem.Singleton.hasItem( ItemType.Potato, 1 ) )
                            {
                                setActiveItem(ItemType.Potato, false );
                            }else{
                                setActiveItem(ItemType.None, false );
                            }
                        }else{
                            UIGamePlayMain.Singleton.API_ShowNotification("This seedbox is full.");
                        }
                    }else{
                        UIGamePlayMain.Singleton.API_ShowNotification("You can only use potato on a cooker or seed box.");
                    }
                }else{
                    if( checkDoubleTap() )
                    {
                        PlayerLifeFunctionsSystem.Singleton.onItemEaten(activeItem);
                        UIGamePlayMain.Singleton.API_ShowNotification("You have eaten the raw potato.");
                        InventorySystem.Singleton.takeFunds(ItemType.Potato, 1 );
                        setActiveItem(ItemType.None, false);
                    }
                }
            }
        }else if( activeItem == ItemType.Seeds )
        {
            if( UIGamePlayMain.bUseDownThisFrame )
            {
                GameObject go = checkLookAtUseable();
                if( go != null )
                {
                    PalmBox pb = go.GetComponent<PalmBox>();
                    SeedBox sb = go.GetComponent<SeedBox>();
                    // Seeds only start a PalmBox that is Idle. A full SeedBox gets its own
                    // message, and every other target, including a SeedBox with free slots, gets
                    // the generic message.
                    if( pb != null )
                    {
                        // seed box
                        if( pb.state == PalmBoxState.Idle )
                        {
                            // start growing
                            pb.startGrowing();
                            UIGamePlayMain.Singleton.API_ShowNotification("You have planted the tree. Wait until it grows...");
                            InventorySystem.Singleton.takeFunds(ItemType.Seeds, 1 );
                            setActiveItem(ItemType.None, false );
                        }else if( pb.state == PalmBoxState.Growing )
                        {
                            UIGamePlayMain.Singleton.API_ShowNotification("There is already a growing tree planted.");
                        }else if( pb.state == PalmBoxState.Ready )
                        {
                            UIGamePlayMain.Singleton.API_ShowNotification("There is already a fully grown tree. Cut it down with the axe first.");
                        }
                    }else if( sb != null && sb.getFreeSlots() == 0 )
                    {
                        UIGamePlayMain.Singleton.API_ShowNotification("This seedbox is full.");
                    }else{
                        UIGamePlayMain.Singleton.API_ShowNotification("You can only use seeds on the big seedbox.");
                    }
                }
            }
        }else if( activeItem == ItemType.CookedPotato )
        {
            // Cooked potato is eaten on any use press, like cooked fish.
            if( checkDoubleTap() )
            {
                PlayerLifeFunctionsSystem.Singleton.onItemEaten(activeItem);
                UIGamePlayMain.Singleton.API_ShowNotification("You have eaten the cooked potato.");
                InventorySystem.Singleton.takeFunds(ItemType.CookedPotato, 1 );
                setActiveItem(ItemType.None, false);
            }
        }else if( activeItem == ItemType.DrinkableWaterMug )
        {
            // Drinking consumes the drinkable mug and gives back an empty mug, which is then
            // selected so it can be refilled.
            if( UIGamePlayMain.bUseDownThisFrame )
            {
                PlayerLifeFunctionsSystem.Singleton.onItemEaten(activeItem);
                UIGamePlayMain.Singleton.API_ShowNotification("You have drank the drinkable water.");
                InventorySystem.Singleton.takeFunds(ItemType.DrinkableWaterMug, 1 );
                InventorySystem.Singleton.addItem( ItemType.EmptyMug, 1, false );
                setActiveItem(ItemType.EmptyMug, false);
            }
        }


        // Axe: the highlight updates every frame. A press swings up at 500 degrees per second to
        // 50 (about 0.1 s) and back at 180 per second (about 0.28 s). The hit lands only when the
        // swing is back at 0 or below.
        if( activeItem == ItemType.Axe )
        {
            // set ax highlight
            updateAxeHighLight();

            if( hookState == HookState.InHand )
            {
                if( UIGamePlayMain.bUseDownThisFrame )
                {
                    hookState = HookState.FlyingToTarget;
                    SoundSystem.Singleton.OnThrowGeneric();
                }
            }else if( hookState == HookState.FlyingToTarget )
            {
                float rotSpeed = Time.deltaTime*500;
                curFishingRot += rotSpeed;
                cam_axe.transform.Rotate(rotSpeed,0,0);
                float maxRotTime = 50.0f;
                if( curFishingRot > maxRotTime )
                {
                    hookState = HookState.ReturningToHand;
                }
            }else if( hookState == HookState.ReturningToHand )
            {
                float rotSpeed = -Time.deltaTime*180;
                curFishingRot += rotSpeed;
                cam_axe.transform.Rotate(rotSpeed,0,0);
                if( curFishingRot <= 0 )
                {
                    doMeleeAttack();
                    hookState = HookState.InHand;
                }
            }
        }
        
        // The first child of the torch model acts as the flame. Below world height 0 it is forced
        // off and presses are ignored; above it, each press toggles it and plays the switch sound.
        if( activeItem == ItemType.Torch )
        {
            GameObject go0 = cam_torch.transform.GetChild(0).gameObject;
            bool bHideFire = (go0.transform.position.y < 0);
            if( bHideFire )
            {
                go0.active = false; //simulate lighting down
            }else{
                if( UIGamePlayMain.bUseDownThisFrame )
                {
                    go0.active = !go0.active;
                    // torch switch sound
                    SoundSystem.Singleton.OnTorchSwitch();
                }
            }
        }

        // Hammer: swings up at 700 degrees per second to 80 and back at 240 per second.
        // doMeleeAttack plays the hammer sound on every finished swing, and hammer hits only
        // damage the shark.
        if( activeItem == ItemType.Hammer )
        {
            if( hookState == HookState.InHand )
            {
                if( UIGamePlayMain.bUseDownThisFrame )
                {
                    hookState = HookState.FlyingToTarget;
                    SoundSystem.Singleton.OnThrowGeneric();
                }
            }else if( hookState == HookState.FlyingToTarget )
            {
                float rotSpeed = Time.deltaTime*700;
                curFishingRot += rotSpeed;
                cam_hammer.transform.Rotate(rotSpeed,0,0);
                float maxRotTime = 80.0f;
                if( curFishingRot > maxRotTime )
                {
                    hookState = HookState.ReturningToHand;
                }
            }else if( hookState == HookState.ReturningToHand )
            {
                float rotSpeed = -Time.deltaTime*240;
                curFishingRot += rotSpeed;
                cam_hammer.transform.Rotate(rotSpeed,0,0);
                if( curFishingRot <= 0 )
                {
                    hookState = HookState.InHand;
                    doMeleeAttack();
                }
            }
        }

        // Crowbar: swings up at 400 degrees per second to 30 and back at 300 per second. Like the
        // hammer, doMeleeAttack only affects the shark for it.
        if( activeItem == ItemType.Crowbar )
        {
            if( hookState == HookState.InHand )
            {
                if( UIGamePlayMain.bUseDownThisFrame )
                {
                    hookState = HookState.FlyingToTarget;
                    SoundSystem.Singleton.OnThrowGeneric();
                }
            }else if( hookState == HookState.FlyingToTarget )
            {
                float rotSpeed = Time.deltaTime*400;
                curFishingRot += rotSpeed;
                cam_crowbar.transform.Rotate(rotSpeed,0,0);
                float maxRotTime = 30.0f;
                if( curFishingRot > maxRotTime )
                {
                    hookState = HookState.ReturningToHand;
                }
            }else if( hookState == HookState.ReturningToHand )
            {
                float rotSpeed = -Time.deltaTime*300;
                curFishingRot += rotSpeed;
                cam_crowbar.transform.Rotate(rotSpeed,0,0);
                if( curFishingRot <= 0 )
                {
                    doMeleeAttack();
                    hookState = HookState.InHand;
                }
            }
        }

    }

}
