using System.IO;
using UnityEngine;

// Upload to the room's TCP port: "MPUP", int32 size, the map file; the room answers "MPOK" (size 0) once it has stored it.
class TCPSendMapToRoom : ClientTCP
{
    public RoomRequestState state;
    public bool canLoadMap = false;
    byte[] bytes;

    public TCPSendMapToRoom(int port, byte[] bytes)
    {
        this.bytes = bytes;
        setupTCPClient(NetworkSettings.MASTER_IP, port);
    }

    public override void onDataReady()
    {
        ms.Position = 0;
        canLoadMap = new BinaryReader(ms).ReadInt32() == 1263489101;
        Debug.Log(canLoadMap ? "Map uploaded" : "Map upload refused");
        this.state = canLoadMap ? RoomRequestState.Ready : RoomRequestState.Error;
        closeTCPClient();
    }

    public override void onError()
    {
        this.state = RoomRequestState.Error;
    }

    public override void onConnected()
    {
        MemoryStream packet = new MemoryStream();
        BinaryWriter bw = new BinaryWriter(packet);
        bw.Write(1347768397);
        bw.Write(bytes.Length);
        bw.Write(bytes);
        s.Blocking = true;
        s.Send(packet.GetBuffer(), (int)packet.Length, 0);
        s.Blocking = false;
    }
}
