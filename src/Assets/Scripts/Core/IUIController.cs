using UnityEngine;

// Base of the UI controllers: CoreGameplay calls Init once and sends them the game's events.
public class IUIController : MonoBehaviour
{
    public virtual void Init() { }
    public virtual void OnMapLoaded() { }
    public virtual void OnSlotRegistered() { }
    public virtual void OnChangedActiveItem() { }
    public virtual void OnMenuOpened() { }
    public virtual void OnMenuClosed() { }
}
