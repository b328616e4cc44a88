using UnityEngine;

// An extra sold for gold (UIGamePlayMain.RequestPurchaseForGold).
public class UIExtrasItem : MonoBehaviour
{
    public int Amount;
    public PurchaseForGold PurchType;
}
