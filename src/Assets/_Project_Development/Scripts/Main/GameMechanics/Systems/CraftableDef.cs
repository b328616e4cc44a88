/// <summary>
/// Plain data holding a created item type and two arrays, reqTypes and reqCnts.
/// </summary>
public class CraftableDef
{
    public ItemType createdType;
    public ItemType[] reqTypes;
    public int[] reqCnts;
}
