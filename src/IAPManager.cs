/*
 * Start registers the gold packs, three premium maps and a remove-ads product with Unity IAP.
 * OnInitialized stores the controller and extensions that purchases and restores need; until it
 * arrives, both only show a notification. ProcessPurchase grants what the bought id stands for,
 * and every result reaches the player through UIGamePlayMain's notification.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Entry i is the gold of product rft.gold_pack_(i + 1); the array's length also sets how many
    /// packs Start registers.
    /// </summary>
    public static int[] GoldPackAmounts = { 50, 120, 250, 500, 1000, 2500, 5000, 10000 };
    const string GoldPack = "rft.gold_pack_";
    const string PremiumMap = "rft.premium_map_";
    const string RemoveAdsProduct = "rft.remove__ads";

    IStoreController controller;
    IExtensionProvider extensions;

    void Start()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        for (int i = 1; i <= GoldPackAmounts.Length; i++)
        {
            builder.AddProduct(GoldPack + i, ProductType.Consumable);
        }
        for (int i = 1; i <= 3; i++)
        {
            builder.AddProduct(PremiumMap + i, ProductType.NonConsumable);
        }
        builder.AddProduct(RemoveAdsProduct, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyProductID(string id)
    {
        // The controller is null until OnInitialized, and an unknown id or an unavailable product
        // gives the same failure notice.
        Product product = controller != null ? controller.products.WithID(id) : null;
        if (product != null && product.availableToPurchase)
        {
            controller.InitiatePurchase(product);
        }
        else
        {
            Notify("Purchase failed: the product is not available right now.");
        }
    }

    public void RestorePurchases()
    {
        if (extensions == null)
        {
            Notify("Restoring purchases failed: the store is not available right now.");
            return;
        }
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions((bool result) =>
        {
            Notify(result ? "Your purchases have been restored!" : "Restoring purchases failed!");
        });
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        string id = e.purchasedProduct.definition.id;
        if (id.StartsWith(GoldPack))
        {
            // The number after the prefix picks the amount: rft.gold_pack_3 reads 3, index 2,
            // which is 250 gold.
            Main.GiveGold(GoldPackAmounts[int.Parse(id.Substring(GoldPack.Length)) - 1]);
        }
        else if (id == RemoveAdsProduct)
        {
            UIGamePlayMain.Singleton.RemoveAds();
            UIGamePlayMain.Singleton.checkAndHideRemoveAdsBtn();
            Notify("The ads have been removed. Thank you!");
        }
        else if (id.StartsWith(PremiumMap))
        {
            Notify("Thank you for buying premium map " + id.Substring(PremiumMap.Length) + "!");
        }
        // Complete is returned for every id, even one that no branch matches, so Unity IAP treats
        // each purchase as finished and does not deliver it again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Notify("Purchase failed: " + reason);
    }

    void Notify(string text)
    {
        UIGamePlayMain.Singleton.API_ShowNotification(text);
    }
}
