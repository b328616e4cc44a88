/// <summary>
/// Plain values for one listed room; holds no behaviour.
/// </summary>
public struct RoomInfo
{
    public string name;
    public int players;
    public int maxPlayers;
    public int time;
    public bool isPassword;
}
