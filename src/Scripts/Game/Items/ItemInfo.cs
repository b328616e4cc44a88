/// <summary>
/// Pairs a display name with a description text.
/// </summary>
public class ItemInfo
{
    public string Name;
    public string Desc;

    public ItemInfo(string name, string desc)
    {
        Name = name;
        Desc = desc;
    }
}
