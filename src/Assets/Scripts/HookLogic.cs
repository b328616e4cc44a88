/*
 * Items that the hook's trigger touches are claimed by setting their attachedToHook and are pulled
 * to the hook's position every LateUpdate. Items already hooked or held by a net are passed over,
 * as is any touch while this object is PlayerSystem's cam_hook or its collider is off. Turning the
 * collider off or disabling the component releases them all.
 */
using System.Collections.Generic;
using UnityEngine;

public class HookLogic : MonoBehaviour
{
    [HideInInspector]
    public List<Item> pickedUp = new List<Item>();

    void Awake()
    {
        pickedUp = new List<Item>();
    }

    public void OnTriggerEnter(Collider other)
    {
        Collider col = GetComponent<Collider>();
        if (col == null || !col.enabled || (PlayerSystem.Singleton != null && gameObject == PlayerSystem.Singleton.cam_hook))
        {
            return;
        }
        Item it = other.GetComponent<Item>();
        if (it == null || !it.enabled || it.attachedToHook != null || it.ownerNet != null)
        {
            return;
        }
        it.attachedToHook = this;
        pickedUp.Add(it);
    }

    void releaseAll()
    {
        for (int n = 0; n < pickedUp.Count; n++)
        {
            // Only links still pointing here are cleared, so an item another hook has claimed
            // keeps its link.
            if (pickedUp[n] != null && pickedUp[n].attachedToHook == this)
            {
                pickedUp[n].attachedToHook = null;
            }
        }
        pickedUp.Clear();
    }

    void OnDisable()
    {
        releaseAll();
    }

    void Update()
    {
        // collider off: a new throw is under way, the last catch is gone
        Collider col = GetComponent<Collider>();
        if (col != null && !col.enabled && pickedUp.Count > 0)
        {
            releaseAll();
        }
    }

    void LateUpdate()
    {
        for (int n = 0; n < pickedUp.Count; n++)
        {
            if (pickedUp[n] == null || !pickedUp[n].enabled)
            {
                // RemoveAt(n--) steps back so the item that shifts into slot n is not skipped.
                pickedUp.RemoveAt(n--);
                continue;
            }
            pickedUp[n].transform.position = transform.position;
        }
    }
}
