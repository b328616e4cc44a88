/*
 * Marks a world object as a pickup of a given ItemType. Each frame it measures its distance to the
 * player, with the vertical gap scaled to a quarter, and inside autoPickDistance it hands itself
 * to InventorySystem.pickupItem, which destroys it. A catching net claims it by removing its
 * collider and recording itself as ownerNet.
 */
using UnityEngine;

public class Item : MonoBehaviour
{
	public float myY;

	public ItemType type;

    public static float autoPickDistance = 0.5f;

    [HideInInspector]
	public HookLogic attachedToHook;            //if this Item is attached to the tip of a hook, this value is not null

    [HideInInspector]
    public CatcherNet ownerNet;

    [HideInInspector]
    public float lastDistanceToPlayer;



    public void onCaughtInNet(CatcherNet n)
    {
        Collider col = GetComponent<Collider>();
        col.enabled = false;
        Destroy(col);
        ownerNet = n;
    }






    void Start()
    {
    }


    void Update()
    {
        if(PlayerMovement.Singleton!=null)
        {
            Vector3 playerPos = PlayerMovement.Singleton.transform.position;
            Vector3 pos = transform.position;

            Vector3 dif = playerPos - pos;
            // The vertical gap counts a quarter as much, so items above or below the player are
            // picked up from farther away.
            dif.y *= 0.25f;

            lastDistanceToPlayer = dif.magnitude;
            if(lastDistanceToPlayer < autoPickDistance)
            {
                InventorySystem.Singleton.pickupItem(this);
            }


        }
    }
}
