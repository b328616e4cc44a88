/*
 * Drives the multiplayer lobby windows: choosing a nickname, listing rooms, joining with or
 * without a password, and creating a room. Listing rooms and creating a room each run as a request
 * object. Update polls that object every frame through updateTCP until its state turns Error or
 * Ready. It then closes the TCP client and clears the field so a new request can start. A Ready
 * list rebuilds the server entries, and a Ready creation stores the room's ports and starts
 * uploading a map to the room's TCP port.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net.Sockets;
using System;
using UnityEngine.UI;

/// <summary>
/// Plain data for one server entry: display name, player counts, ping and whether a password is
/// needed.
/// </summary>
public class ServerInfo {
    public string name;
    public int maxPlayers;
    public int playingPlayers;
    public int ping;
    public bool isPassword;
}

public class UIMultiplayer : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so other scripts can reach it only after this object has woken; a later
	/// instance would overwrite it.
	/// </summary>
	public static UIMultiplayer Singleton;

	public GameObject MultiplayerWaitingWindow;
	public GameObject MultiplayerConnectionWindow;
    public InputField MultiplayerNameField;
    public GameObject ChangeNameWindow;
	public GameObject MultiplayerWindow;
	public Transform ServerListContent;
	public UnityEngine.Object UIServerItem;

    public GameObject CreateRoomUI;
    public InputField MultiplayerRoomNameField;
    public InputField MultiplayerRoomPasswordField;

    void Awake() { Singleton = this; }

    TCPRequestGetRoomsList tcp_getRoomsList = null;
    TCPRequestCreateRoom tcp_createRoom = null;

    public void ShowMultiplayerUI() {
        MultiplayerWindow.SetActive(true);

        // An empty stored nickname opens the change-name window, so a name is asked for whenever
        // none is stored.
        string playerNickName = DataSystem.Multiplayer_GetName();
        if (playerNickName == string.Empty) {
            ShowChangeNameWindow();
        }
    }

    /// <summary>
    /// Set by TryJoinToServer and read by OnTryJoinWithPassword, so the password step depends on a
    /// server entry having been clicked first.
    /// </summary>
    ServerItem lastClickedServerItem = null;

    public void TryJoinToServer(ServerItem serverInfo) {
        lastClickedServerItem = serverInfo;
        Debug.Log("TryJoinToServer " + serverInfo.info.name);

        if (serverInfo.info.isPassword) {
            PasswordWindow.SetActive(true);
        } else {
            MultiplayerConnectionWindow.SetActive(true);
        }
    }

    public InputField passwordField;
    public GameObject PasswordWindow;

    public void OnCancelPasswordWindow() {
        PasswordWindow.SetActive(false);
    }

    public void OnTryJoinWithPassword() {
        string pass = passwordField.text;
        MultiplayerWaitingWindow.SetActive(true);
        NetworkManager.Singleton.tryToJoinRoom(lastClickedServerItem.info.name, pass);
    }

    public void OnPasswordResponse() {
        MultiplayerWaitingWindow.SetActive(false);
    }

    public void OnReceivedJoinResponse() {
        MultiplayerConnectionWindow.SetActive(false);
    }

    public void StartUploadingMapToServer(string mapName, string roomName, int port) {
        MultiplayerWaitingWindow.SetActive(true);
        NetworkManager.Singleton.startUploadingMap(mapName, roomName, port);
    }

    public void Update() {

            // Error and Ready both close and drop the request, but only Ready rebuilds the list,
            // so a failed refresh leaves the old entries on screen.
            if (tcp_getRoomsList != null) {
                    tcp_getRoomsList.updateTCP();
                    if (tcp_getRoomsList.state == RoomRequestState.Error) {
                        tcp_getRoomsList.closeTCPClient();
                        tcp_getRoomsList = null;
                    } else if (tcp_getRoomsList.state == RoomRequestState.Ready) {
                    RefreshUIServerList(tcp_getRoomsList.rooms);

                    tcp_getRoomsList.closeTCPClient();
                    tcp_getRoomsList = null;
                }
            }

            if (tcp_createRoom != null) {
                tcp_createRoom.updateTCP();
                if ( tcp_createRoom.state == RoomRequestState.Error) {

                    OnReceivedRequestAboutCreatingServer();

                    tcp_createRoom.closeTCPClient();
                    tcp_createRoom = null;
                } else if ( tcp_createRoom.state == RoomRequestState.Ready) {
                    OnReceivedRequestAboutCreatingServer();

                    // The name and TCP port are copied into locals before closeTCPClient runs and
                    // the field is cleared, since the request object is released right afterwards.
                    NetworkManager.RememberPorts(tcp_createRoom.roomPortTCP, tcp_createRoom.roomPortUDP);

                    string rn = tcp_createRoom.name;
                    int tcpPort = tcp_createRoom.roomPortTCP;

                    tcp_createRoom.closeTCPClient();
                    tcp_createRoom = null;

                    // The map name is fixed; the upload targets the TCP port the server has just
                    // assigned to this room.
                    StartUploadingMapToServer("Premium_Big_Villa", rn, tcpPort);
                }

            }

    }

    public void RequestRefreshServerList() {
        // Only one list request runs at a time; calls made while one is pending just log and
        // return.
        if (tcp_getRoomsList == null) {
            Debug.Log("RequestRefreshServerList - starting request");
            tcp_getRoomsList = new TCPRequestGetRoomsList();
        } else {
            Debug.Log("RequestRefreshServerList - already busy");
        }
    }

    public List<ServerItem> UIServerList = new List<ServerItem>();

    public void RefreshUIServerList(RoomInfo[] servers) {
        // Each old entry is unparented before Destroy because Destroy takes effect only at the end
        // of the frame, so the old entries leave the list layout before the new ones are added.
        foreach (var r in UIServerList) {
            r.gameObject.transform.parent = null;
            GameObject.Destroy(r.gameObject);
        }

        UIServerList.Clear();

        for (int i = 0; i < servers.Length; i++) {

                RoomInfo currentData = servers[i];

                ServerItem CurrentItem =
                        ( Instantiate(UIServerItem) as GameObject ).GetComponent<ServerItem>();

                CurrentItem.gameObject.SetActive(true);
                CurrentItem.transform.parent = ServerListContent;
                // Assigning the parent keeps the world scale, so local scale is reset to one to
                // match the list's own scaling.
                CurrentItem.transform.localScale = Vector3.one;
                
                CurrentItem.Init(currentData);
                UIServerList.Add(CurrentItem);

    } }

    public void HideMultiplayerUI() {
		MultiplayerWindow.SetActive(false);
        MultiplayerWaitingWindow.SetActive(false);
        PasswordWindow.SetActive(false);
    }

    public void ShowChangeNameWindow() {
        ChangeNameWindow.SetActive(true);
        MultiplayerNameField.text =  DataSystem.Multiplayer_GetName();
    }

    public void HideChangeNameWindow() {
        ChangeNameWindow.SetActive(false);
    }

    public void TryChangeMultiplayerName() {

        // Accepted names have 2 to 11 characters: "Al" passes, "A" is too short and a 12-character
        // name is too long.
        if (MultiplayerNameField.text.Length < 2) {
            UIGamePlayMain.Singleton.API_ShowNotification("Your name is too short!");
            return;
        } else if (MultiplayerNameField.text.Length >= 12) {
            UIGamePlayMain.Singleton.API_ShowNotification("Your name is too long!");
            return;
        }

        DataSystem.Multiplayer_SetName(MultiplayerNameField.text);
        UIGamePlayMain.Singleton.API_ShowNotification("Name has been changed!");

        HideChangeNameWindow();
    }

    public void ShowCreateRoomUI() {
        MultiplayerRoomNameField.text = "";
        MultiplayerRoomPasswordField.text = "";
        CreateRoomUI.SetActive(true);
    }

    public void CloseCreateRoomUI() {
        CreateRoomUI.SetActive(false);
    }

    public void TryCreateRoom() {
        // Room names need 1 to 11 characters and passwords at most 11; an empty password is
        // accepted.
        if (MultiplayerRoomNameField.text.Length < 1) {
            UIGamePlayMain.Singleton.API_ShowNotification("Your room name is too short!");
            return;
        } else if (MultiplayerRoomNameField.text.Length >= 12) {
            UIGamePlayMain.Singleton.API_ShowNotification("Your room name is too long!");
            return;
        } else if (MultiplayerRoomPasswordField.text.Length >= 12) {
            UIGamePlayMain.Singleton.API_ShowNotification("Your room password is too long!");
            return;
        }

        // Creation is refused while a room-list request is still pending.
        if (tcp_getRoomsList != null) {
            UIGamePlayMain.Singleton.API_ShowNotification("First wait unti server list is refreshed!");
            return;
        }

        // From here Update polls the request, and either outcome closes the waiting window through
        // OnReceivedRequestAboutCreatingServer.
        tcp_createRoom = new TCPRequestCreateRoom();
        tcp_createRoom.name = MultiplayerRoomNameField.text;
        tcp_createRoom.pass = MultiplayerRoomPasswordField.text;
        MultiplayerWaitingWindow.SetActive(true);

    }

    public void OnReceivedRequestAboutCreatingServer() {
        CloseCreateRoomUI();
        MultiplayerWaitingWindow.SetActive(false);
    }
}
