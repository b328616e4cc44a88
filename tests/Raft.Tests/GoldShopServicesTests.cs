/*
 * Checks the gold economy and the services around it. Tests call into UIGamePlayMain, UIInventory
 * and Main through host command lines and button taps. Before each action they set the outcome of
 * ads, payments and social calls through static fields on Advertisement, UnityPurchasing and FB.
 * They then read back the gold, the last notification and the achievements and scores reported
 * through Social. Every test starts from a freshly booted scene with its own data folder. Because
 * of that, gold starts at 0 unless a test sets it.
 */
using System;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

// Issue 7: gold, the item shop, extras, the daily reward, ads, purchases, achievements and the social buttons.
public class GoldShopServicesTests : GameTest
{
    /// <summary>
    /// Read on every use rather than cached, so it still points at the live UI after the scene is
    /// booted again.
    /// </summary>
    static UIGamePlayMain UI => UIGamePlayMain.Singleton;
    /// <summary>
    /// Gold as the data system holds it, not as the label shows it; the label is checked separately
    /// through Get.
    /// </summary>
    static int Gold => DataSystem.API_GetGold();

    // A finger on a button: nothing happens when it is hidden or not interactable.
    void Tap(string button) => Do("call Button[" + button + "].OnPointerClick 0,0");

    /// <summary>
    /// How many times an achievement id was reported, so a test can require exactly one report even
    /// when a threshold is crossed again.
    /// </summary>
    static int Reported(string id) => Social.StubReportedAchievements.Count(a => a == id);

    // As if the last reward video was watched 101 s ago.
    void RewardVideoLongAgo() => Do("set UIGamePlayMain.lastRewardedAdTime " + (Time.realtimeSinceStartup - 101));

    [Fact]
    public void GoldIsGivenRefusedAndEarnedByARewardVideoEvery100s()
    {
        // With 5 gold, taking 6 is refused and leaves the balance alone, while taking exactly 5
        // succeeds and empties it to 0.
        Do("call Main.GiveGold 5");
        Assert.Equal("You received 5 Gold", LastNotification);
        Do("call Main.TryTakeGold 6");
        Assert.Equal("Not enough gold!", LastNotification);
        Do("call Main.TryTakeGold 5");
        Assert.Equal(0, Gold);

        // ten seconds with game time stopped (as in the death window): the wait counts real seconds
        Do("set Time.timeScale 0", "frames 600", "set Time.timeScale 1");
        // No cooldown blocks the first video. After the ten real seconds above, a finished video
        // in the rewardedVideo zone pays 2 gold.
        Do("call UIGamePlayMain.TryRewardedAdForFreeGold");
        Assert.Equal("rewardedVideo", Advertisement.StubLastZone);
        Assert.Equal(2, Gold);
        // 600 frames is ten more real seconds. The cooldown is 100 s, so the next request reports
        // 100 - 10 = 90 seconds left and pays nothing.
        Frames(600);
        Do("call UIGamePlayMain.TryRewardedAdForFreeGold");
        Assert.Equal("The next reward video for FREE GOLD can be displayed in 90 sec.", LastNotification);
        Assert.Equal("2 Gold", Get("UIGamePlayMain.GoldAmountLabel.text"));

        // Each call is preceded by RewardVideoLongAgo, so the cooldown cannot be what refuses it.
        // A skipped video pays nothing and a failed one shows the unavailable message. Gold stays
        // at 2 until a finished video brings it to 4.
        Advertisement.StubResult = ShowResult.Skipped;
        RewardVideoLongAgo();
        Do("call UIGamePlayMain.TryRewardedAdForFreeGold");
        Advertisement.StubResult = ShowResult.Failed;
        RewardVideoLongAgo();
        Do("call UIGamePlayMain.TryRewardedAdForFreeGold");
        Assert.Equal("VIDEO NOT AVAILABLE RIGHT NOW, TRY AGAIN LATER!", LastNotification);
        Assert.Equal(2, Gold);
        Advertisement.StubResult = ShowResult.Finished;
        RewardVideoLongAgo();
        Do("call UIGamePlayMain.TryRewardedAdForFreeGold");
        Assert.Equal(4, Gold);
    }

    [Fact]
    public void ItemShopShowsThePriceKeepsTheAmountInRangeAndSells()
    {
        NewMap();
        // Opening the shop and clicking the plank's box fills the name, description and unit price
        // shown for one plank.
        Do("call UIInventory.ToggleItemShop", "call ItemInfoBox[Plank].OnClicked");
        Assert.Equal("Plank", Get("UIInventory.ItemShop_ItemName.text"));
        Assert.NotEqual("", Get("UIInventory.ItemShop_ItemDesc.text"));
        int price = ItemSystem.Singleton.getGoldValue(ItemType.Plank);
        Assert.Equal(price + " Gold", Get("UIInventory.ItemShop_GoldTxt.text"));

        // The amount starts at 1, so two increases give 3 and the price line shows three times the
        // unit price. Three decreases from 3 stop at the floor of 1 instead of reaching 0.
        Tap("ItemShopIncrese"); Tap("ItemShopIncrese");
        Assert.Equal("3", Get("UIInventory.ItemShop_Amount.text"));
        Assert.Equal(3 * price + " Gold", Get("UIInventory.ItemShop_GoldTxt.text"));
        Tap("ItemShopDecrese"); Tap("ItemShopDecrese"); Tap("ItemShopDecrese");
        Assert.Equal("1", Get("UIInventory.ItemShop_Amount.text"));
        // Typed amounts are clamped: 5000000 becomes the ceiling of 1000000. Non-numeric text such
        // as abc leaves the last valid amount, 3, in effect, as the unchanged price line shows.
        Do("set UIInventory.ItemShop_Amount.text 5000000");
        Assert.Equal("1000000", Get("UIInventory.ItemShop_Amount.text"));
        Do("set UIInventory.ItemShop_Amount.text 3", "set UIInventory.ItemShop_Amount.text abc");
        Assert.Equal(3 * price + " Gold", Get("UIInventory.ItemShop_GoldTxt.text"));

        // One gold short of 3 planks is refused with nothing sold. With 7 gold to spare the
        // purchase goes through, leaves exactly 7 and reports the first-purchase achievement once.
        DataSystem.API_SetGold(3 * price - 1);
        Tap("BuyBtn");
        Assert.Equal("Not enough gold!", LastNotification);
        Assert.Equal(0, Count(ItemType.Plank));
        DataSystem.API_SetGold(3 * price + 7);
        Tap("BuyBtn");
        Assert.Equal(3, Count(ItemType.Plank));
        Assert.Equal(7, Gold);
        Assert.Equal(1, Reported("rft.achievment.buyfirstitemforgold"));
        AssertNoException();
    }

    [Fact]
    public void ExtrasForGoldFillTheBarsSetTheClockAndKeepTheSharkAway()
    {
        NewMap();
        var life = PlayerLifeFunctionsSystem.Singleton;
        // Setting each bar to 10 makes its fraction 0.1, so the bars hold 100 at most. A refused
        // purchase must leave food at 0.1.
        life.food.set(10); life.drink.set(10); life.health.set(10);
        Do("call UIGamePlayMain.OpenGoldPurchables");
        Tap("FullFood");
        Assert.Equal("Not enough gold!", LastNotification);
        Assert.Equal(0.1f, life.getFracFood(), 2);

        DataSystem.API_SetGold(100);
        // All three refills succeed from 100 gold and bring their bars to full.
        foreach (var extra in new[] { "FullFood", "FullHealth", "FullWater" })
        {
            Tap(extra);
            Assert.Equal("Purchase completed!", LastNotification);
        }
        Assert.Equal(new[] { 1f, 1f, 1f }, new[] { life.getFracFood(), life.getFracHealth(), life.getFracDrink() });
        Tap("SetNight");
        // Night sets the day clock to 18 and day sets it to 6.
        Assert.Equal(18f, CoreGameplay.Singleton.timeofdaymanager.timeline);
        Tap("SetDay");
        Assert.Equal(6f, CoreGameplay.Singleton.timeofdaymanager.timeline);
        Tap("DisableSharkAttackPlayer"); Tap("DisableSharkAttackRaft");
        Assert.True(CoreGameplay.Singleton.IsSharkAttackPlayerDisabled && CoreGameplay.Singleton.IsSharkAttackRaftDisabled);
        // Taps in order cost 5, 5 and 5 for the refills, 3 and 3 for night and day, and 10 and 10
        // for the two shark guards. That leaves 100 - 41 = 59 gold.
        Assert.Equal(100 - 5 - 5 - 5 - 3 - 3 - 10 - 10, Gold);
        Assert.Equal(1, Reported("rft.achievmentbuyanyextras"));
        // At time scale 20, 177 frames are 59 game seconds and 183 frames are 61, taking the 60
        // frames a second used elsewhere in these tests. Both shark guards lapse between those two
        // points.
        Do("set Time.timeScale 20", "frames 177");
        Assert.True(CoreGameplay.Singleton.IsSharkAttackPlayerDisabled);
        Frames(6);
        Assert.False(CoreGameplay.Singleton.IsSharkAttackPlayerDisabled || CoreGameplay.Singleton.IsSharkAttackRaftDisabled);
        AssertNoException();
    }

    [Fact]
    public void DailyRewardIsClaimedOnceADayThroughAVideoThenTomorrowsIsNext()
    {
        Do("call UIGamePlayMain.ShowDailyRewardsWindow");
        var days = UI.DailyRewards;
        // The five days pay 5, 10, 20, 35 and 50, and nothing is checked off before the first
        // claim.
        Assert.Equal(new[] { "5 C", "10 C", "20 C", "35 C", "50 C" }, days.Select(d => d.TxtAmount.text));
        Assert.Equal("DAY 3", days[2].TxtDay.text);
        Assert.DoesNotContain(days, d => d.Checkmark.activeSelf);
        Assert.True(UI.ElementsToShowBeforeClaimed[0].activeSelf);

        // Claiming goes through a video. A skipped one pays nothing; a finished one pays day 1's 5
        // gold, checks day 1 and disables the button. A third tap on the disabled button changes
        // nothing.
        Advertisement.StubResult = ShowResult.Skipped;
        Tap("ClaimRwrd");
        Assert.Equal(0, Gold);
        Advertisement.StubResult = ShowResult.Finished;
        Tap("ClaimRwrd");
        Assert.Equal(5, Gold);
        Assert.StartsWith("You have received your DAILY REWARD", LastNotification);
        Assert.True(days[0].Checkmark.activeSelf);
        Assert.False(UI.ClaimRwrd.interactable);
        Assert.True(UI.ElementsToShowAfterClaimed[0].activeSelf);
        Tap("ClaimRwrd");
        Assert.Equal(5, Gold);

        // the next day, a new session
        PlayerPrefs.SetInt("last_reward_day_month", 0);
        // With the stored reward day reset to 0, a new boot counts as a later day. The button
        // comes back for day 2, and claiming it adds 10 to the earlier 5, giving 15.
        RaftScene.Boot();
        Assert.True(UI.ClaimRwrd.interactable);
        Assert.Equal(2, UI.TodayDailyRewardItem.day);
        Assert.False(UI.DailyRewards[1].Checkmark.activeSelf);
        Do("call UIGamePlayMain.ShowDailyRewardsWindow");
        Tap("ClaimRwrd");
        Assert.Equal(15, Gold);
    }

    [Fact]
    public void InterstitialsComeAtMostEvery4MinutesAndNeverOnceAdsAreRemoved()
    {
        // every 5 minutes of play, but none in the first 4 minutes after starting or after another ad
        Do("set Time.timeScale 100", "frames 174", "call UIInventory.Clicked_CloseInvWindows");
        // 174 frames at time scale 100 are 290 game seconds, short of the 300 s mark, so closing
        // the inventory shows no ad. Pushing LastAdTime back to -300 and adding 6 frames brings
        // the total to 180 frames, or 300 s, and one interstitial in the video zone is shown.
        Assert.Equal(0, Advertisement.StubShowCount);
        Do("set UIGamePlayMain.LastAdTime -300", "frames 6");
        Assert.Equal(1, Advertisement.StubShowCount);
        Assert.Equal("video", Advertisement.StubLastZone);
        // Right after an ad, closing the inventory again shows nothing.
        Do("set Time.timeScale 1", "call UIInventory.Clicked_CloseInvWindows");
        Assert.Equal(1, Advertisement.StubShowCount);

        NewMap();
        // With LastAdTime pushed back, each trigger tried here shows one interstitial: closing the
        // inventory, building with the hammer, then crafting. That brings the count to 4.
        Do("set UIGamePlayMain.LastAdTime -300", "call UIInventory.Clicked_CloseInvWindows");
        Assert.Equal(2, Advertisement.StubShowCount);
        // building with the hammer
        Give(ItemType.Hammer, 1); Give(ItemType.Plank, 20); Give(ItemType.Leaves, 20);
        // The camera is tilted down 50 degrees so a USE with the hammer builds.
        Do("set UIGamePlayMain.LastAdTime -300", "call PlayerSystem.setActiveItem Hammer true",
           "set Camera.main.transform.localEulerAngles 50,0,0", "frames 5");
        Use(2);
        Assert.Equal(3, Advertisement.StubShowCount);
        Do("set UIGamePlayMain.LastAdTime -300", "call UIInventory.CraftSelectedCraftableItem");
        Assert.Equal(4, Advertisement.StubShowCount);

        // Once ads are removed, no trigger shows another ad, including 180 frames at time scale
        // 100, which is 300 s of play.
        Do("call UIGamePlayMain.RemoveAds", "set UIGamePlayMain.LastAdTime -300", "call UIInventory.Clicked_CloseInvWindows",
           "call UIInventory.CraftSelectedCraftableItem", "set Time.timeScale 100", "frames 180");
        Assert.Equal(4, Advertisement.StubShowCount);
        AssertNoException();
    }

    [Fact]
    public void PurchasesGoToTheStoreWhichPaysOnlyWhenATestSaysSo()
    {
        // Host.Run is used here instead of Do because both lines must fail. The payment and
        // ownership switches can't be set from host command lines, and exactly two errors must
        // appear.
        Host.Run("set UnityPurchasing.StubPay true");
        Host.Run("call UnityPurchasing.StubOwned.Add rft.remove__ads");
        Assert.Equal(2, Out.ToString().Split("error: the billing stand-in's test switches").Length - 1);
        Do("call UIInventory.RequestShowBuyGoldWindowFromBuyableItemWidnow");
        // Until UnityPurchasing.StubPay is set from test code, the store declines and no gold
        // arrives. Restoring with nothing owned leaves ads in place.
        Tap("GoldPack3");
        Assert.Equal("Purchase failed: PaymentDeclined", LastNotification);
        Assert.Equal(0, Gold);
        Do("call UIGamePlayMain.ShowPremiumMapsWindow", "call UIGamePlayMain.Clicked_RestoreIaps");
        Assert.Equal("Your purchases have been restored!", LastNotification);
        Assert.False(UIGamePlayMain.AreAdsRemoved());

        UnityPurchasing.StubPay = true;
        // Once payments are allowed, the third gold pack adds 250. The premium map and ad removal
        // also complete, hiding every HideWhenNoAds object.
        Tap("GoldPack3");
        Assert.Equal(250, Gold);
        Tap("BuyPremiumMap2");
        Assert.Equal("Thank you for buying premium map 2!", LastNotification);
        Tap("RemoveAdsBtn");
        Assert.True(UIGamePlayMain.AreAdsRemoved());
        Assert.DoesNotContain(UI.HideWhenNoAds, b => b.activeSelf);

        // after a reinstall the store gives the owned products back, the gold pack only once
        PlayerPrefs.SetInt("removed_ads", 0);
        UI.checkAndHideRemoveAdsBtn();
        Do("call UIGamePlayMain.Clicked_RestoreIaps");
        Assert.True(UIGamePlayMain.AreAdsRemoved());
        Assert.DoesNotContain(UI.HideWhenNoAds, b => b.activeSelf);
        Assert.Equal(250, Gold);
    }

    [Fact]
    public void AchievementsAndTheRichestLeaderboardGoToGameCenterOnce()
    {
        // The local user is already signed in at boot, so reports are sent without a login step.
        Assert.True(Social.localUser.authenticated);
        NewMap();
        // The richest leaderboard is sent the current gold: 50 here, then 2050 after two gifts of
        // 1000. Each threshold achievement is reported once, even though the 1000 mark is passed
        // twice. Starting a map reports the first-map achievement.
        Do("call Main.GiveGold 50");
        Assert.Equal(50, Social.StubScores["rft.leaderboard.richests"]);
        Assert.Equal(1, Reported("rft.achievment.get10gold"));
        Assert.Equal(0, Reported("rft.achievment.get100gold"));
        Do("call Main.GiveGold 1000", "call Main.GiveGold 1000");
        Assert.Equal(2050, Social.StubScores["rft.leaderboard.richests"]);
        foreach (var id in new[] { "rft.achievement.firstmap", "rft.achievment.get10gold", "rft.achievment.get100gold", "rft.achievment.get1000gold" })
            Assert.Equal(1, Reported(id));
        Assert.Equal(100.0, Social.StubAchievements["rft.achievment.get1000gold"]);
    }

    [Fact]
    public void ShareInviteLikeRateCreditsAndPremiumImages()
    {
        // With no share result set, sharing counts as cancelled. A result carrying an error shows
        // Error!, and an empty result thanks the player.
        Do("call UIGamePlayMain.ShareFeedShare");
        Assert.Equal("Cancelled!", LastNotification);
        FB.StubShareResult = new StubFBResult { Error = "offline" };
        Do("call UIGamePlayMain.ShareFeedShare");
        Assert.Equal("Error!", LastNotification);
        FB.StubShareResult = new StubFBResult();
        Do("call UIGamePlayMain.ShareFeedShare");
        Assert.Equal("Thank you!", LastNotification);

        Do("call UIGamePlayMain.OpenFBInviteFriendsWindow", "call UIGamePlayMain.OpenInvitingFriendsDialog");
        Assert.Equal("Cancelled!", LastNotification);
        // Six recipients never invited before earn 1 gold. Inviting five of them again plus one
        // newcomer counts only that newcomer, which earns 0, so gold stays 1. An empty recipient
        // list is reported as no one invited.
        FB.StubAppRequestResult = new StubFBResult { To = new[] { "a", "b", "c", "d", "e", "f" } };
        Do("call UIGamePlayMain.OpenInvitingFriendsDialog");
        Assert.StartsWith("You invited 6 new friends. You earned: 1 Gold.", LastNotification);
        FB.StubAppRequestResult = new StubFBResult { To = new[] { "a", "b", "c", "d", "e", "g" } };
        Do("call UIGamePlayMain.OpenInvitingFriendsDialog");
        Assert.StartsWith("You invited 1 new friends. You earned: 0 Gold.", LastNotification);
        Assert.Equal(1, Gold);
        FB.StubAppRequestResult = new StubFBResult();
        Do("call UIGamePlayMain.OpenInvitingFriendsDialog");
        Assert.Equal("No one has been invited!", LastNotification);

        Do("call UIGamePlayMain.LikeFB");
        Assert.StartsWith("fb://profile/", Application.StubLastOpenedURL);
        Do("call UIGamePlayMain.ShowRatingWindow", "call UIGamePlayMain.Rating_OnPointerDownOnStar 3", "frames 40");
        Assert.False(UI.Window_GameRating.activeSelf);
        Assert.StartsWith("fb://", Application.StubLastOpenedURL);
        Do("call UIGamePlayMain.ShowRatingWindow", "call UIGamePlayMain.Rating_OnPointerDownOnStar 5", "frames 40");
        Assert.StartsWith("market://details", Application.StubLastOpenedURL);
        Assert.Equal("Thank you for your feedback!", LastNotification);
        Assert.Equal(Application.version, PlayerPrefs.GetString("rated_ver"));

        Do("call UIGamePlayMain.CREDITS_ShowCreditWindow");
        Assert.True(UI.CredtisWindow.activeSelf);
        Do("call UIGamePlayMain.CREDITS_HideCreditsWindow");
        Assert.False(UI.CredtisWindow.activeSelf);

        // the premium maps window loads its images; a preview shows only a loaded one
        UI.streamableImagesToFetch[2].Link = "file:///no/such/image.png";
        Do("call UIGamePlayMain.ShowImagePreviewWindow RawImage[PremiumMap1]");
        Assert.False(UI.ImagePreviewWin.activeSelf);
        // Two frames after the premium maps window opens, image 1 has a texture and image 3 has
        // none. A log line names the failed image, and the preview then shows image 1's texture.
        Do("call UIGamePlayMain.ShowPremiumMapsWindow", "frames 2");
        Assert.NotNull(UI.streamableImagesToFetch[0].img.texture);
        Assert.True(UI.streamableImagesToFetch[2].img.texture == null);
        Assert.Contains(Log, l => l.StartsWith("Could not load the image PremiumMap3"));
        Do("call UIGamePlayMain.ShowImagePreviewWindow RawImage[PremiumMap1]");
        Assert.True(UI.ImagePreviewWin.activeSelf);
        Assert.Same(UI.streamableImagesToFetch[0].img.texture, UI.ImagePreviewTex.texture);
        Do("call UIGamePlayMain.ClsoeImagePreviewWindow");
        Assert.False(UI.ImagePreviewWin.activeSelf);
        AssertNoException();
    }
}
