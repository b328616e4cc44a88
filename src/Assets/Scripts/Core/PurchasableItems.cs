/*
 * Tags a scene object with the purchasable item type it stands for.
 */
using UnityEngine;

public class PurchableItem : MonoBehaviour {



    public PurchableItemType PurchType;

}
