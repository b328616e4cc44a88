/*
 * Maps each purchasable item type to its store product identifier and starts the purchase through
 * CoreGameplay.Singleton.iaps. Init only publishes the instance in Singleton and marks it loaded.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;

public class MainSystem : ISystem
{
    public static MainSystem Singleton;
    public MainSystem() { }

    public override void Init()
    {
        Singleton = this;
        IsLoaded = true;
    }

    /// <summary>
    /// A type with no branch here starts no purchase and fails silently. Adding a new pack needs a
    /// new branch with its product identifier.
    /// </summary>
    public void BuyIap(PurchableItem iap)
    {
        if (iap.PurchType == PurchableItemType.GoldPack1)
        {
            CoreGameplay.Singleton.iaps.BuyProductID("rft.gold_pack_1");
        }
        else if (iap.PurchType == PurchableItemType.GoldPack2)
        {
            CoreGameplay.Singleton.iaps.BuyProductID("rft.gold_pack_2");
        }
        else if (iap.PurchType == PurchableItemType.GoldPack3)
        {
            CoreGameplay.Singleton.iaps.BuyProductID("rft.gold_pack_3");
        }
        else if (iap.PurchType == PurchableItemType.GoldPack4)
        {
            CoreGameplay.Singleton.iaps.BuyProductID("rft.gold_pack_4");
        }
        else if (iap.PurchType == PurchableItemType.GoldPack5)
        {
            CoreGameplay.Singleton.iaps.BuyProductID("rft.gold_pack_5");
        }
        else if (iap.PurchType == PurchableItemType.GoldPack6)
        {
            CoreGameplay.Singleton.iaps.BuyProductID("rft.gold_pack_6");
        }
        else if (iap.PurchType == PurchableItemType.GoldPack7)
        {
            CoreGameplay.Singleton.iaps.BuyProductID("rft.gold_pack_7");
        }
        else if (iap.PurchType == PurchableItemType.GoldPack8)
        {
            CoreGameplay.Singleton.iaps.BuyProductID("rft.gold_pack_8");
        }
        else if (iap.PurchType == PurchableItemType.PremiumMap1)
        {
            CoreGameplay.Singleton.iaps.BuyProductID("rft.premium_map_1");
        }
        else if (iap.PurchType == PurchableItemType.PremiumMap2)
        {
            CoreGameplay.Singleton.iaps.BuyProductID("rft.premium_map_2");
        }
        else if (iap.PurchType == PurchableItemType.PremiumMap3)
        {
            CoreGameplay.Singleton.iaps.BuyProductID("rft.premium_map_3");
        }


    }
}
