/*
 * Plays the other multiplayer peer from the test itself: it sends raw TCP requests to the lobby on
 * loopback and exchanges UDP position packets. These check name entry, the room list, creating and
 * joining rooms, and the network check at boot. The lobby is started in a field initializer with
 * RAFT_MASTER_IP pointing at loopback, and Dispose stops it and clears the variable before the
 * base cleanup. Ask sends one request and reads one tagged, length-prefixed answer. Until keeps
 * stepping frames with short sleeps, because answers arrive on real sockets and take real time.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// Issue 8: multiplayer against the lobby stand-in on 127.0.0.1; the test plays the other player with sockets of its own.
public class MultiplayerTests : GameTest
{
    // Runs before GameTest's Boot, which re-reads NetworkSettings.MASTER_IP.
    readonly LobbyServer lobby = StartLobby();

    static LobbyServer StartLobby()
    {
        // The environment variable is set before the lobby starts and before the scene boots, so
        // the game looks for the master on loopback.
        Environment.SetEnvironmentVariable("RAFT_MASTER_IP", "127.0.0.1");
        var l = new LobbyServer();
        l.Start();
        return l;
    }

    public override void Dispose()
    {
        // The lobby is stopped before base cleanup and the variable is cleared so later test
        // classes don't pick it up; some tests have already stopped it themselves.
        lobby.Stop();
        Environment.SetEnvironmentVariable("RAFT_MASTER_IP", null);
        base.Dispose();
    }

    [Fact]
    public void NameIsAskedForAndChecked()
    {
        Do("call Button[MultiplayerButton].onClick.Invoke");
        Assert.Equal("True", Get("UIMultiplayer.ChangeNameWindow.activeSelf"));
        // A one-letter name is too short and twelve letters is too long, while eleven is accepted.
        // The stored name stays empty until a name is accepted.
        Do("set UIMultiplayer.MultiplayerNameField.text A", "call Button[TryChangeMultiplayerName].onClick.Invoke");
        Assert.Equal("Your name is too short!", LastNotification);
        Do("set UIMultiplayer.MultiplayerNameField.text Abcdefghijkl", "call Button[TryChangeMultiplayerName].onClick.Invoke");
        Assert.Equal("Your name is too long!", LastNotification);
        Assert.Equal("", Get("DataSystem.Multiplayer_GetName"));
        Do("set UIMultiplayer.MultiplayerNameField.text Abcdefghijk", "call Button[TryChangeMultiplayerName].onClick.Invoke");
        Assert.Equal("Name has been changed!", LastNotification);
        Assert.Equal("False", Get("UIMultiplayer.ChangeNameWindow.activeSelf"));

        // kept: the next session doesn't ask again
        RaftScene.Boot();
        Do("call Button[MultiplayerButton].onClick.Invoke");
        Assert.Equal("False", Get("UIMultiplayer.ChangeNameWindow.activeSelf"));
        Assert.Equal("Abcdefghijk", Get("DataSystem.Multiplayer_GetName"));
    }

    [Fact]
    public void RoomListShowsEachRoomOnce()
    {
        // The two CTRM requests make the two rooms that the list must show, each once.
        Ask(LobbyServer.MasterPort, "CTRM\u0001Room1\0pw\0");
        Ask(LobbyServer.MasterPort, "CTRM\u0001Room2\0pw\0");
        // The second refresh click comes while the first request is still running, so it is
        // refused and logged instead of sending a second request.
        Do("call Button[MultiplayerButton].onClick.Invoke", "call Button[RefreshServerList].onClick.Invoke", "call Button[RefreshServerList].onClick.Invoke");
        Assert.Contains("RequestRefreshServerList - already busy", Log);
        Until(() => Get("UIMultiplayer.UIServerList.Count") == "2");
        Assert.Equal("name=Room1 1/4password=True", Get("ServerItem[Room1].TxtName.text"));

        // a second refresh replaces the items
        Assert.Equal("RMJD", Ask(LobbyServer.MasterPort, "JTRM\u0001Room2\0pw\0").tag);
        Do("call Button[RefreshServerList].onClick.Invoke");
        // Room2 now shows 2/4 after the test's join request, which shows the list was read again.
        Until(() => Get("ServerItem[Room2].TxtName.text") == "name=Room2 2/4password=True");
        Frames(1);
        // One more frame lets the replaced items be destroyed before the ServerItem objects are
        // counted; Unity removes destroyed objects at the end of a frame.
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<ServerItem>().Length);

        // no lobby: the request fails and ends, the list stays
        lobby.Stop();
        Do("call Button[RefreshServerList].onClick.Invoke");
        // With the lobby stopped the request fails, and the request field going back to null shows
        // it ended; the two items already listed remain.
        Until(() => Get("UIMultiplayer.tcp_getRoomsList") == "null");
        Assert.Equal("2", Get("UIMultiplayer.UIServerList.Count"));
        AssertNoException();
    }

    [Fact]
    public void CreatedRoomRunsTheOwnersGameWithTheOtherPlayers()
    {
        NewMap("Premium_Big_Villa");
        Do("call UIMultiplayer.ShowMultiplayerUI", "call Button[ShowCreateRoomUI].onClick.Invoke", "call Button[TryCreateRoom].onClick.Invoke");
        // Creating a room checks the name length first, then the password length, then whether a
        // list refresh is running.
        Assert.Equal("Your room name is too short!", LastNotification);
        Do("set UIMultiplayer.MultiplayerRoomNameField.text Room1TooLong", "call Button[TryCreateRoom].onClick.Invoke");
        Assert.Equal("Your room name is too long!", LastNotification);
        Do("set UIMultiplayer.MultiplayerRoomNameField.text Room1", "set UIMultiplayer.MultiplayerRoomPasswordField.text Password1234",
            "call Button[TryCreateRoom].onClick.Invoke");
        Assert.Equal("Your room password is too long!", LastNotification);
        Do("set UIMultiplayer.MultiplayerRoomPasswordField.text pw", "call Button[RefreshServerList].onClick.Invoke", "call Button[TryCreateRoom].onClick.Invoke");
        Assert.Equal("First wait unti server list is refreshed!", LastNotification);
        // The test waits for that refresh to finish before the create attempt that is meant to
        // succeed.
        Until(() => Get("UIMultiplayer.tcp_getRoomsList") == "null");

        Do("call Button[TryCreateRoom].onClick.Invoke");
        Until(() => Get("NetworkManager.mode") == "RoomOwner");
        Assert.Contains("Map uploaded", Log);
        // Becoming room owner uploads the open map and keeps it as the current map.
        Assert.Equal("Premium_Big_Villa", Get("MapSystem.curMapID"));
        Assert.Equal("False", Get("UIMultiplayer.MultiplayerWindow.activeSelf"));

        // another player joins and moves
        var (tag, ports) = Ask(LobbyServer.MasterPort, "JTRM\u0001Room1\0pw\0");
        Assert.Equal("RMJD", tag);
        using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        // The join answer's payload carries a UDP port as an int at offset 4.
        int udpPort = BitConverter.ToInt32(ports, 4);
        foreach (var p in new[] { new Vector3(3, 1, 4), new Vector3(6, 1, -2) })
        {
            SendPosition(udp, udpPort, p);
            // Each position sent must show up on a remote player object. Comparing vectors with ==
            // in Unity allows a tiny tolerance.
            Until(() => UnityEngine.Object.FindObjectsOfType<NetPlayer>().Any(n => n.transform.position == p));
        }
        // Both positions moved the same single remote player; no second one was created.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<NetPlayer>());

        // and gets where the owner is
        Do("set PlayerMovement.Singleton.transform.position 2,1.5,-3");
        IPEndPoint from = null;
        byte[] got = null;
        // Drains every waiting datagram and keeps the newest, until one holds the owner's x of 2
        // at offset 8.
        Until(() =>
        {
            while (udp.Available > 0) got = udp.Receive(ref from);
            return got != null && BitConverter.ToSingle(got, 8) == 2;
        });
        Assert.Equal("PLPS", Encoding.ASCII.GetString(got, 0, 4));
        Assert.Equal(1, BitConverter.ToInt32(got, 4));
        // Packet layout: tag at 0, an int 1 at 4, then x, y and z floats at 8, 12 and 16, so z at
        // 16 must be -3.
        Assert.Equal(-3, BitConverter.ToSingle(got, 16));
        AssertNoException();
    }

    [Fact]
    public void JoiningTakesThePasswordAndLoadsTheRoomsMap()
    {
        NewMap("Villa");
        Give(ItemType.Plank, 7);
        Do("call DefaultButtonHandler[Pause].OnClicked");
        // Pausing saves Villa with 7 planks; its bytes are read before reboot and uploaded as the
        // room's map.
        byte[] map = File.ReadAllBytes(Path.Combine(DataPath, "Villa.sav"));
        RaftScene.Boot();

        // the test owns the room and uploads the map
        var (tag, ports) = Ask(LobbyServer.MasterPort, "CTRM\u0001Villa\0pw\0");
        Assert.Equal("RHBC", tag);
        // The create answer's payload has the upload port at offset 0. The upload body is the map
        // length as an int followed by the map bytes.
        Assert.Equal("MPOK", Ask(BitConverter.ToInt32(ports, 0), "MPUP", BitConverter.GetBytes(map.Length).Concat(map).ToArray()).tag);

        Do("call Button[MultiplayerButton].onClick.Invoke", "call Button[RefreshServerList].onClick.Invoke");
        Until(() => Get("UIMultiplayer.UIServerList.Count") == "1");
        Do("call Button[Villa].onClick.Invoke");
        Assert.Equal("True", Get("UIMultiplayer.PasswordWindow.activeSelf"));

        Do("set UIMultiplayer.passwordField.text wrong", "call Button[OnTryJoinWithPassword].onClick.Invoke");
        Until(() => Log.Contains("Could not join the room"));
        Frames(10);
        // After a wrong password the map isn't loaded and the game stays in single player.
        Assert.Equal("False", Get("MapSystem.bMapReady"));
        Assert.Equal("SinglePlayer", Get("NetworkManager.mode"));

        Do("set UIMultiplayer.passwordField.text pw", "call Button[OnTryJoinWithPassword].onClick.Invoke");
        Until(() => Get("NetworkManager.mode") == "RoomGuest");
        Assert.Equal("True", Get("MapSystem.bMapReady"));
        // The 7 planks can only come from the uploaded map, since the test owns the room.
        Assert.Equal(7, Count(ItemType.Plank));
        Assert.Equal("False", Get("NetworkManager.isAutoSaveEnabled"));
        Do("call DefaultButtonHandler[Pause].OnClicked");
        // Pausing as a guest leaves Villa.sav as the only save file in the data folder.
        Assert.Equal(new[] { "Villa.sav" }, Directory.GetFiles(DataPath, "*.sav").Select(Path.GetFileName));
        AssertNoException();
    }

    [Fact]
    public void NetworkCheckConnectsAndSendsTestPackets()
    {
        // The UDP socket is bound on port 1050 before boot so it can receive the check's test
        // packet.
        using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1050));
        RaftScene.Boot(testNetwork: true);
        Until(() => Log.Contains("TCP - CONNECTED ") && udp.Available > 0);
        IPEndPoint from = null;
        Assert.Equal("test", Encoding.ASCII.GetString(udp.Receive(ref from)));

        // a connect left pending (the master's queue is full) holds no frame up
        lobby.Stop();
        using var full = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        full.Bind(new IPEndPoint(IPAddress.Loopback, LobbyServer.MasterPort));
        // A backlog of 0, with one client already queued, leaves the game's connect waiting.
        full.Listen(0);
        using var queued = new TcpClient("127.0.0.1", LobbyServer.MasterPort);
        var clock = System.Diagnostics.Stopwatch.StartNew();
        RaftScene.Boot(testNetwork: true);
        Frames(5);
        Assert.Equal("Connecting", Get("TestNetworkManager.tcp.st"));
        // Five frames after boot the TCP state is still Connecting, and they must take under a
        // second, so the pending connect never blocks a frame.
        Assert.True(clock.ElapsedMilliseconds < 1000);
    }

    // Frames, each after a short real-time pause for the sockets, until done (at most 300).
    void Until(Func<bool> done)
    {
        // Checks before each step and stops as soon as done is true. It is capped at 300 steps of
        // 5 ms plus one frame, so a failing wait still ends.
        for (int i = 0; i < 300 && !done(); i++)
        {
            Thread.Sleep(5);
            Frames(1);
        }
        // done is asked once more after the loop, so the assertion fails only if the wait ran out.
        Assert.True(done());
    }

    // A request as PacketHelper builds them (tag, length byte, zero-ended strings) or tag + body; the answer's tag and payload.
    static (string tag, byte[] data) Ask(int port, string head, byte[] body = null)
    {
        // Each request opens its own connection. The 5 second receive timeout keeps a silent
        // server from hanging the test.
        using var c = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 5000 };
        var s = c.GetStream();
        s.Write(Encoding.ASCII.GetBytes(head));
        s.Write(body ?? new byte[0]);
        byte[] h = new byte[8];
        // The answer header is 8 bytes: a 4-letter ASCII tag, then the payload length as an int at
        // offset 4. ReadExactly throws if the stream ends first.
        s.ReadExactly(h);
        byte[] data = new byte[BitConverter.ToInt32(h, 4)];
        s.ReadExactly(data);
        return (Encoding.ASCII.GetString(h, 0, 4), data);
    }

    static void SendPosition(UdpClient u, int port, Vector3 p)
    {
        // A 16-byte datagram: the tag followed by x, y and z as 4-byte floats.
        byte[] d = Encoding.ASCII.GetBytes("PLPS").Concat(BitConverter.GetBytes(p.x)).Concat(BitConverter.GetBytes(p.y)).Concat(BitConverter.GetBytes(p.z)).ToArray();
        u.Send(d, d.Length, new IPEndPoint(IPAddress.Loopback, port));
    }
}
