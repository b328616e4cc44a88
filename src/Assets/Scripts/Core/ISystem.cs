using UnityEngine;

// Base of the game's systems: CoreGameplay calls Init once and sends them the game's events.
public class ISystem : MonoBehaviour
{
    [HideInInspector]
    public bool IsLoaded;

    public virtual void Init() { }
    public virtual void OnMapLoaded() { }
    public virtual void OnSlotRegistered() { }
    public virtual void OnChangedActiveItem() { }
    public virtual void OnMenuOpened() { }
    public virtual void OnMenuClosed() { }
    public virtual void OnUseBegin() { }
    public virtual void OnUseHeld(float holdTime) { }
    public virtual void OnUseEnd(float holdTime) { }
    public virtual void OnRotateHeld(float holdTime) { }
    public virtual void OnRotateEnd(float holdTime) { }
}
