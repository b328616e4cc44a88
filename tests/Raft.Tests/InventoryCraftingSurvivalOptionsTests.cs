/*
 * Checks the inventory, crafting, survival and options screens by driving their buttons, drag
 * handlers and dropdowns through host command lines. Results are read from the UI text, the
 * inventory slots and the player's state. Inventory lists and craft colours refresh on a timer,
 * which is why some checks wait 31 frames. Death pauses the game at time scale 0 until the revive
 * window is answered. Options are written to the data folder and read again when the scene boots,
 * so they survive a reboot.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// Issue 3, jobs 1-4: inventory, crafting, survival and death, options and help.
public class InventoryCraftingSurvivalOptionsTests : GameTest
{
    /// <summary>
    /// Twelve item types that, with the hook every new map starts with, fill 13 slots.
    /// </summary>
    static readonly ItemType[] Twelve = { ItemType.Plank, ItemType.Scrap, ItemType.Leaves, ItemType.Rope, ItemType.FishingRod, ItemType.Hammer,
        ItemType.Axe, ItemType.Spear, ItemType.EmptyMug, ItemType.Potato, ItemType.Nails, ItemType.Torch };

    /// <summary>
    /// The item type held by quick slot i, with None for an empty slot.
    /// </summary>
    static ItemType Quick(int i) => UIInventory.Singleton.QuickInventoryItems[i].HoldingItemType;

    /// <summary>
    /// A drag whose drop point is the x coordinate alone at y 50. The tests use 390, 490 and 590 as
    /// drop points.
    /// </summary>
    void DragTo(string box, float x) => Do("call ItemInfoBox[" + box + "].OnBeginDrag", "set Input.mousePosition " + x + ",50,0",
        "call ItemInfoBox[" + box + "].OnDrag", "call ItemInfoBox[" + box + "].OnEndDrag");

    [Fact]
    public void InventoryPagesEquipsDragsToQuickSlotsAndEmptiesThem()
    {
        NewMap();
        foreach (var t in Twelve) Do("call InventorySystem.Singleton.addItem " + t + " 2");
        Frames(1);
        // The new-item row for the last addition reads +2.
        Assert.Equal("+2", Get("NewQueueItem[Torch].Num.text")); // the new-item row

        // 13 slots: 12 a page
        Do("call Button[ButtonShowInv].onClick.Invoke", "frames 1");
        // 13 slots at 12 a page give 2 pages. The back button is disabled on page 1. A second tap
        // on next does nothing because page 2 is the last, and it holds only Torch, the 13th slot.
        Assert.Equal("1/2", Get("UIInventory.PageNum.text"));
        Assert.Equal("12", Get("UIInventory.InventoryItems.Count"));
        Assert.Equal("False", Get("UIInventory.BackPage.interactable"));
        Do("call Button[NextPage].onClick.Invoke", "call Button[NextPage].onClick.Invoke");
        Assert.Equal("2/2", Get("UIInventory.PageNum.text"));
        Assert.Equal("[ItemInfoBox(Clone)[Torch]]", Get("UIInventory.InventoryItems"));
        Assert.Equal("False", Get("UIInventory.NextPage.interactable"));
        Do("call Button[BackPage].onClick.Invoke");
        Assert.Equal("1/2", Get("UIInventory.PageNum.text"));

        // a click equips and shows name, description and the item's hint
        Do("call Button[Fishing Rod].onClick.Invoke");
        Assert.Equal(ItemType.FishingRod, PlayerSystem.Singleton.getActiveItem());
        Assert.Equal("Fishing Rod", Get("UIInventory.InventorySelectedItemName.text"));
        Assert.Equal("Use this to catch some fishes and eat them.", Get("UIInventory.InventorySelectedItemDesc.text"));
        Assert.StartsWith("Press USE to start fishing", LastNotification);

        // drags: onto the second slot; not again onto the third, nor onto the hands
        Frames(1);
        // The rod dropped at 490 fills slot 1. Dropping it at 590 is refused because it already
        // sits in a slot, and the spear dropped at 390, over the hands, is refused too. The spear
        // then fills slot 2 from 590.
        DragTo("Fishing Rod", 490);
        DragTo("Fishing Rod", 590);
        DragTo("Spear", 390);
        Assert.Equal(new[] { ItemType.None, ItemType.FishingRod, ItemType.None }, new[] { Quick(0), Quick(1), Quick(2) });
        DragTo("Spear", 590);
        Assert.Equal(ItemType.Spear, Quick(2));

        // quick slots: an empty one says so, a full one equips
        Do("call Button[ButtonShowInv].onClick.Invoke", "frames 1", "call ItemInfoBox[#4].OnClicked");
        // Clicking an empty quick slot only shows a hint, while clicking a filled one equips its
        // item.
        Assert.Equal("This slot is empty. Drag any item from the Inventory here!", LastNotification);
        Do("call ItemInfoBox[#3].OnClicked");
        Assert.Equal(ItemType.Spear, PlayerSystem.Singleton.getActiveItem());
        Do("call ItemInfoBox[#2].OnClicked");
        Assert.Equal(ItemType.FishingRod, PlayerSystem.Singleton.getActiveItem());

        // the rod runs out: its slot empties and the hands are empty
        InventorySystem.Singleton.takeFunds(ItemType.FishingRod, 2);
        // After both rods are taken and 31 frames pass, the slot reads Free Slot and the hands are
        // empty.
        Frames(31);
        Assert.Equal(ItemType.None, Quick(1));
        Assert.Equal("Free Slot", Get("UIInventory.QuickInventoryItems[1].Name.text"));
        Assert.Equal(ItemType.None, PlayerSystem.Singleton.getActiveItem());

        // more taken than held: the slot goes and the hands empty too
        Do("call ItemInfoBox[#3].OnClicked");
        // Asking for 3 spears when 2 are held returns 2 and removes the spear's slot entirely.
        Assert.Equal(2, InventorySystem.Singleton.takeFunds(ItemType.Spear, 3));
        Assert.DoesNotContain(InventorySystem.Singleton.slots, s => s.type == ItemType.Spear);
        Assert.Equal(ItemType.None, PlayerSystem.Singleton.getActiveItem());
        AssertNoException();
    }

    [Fact]
    public void CraftingListsRecipesShowsNeedsAndCraftsOnlyWhatIsAffordable()
    {
        NewMap();
        // With no recipe selected, crafting names type None as not craftable.
        Do("call UIInventory.CraftSelectedCraftableItem");
        Assert.Equal("Item type: None is not craftable.", LastNotification);
        Give(ItemType.Leaves, 4);
        Give(ItemType.Plank, 1);
        Do("call Button[ButtonShowCraft].onClick.Invoke");
        Assert.Equal(CraftSystem.Singleton.defs.Count, UIInventory.Singleton.CraftableItems.Count);
        // With 4 leaves and 1 plank, rope (entry 0) is affordable and shows green, while the
        // fishing rod (entry 2) shows red.
        Assert.Equal(Color.green, UIInventory.Singleton.CraftableItems[0].BgImg.color); // rope
        Assert.Equal(Color.red, UIInventory.Singleton.CraftableItems[2].BgImg.color);   // fishing rod

        Do("call ItemInfoBox[Fishing Rod].OnClicked");
        Assert.Equal("Fishing Rod", Get("UIInventory.CraftableItemInfo.text"));
        Assert.Equal(new[] { "0/2", "1/2", "0/1" }, UIInventory.Singleton.RequiredItemsToCraftList.Select(b => b.Num.text));
        Assert.Equal(Color.red, UIInventory.Singleton.RequiredItemsToCraftList[1].BgImg.color);
        // A refused craft names every ingredient and consumes nothing, so the plank count stays 1.
        Do("call Button[CraftBtn].onClick.Invoke");
        Assert.Equal("Can't affod to craft: FishingRod. You need 2 Ropes, 1 Plank, 1 Scrap.", LastNotification);
        Assert.Equal(1, Count(ItemType.Plank));

        // Two rope crafts use up all 4 leaves. The extra plank and scrap make the rod affordable
        // after the 31-frame refresh. Crafting it consumes every input to 0 and leaves one rod,
        // and the next refresh shows its entry red again.
        Do("call ItemInfoBox[Rope].OnClicked", "call Button[CraftBtn].onClick.Invoke", "call Button[CraftBtn].onClick.Invoke");
        Assert.Equal("Successfully crafted Rope. You can find it in your Inventory.", LastNotification);
        Give(ItemType.Plank, 1);
        Give(ItemType.Scrap, 1);
        Frames(31);
        Assert.Equal(Color.green, UIInventory.Singleton.CraftableItems[2].BgImg.color);
        Do("call ItemInfoBox[Fishing Rod].OnClicked", "call Button[CraftBtn].onClick.Invoke");
        Assert.Equal("Successfully crafted Fishing Rod. You can find it in your Inventory.", LastNotification);
        Assert.Equal(new[] { 0, 0, 0, 0, 1 }, new[] { ItemType.Leaves, ItemType.Rope, ItemType.Plank, ItemType.Scrap, ItemType.FishingRod }.Select(Count));
        Frames(31);
        Assert.Equal("0/2", UIInventory.Singleton.RequiredItemsToCraftList[0].Num.text);
        Assert.Equal(Color.red, UIInventory.Singleton.CraftableItems[2].BgImg.color);
        AssertNoException();
    }

    [Fact]
    public void HungerAndThirstHurtAndDeathWithoutTheAdLosesTheItems()
    {
        NewMap();
        var life = PlayerLifeFunctionsSystem.Singleton;
        float food = life.food.cur, drink = life.drink.cur;
        // At difficulty 0 one second costs about 0.1 food and 0.067 drink. Difficulty 1 doubles
        // the food loss to 0.2.
        Frames(60); // 1 s at difficulty 0
        Assert.Equal(0.1f, food - life.food.cur, 2);
        Assert.Equal(0.067f, drink - life.drink.cur, 2);
        Do("set UIGamePlayMain.DropdownDifficulity.value 1");
        food = life.food.cur;
        Frames(60); // twice as fast at difficulty 1
        Assert.Equal(0.2f, food - life.food.cur, 2);

        Give(ItemType.Plank, 5);
        // Food near 0 gives the hunger warning and, within half a second, costs more than 0.15
        // health. Drink near 0 gives the thirst warning two frames later.
        life.food.cur = 0.001f;
        float health = life.health.cur;
        Frames(30);
        Assert.Equal("You are very hungry. You should get some food!", LastNotification);
        Assert.True(life.health.cur < health - 0.15f);
        life.drink.cur = 0.001f;
        Frames(2);
        Assert.Equal("You are very thirsty. You should get some drink!", LastNotification);

        // Low health with food empty opens the revive window with hunger as the reason and pauses
        // the game at time scale 0.
        life.health.cur = 0.01f;
        Frames(2);
        Assert.Equal("True", Get("UIGamePlayMain.RevokeDeathWindow.activeSelf"));
        Assert.Equal("YOU’VE DIED OUT OF HUNGER!", Get("UIGamePlayMain.RevokeWindowDeathReason.text"));
        Assert.Equal(0f, Time.timeScale);
        // pozition holds the raft spot, above y 0.5. The player is moved into the water to prove
        // that declining the revive puts them back there.
        Vector3 onRaft = PlayerMovement.Singleton.pozition;
        Assert.True(onRaft.y > 0.5f);
        PlayerMovement.Singleton.transform.position = new Vector3(10, -1, 10);
        Do("call Button[RevokeNo].onClick.Invoke", "frames 2");
        Assert.Contains("You’ve died out of hunger! You've lost all your items!", Host.Notifications);
        Assert.Equal("False", Get("UIGamePlayMain.RevokeDeathWindow.activeSelf"));
        Assert.Equal(1f, Time.timeScale);
        // Declining clears every item except a single hook. It restores the raft spot and sets
        // health to 50, closes the window and sets the time scale back to 1.
        Assert.Equal("[{type=Hook, count=1}]", Get("InventorySystem.Singleton.slots"));
        Assert.Equal(onRaft, PlayerMovement.Singleton.pozition);
        Assert.Equal(50f, life.health.cur, 1);
        AssertNoException();
    }

    [Fact]
    public void DeathRevokedAfterTheWatchedAdKeepsTheItems()
    {
        NewMap();
        Give(ItemType.Plank, 5);
        // Zero health with food and drink intact reports disease as the cause.
        PlayerLifeFunctionsSystem.Singleton.health.cur = 0;
        Frames(1);
        Assert.Equal("YOU’VE DIED DUE TO DISEASES!", Get("UIGamePlayMain.RevokeWindowDeathReason.text"));

        // A failed video keeps the revive window open. A finished one in the rewardedVideo zone
        // closes it, keeps the 5 planks and restores half health.
        Advertisement.StubResult = ShowResult.Failed;
        Do("call Button[RevokeYes].onClick.Invoke");
        Assert.Equal("VIDEO NOT AVAILABLE RIGHT NOW, TRY AGAIN LATER!", LastNotification);
        Assert.Equal("True", Get("UIGamePlayMain.RevokeDeathWindow.activeSelf"));

        Advertisement.StubResult = ShowResult.Finished;
        Do("call Button[RevokeYes].onClick.Invoke", "frames 2");
        Assert.Equal("rewardedVideo", Advertisement.StubLastZone);
        Assert.Equal("False", Get("UIGamePlayMain.RevokeDeathWindow.activeSelf"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(5, Count(ItemType.Plank));
        Assert.Equal(0.5f, PlayerLifeFunctionsSystem.Singleton.getFracHealth(), 3);

        // a shark death revived, then a death by thirst
        Do("set PlayerLifeFunctionsSystem.health.cur 1", "call PlayerLifeFunctionsSystem.onSharkDamage", "frames 1");
        // The reason follows the cause of death. A shark hit on 1 health names the shark; after a
        // revive, zero drink names thirst.
        Assert.Equal("YOU’VE BEEN KILLED BY A SHARK!", Get("UIGamePlayMain.RevokeWindowDeathReason.text"));
        Do("call Button[RevokeYes].onClick.Invoke", "set PlayerLifeFunctionsSystem.drink.cur 0", "set PlayerLifeFunctionsSystem.health.cur 0", "frames 1");
        Assert.Equal("YOU’VE DIED OUT OF THIRST!", Get("UIGamePlayMain.RevokeWindowDeathReason.text"));
        AssertNoException();
    }

    [Fact]
    public void OptionsAreKeptAndShownAgainAndEachHelpTopicShowsItsText()
    {
        // The options are set to sensitivity 0.7, GUI scale 0.5, graphics quality 2, water quality
        // 1, difficulty 2 and control mode 1.
        Do("call DefaultButtonHandler[Options].OnClicked",
            "set UIGamePlayMain.SensivitySlider.value 0.7",
            "set UIGamePlayMain.SliderGUISCale.value 0.5",
            "set UIGamePlayMain.GraphicsQualityDropdown.value 2",
            "set UIGamePlayMain.WaterQualityDropdown.value 1",
            "set UIGamePlayMain.DropdownDifficulity.value 2",
            "set UIGamePlayMain.DropdownControllingMode.value 1", "frames 1");
        void Applied()
        {
            // These options give a reference resolution of 900 by 700 and the second-highest
            // quality level. They also turn on the high-quality water and the on-screen joystick,
            // and make the difficulty read as 3.
            Assert.Equal("900,700", Get("UIGamePlayMain.CanvasScalerForCanvas1.referenceResolution"));
            Assert.Equal(QualitySettings.names.Length - 2, QualitySettings.GetQualityLevel());
            Assert.Equal("False", Get("GameObject[WaterLow].activeSelf"));
            Assert.Equal("True", Get("GameObject[WaterHigh].activeSelf"));
            Assert.Equal("True", Get("UIGamePlayMain.JoystickSystem.activeSelf"));
            Assert.Equal(3f, Main.GetDifficulityInterpreted());
        }
        Applied();
        Assert.Equal(0.7f, UIGamePlayMain.GlobalSensivity, 3);

        // After a new boot every choice is still applied, and the options window shows the same
        // six values. Switching control mode back to 0 hides the joystick.
        RaftScene.Boot();
        Frames(1);
        Applied();
        Do("call DefaultButtonHandler[Options].OnClicked");
        Assert.Equal(new[] { "0.7", "0.5", "2", "1", "2", "1" }, new[] { "SensivitySlider", "SliderGUISCale", "GraphicsQualityDropdown",
            "WaterQualityDropdown", "DropdownDifficulity", "DropdownControllingMode" }.Select(w => Get("UIGamePlayMain." + w + ".value")));
        Do("set UIGamePlayMain.DropdownControllingMode.value 0", "frames 1");
        Assert.Equal("False", Get("UIGamePlayMain.JoystickSystem.activeSelf"));

        Do("call DefaultButtonHandler[Show_MainMenuAkaBack].OnClicked", "call DefaultButtonHandler[HelpTopics].OnClicked");
        Assert.Equal("True", Get("UIGamePlayMain.WindowHelpTopics.activeSelf"));
        // Dropdown values 1 to 15 are chosen one by one, and the texts shown must be exactly the
        // set of texts for every help topic. Entry 1 of the list, dropdown value 2, is the shark
        // topic.
        var shown = Enumerable.Range(1, 15).Select(i => { Do("set Dropdown[HelpTopicsDropdown].value " + i); return Get("UIGamePlayMain.HelpTopicDesc.text"); }).ToList();
        var ui = UIGamePlayMain.Singleton;
        Assert.Equal(Enum.GetValues(typeof(UIGamePlayMain.HelpTopics)).Cast<UIGamePlayMain.HelpTopics>().Select(ui.GetTextForHelpTopics).ToHashSet(), shown.ToHashSet());
        Assert.StartsWith("Shark is very aggressive", shown[1]);
        AssertNoException();
    }
}
