using System.IO;
using UnityEngine;

// Answer to JTRM: "RMJD" (room joined: int32 size 8, room's TCP port, room's UDP port) or "RMJE" (wrong password, no such room or room full; size 0).
class TCPRequestJoinRoom : ClientTCP
{
    public RoomRequestState state;
    public string name;
    public string pass;

    public int roomPortTCP;
    public int roomPortUDP;

    public TCPRequestJoinRoom()
    {
        setupTCPClient(NetworkSettings.MASTER_IP, NetworkSettings.MASTER_PORT);
    }

    public override void onDataReady()
    {
        ms.Position = 0;
        BinaryReader br = new BinaryReader(ms);
        if (br.ReadInt32() == 1145720146)
        {
            br.ReadInt32();
            roomPortTCP = br.ReadInt32();
            roomPortUDP = br.ReadInt32();
            Debug.Log("Room joined");
            this.state = RoomRequestState.Ready;
        }
        else
        {
            Debug.Log("Could not join the room");
            this.state = RoomRequestState.Error;
        }
        closeTCPClient();
    }

    public override void onError()
    {
        this.state = RoomRequestState.Error;
    }

    public override void onConnected()
    {
        int len = PacketHelper.constructPacketJoinRoom(name, pass);
        s.Send(PacketHelper.tmp, len, 0);
    }
}
