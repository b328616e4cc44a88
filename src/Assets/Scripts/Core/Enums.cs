// The game's shared enums. ItemType values are written into save files: keep the order.
public enum ItemType
{
    /// <summary>
    /// None is 0, the value of an unset ItemType field; the code treats it as no item, and
    /// Chest.tryAddItem refuses it.
    /// </summary>
    None = 0,
    Plank,
    Barrel,
    Scrap,
    Leaves,
    Hammer,
    Hook,
    Rope,
    EmptyMug,
    FishingRod,
    Spear,
    WaterPurifier,
    Cooker,
    Axe,
    SaltWaterMug,
    DrinkableWaterMug,
    CodFish,
    CookedCodFish,
    TenchFish,
    CookedTenchFish,
    Potato,
    CookedPotato,
    SeedPot,
    Seeds,
    PalmBox,
    Torch,
    Crowbar,
    Nails,
    FloatingWoodenBox,
    Bench,
    Table,
    Chair,
    StandingTorch,
    Chest,
    Bed,
}

public enum BuildableType
{
    Floor,
    Stairs,
    Wall,
    WallWithWindow,
    WallBalustrade,
    /// <summary>
    /// Buildable.getStringName names this one Items Net instead of spacing its enum name.
    /// </summary>
    Floor_Catcher,
    Door,
}

public enum GroundType
{
    None,
    WoodRaft,
    Water,
}

public enum CookerState
{
    Idle,
    Cooking,
    Ready,
}

public enum WaterPurifierState
{
    Empty,
    Purifying,
    Ready,
    /// <summary>
    /// Idle is an alias: it equals Empty (0), so a check for either matches both.
    /// </summary>
    Idle = Empty,
}

public enum PalmBoxState
{
    Empty,
    Growing,
    Ready,
    Idle = Empty,
}

public enum HookState
{
    InHand,
    FlyingToTarget,
    AtTarget,
    ReturningToHand,
    WaitForReleaseBeforeReturningToHand,
    FishingRod_FlyingToTarget,
}

public enum DeathReason
{
    Bad,
    Shark,
}

public enum GameAchievment
{
    FirstMap,
    Get10Gold,
    Get100Gold,
    Get1000Gold,
    Get5ItemsInInv,
    Get20ItemsInInv,
    GetKilledByShark,
    CraftYourFirstItem,
    BuyFirstItemForGold,
    BuyAnyExtras,
    GetYourFirstPlank,
    Get100Planks,
    UseHammerFirstTime,
    DefendRaftFromShark,
    DefendYourselfFromShark,
    HideAnyItemInChest,
    GoToSleep,
    /// <summary>
    /// Not an achievement: it equals 17, the number of entries before it, so new achievements go
    /// above it to keep it a count.
    /// </summary>
    GameAchievmentsCount
}

public enum ButtonType
{
    Show_CreateMap,
    Show_MapList,
    Show_MainMenuAkaBack,
    Pause,
    Options,
    HelpTopics,
    Resume,
    LoadMap,
    CreateMap,
}

public enum ItemInfoBoxType
{
    QuickInventory,
    Inventory,
    CraftableItem,
    CraftInfo,
    BuyableItem,
    MovingItemsLeftSide,
    MovingItemsRightSide,
}

public enum PurchaseForGold
{
    FullFood,
    FullHealth,
    FullWater,
    SetDay,
    SetNight,
    DisableSharkAttackPlayer,
    DisableSharkAttackRaft,
}

public enum PurchableItemType
{
    /// <summary>
    /// GoldPack1 to GoldPack8 are 0 to 7 and PremiumMap1 is 8, so GoldPack1 + i and PremiumMap1 + i
    /// step through them.
    /// </summary>
    GoldPack1,
    GoldPack2,
    GoldPack3,
    GoldPack4,
    GoldPack5,
    GoldPack6,
    GoldPack7,
    GoldPack8,
    PremiumMap1,
    PremiumMap2,
    PremiumMap3,
}

public enum RoomRequestState
{
    /// <summary>
    /// Sent is 0, so a fresh state field reads Sent until a TCP request's onDataReady or onError
    /// sets Ready or Error.
    /// </summary>
    Sent,
    Ready,
    Error,
}

public enum NetworkMode
{
    SinglePlayer,
    RoomOwner,
    RoomGuest,
}

public enum TestNetState
{
    AboutToConnect,
    Connecting,
    Ready,
    ConnectionFailed,
}
