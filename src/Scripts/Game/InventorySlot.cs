/// <summary>
/// A mutable pair: an item type and how many of it.
/// </summary>
public class InventorySlot
{
    public ItemType type;
    public int count;
}
