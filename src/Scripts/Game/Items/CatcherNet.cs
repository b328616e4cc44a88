/*
 * A trigger that passes a touching Item to its onCaughtInNet unless a net or hook holds it.
 */
using UnityEngine;

public class CatcherNet : MonoBehaviour
{
    public void OnTriggerEnter(Collider other)
    {
        Item it = other.GetComponent<Item>();
        if (it != null && it.ownerNet == null && it.attachedToHook == null)
        {
            it.onCaughtInNet(this);
        }
    }
}
