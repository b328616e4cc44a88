/*
 * Drives room networking from Update by polling TCP helpers. A join request returns the room's
 * ports and starts a map download, while a room owner uploads a local save file. When a transfer
 * completes, the map is loaded through the UI, the mode switches to owner or guest, and a UDP game
 * connection opens and is polled every frame. isAutoSaveEnabled lets the save code skip guests.
 */
using System.IO;
using UnityEngine;

public class NetworkManager : MonoBehaviour
{
    public static int portTCP = -1; //received from the lobby server when we create/join a lobby room!
    public static int portUDP = -1; //received from the lobby server when we create/join a lobby room

    /// <summary>
    /// Stays SinglePlayer until a transfer completes. Only RoomGuest turns auto-save off.
    /// </summary>
    NetworkMode mode = NetworkMode.SinglePlayer;

    TCPSendMapToRoom tcp_send;
    TCPRequestJoinRoom tcp_join;
    TCPGetMapData tcp_getMap;
    string mapToLoad = null;

    UDPGameConnection udpGame;

    public GameObject pfb_netPlayer;
    public static NetworkManager Singleton = null;

    public static void RememberPorts(int tcp, int udp)
    {
        portTCP = tcp;
        portUDP = udp;
    }

    public void startNetworkedGame()
    {
        // Closes any earlier connection so starting a new game replaces it instead of running two.
        if (udpGame != null)
        {
            udpGame.closeUDPClient();
        }
        // Reads the static portUDP, which stays -1 until RememberPorts sets it.
        udpGame = new UDPGameConnection(NetworkSettings.MASTER_IP, portUDP);
        udpGame.setupUDPClient();
    }

    public static bool isAutoSaveEnabled()
    {
        // With no manager in the scene, the game is treated as single-player and saves as usual.
        if (Singleton == null)
        {
            return true;
        }

        if (Singleton.mode == NetworkMode.RoomGuest)
        {
            return false;
        }
        return true;
    }

    public void tryToJoinRoom(string roomName, string pass)
    {
        // Only builds the request. Update advances it each frame.
        tcp_join = new TCPRequestJoinRoom();
        tcp_join.name = roomName;
        tcp_join.pass = pass;
    }

    public void startUploadingMap(string saveName, string roomName, int port)
    {
        mapToLoad = saveName;
        string full = Path.Combine(Application.persistentDataPath, (saveName + ".sav"));
        Debug.Log("startUploadingMap: full path is " + full);
        // Reads the whole save file into memory before handing the bytes to the uploader.
        FileStream fs = new FileStream(full, FileMode.Open); //opens file for reading
        byte[] fil = new byte[fs.Length];
        fs.Read(fil, 0, (int)fs.Length);
        fs.Close();
        tcp_send = new TCPSendMapToRoom(port, fil);
    }

    public void startDownloadingMap(string roomName, string password, int port)
    {
        tcp_getMap = new TCPGetMapData(password, port);
    }

    // Use this for initialization
    void Start()
    {
        // Singleton is only set here, so static callers that run before Start see null.
        Singleton = this;
    }

    // Update is called once per frame
    void Update()
    {
        if (udpGame != null)
        {
            udpGame.receivePackets();
            udpGame.sendPacket();
        }

        // Each helper is advanced once per frame. Once its state leaves Sent, the helper is
        // dropped whether it succeeded or not.
        if (tcp_join != null)
        {
            tcp_join.updateTCP();
            if (tcp_join.state != RoomRequestState.Sent)
            {
                if (tcp_join.state == RoomRequestState.Ready)
                {
                    RememberPorts(tcp_join.roomPortTCP, tcp_join.roomPortUDP);
                    // The download goes to the room's TCP port that was just received.
                    startDownloadingMap(tcp_join.name, tcp_join.pass, tcp_join.roomPortTCP);
                }
                tcp_join = null;
            }
        }

        if (tcp_send != null)
        {
            tcp_send.updateTCP();
            if (tcp_send.state != RoomRequestState.Sent)
            {
                if (tcp_send.state == RoomRequestState.Ready)
                {
                    // Only an upload the room accepted loads the local map and makes this client
                    // the owner.
                    if (tcp_send.canLoadMap)
                    {
                        UIGamePlayMain.Singleton.API_LoadMapNice(mapToLoad);
                        mode = NetworkMode.RoomOwner;
                        Debug.Log("OWNER MODE - starting the networked game mode!");
                        startNetworkedGame();
                    }
                }
                tcp_send = null;
            }
        }

        if (tcp_getMap != null)
        {
            tcp_getMap.updateTCP();
            if (tcp_getMap.state != RoomRequestState.Sent)
            {
                if (tcp_getMap.state == RoomRequestState.Ready)
                {
                    if (tcp_getMap.bMapDataReady)
                    {
                        // A guest loads the downloaded map straight from memory, so no local save
                        // file is involved.
                        UIGamePlayMain.Singleton.API_LoadMapNice(tcp_getMap.ms);
                        mode = NetworkMode.RoomGuest;
                        Debug.Log("GUEST MODE - starting the networked game mode!");
                        startNetworkedGame();
                    }
                }
                tcp_getMap = null;
            }
        }

    }
}
