/*
 * Shows one room listing as a text line with the room's name, player count, capacity and password
 * flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerItem : MonoBehaviour
{
    public RoomInfo info;
    public Text TxtName;
    
    public void Init(RoomInfo newInfo)
    {
        info = newInfo;
        TxtName.text = "name=" + info.name + " " + info.players + "/" + info.maxPlayers + "password=" + info.isPassword;
    }
}
