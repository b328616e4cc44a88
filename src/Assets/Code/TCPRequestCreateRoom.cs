/*
 * Asks the master server to create a room. The constructor connects, and onConnected sends the
 * name and pass. onDataReady sets state to Ready and stores the room's TCP and UDP ports, or sets
 * Error when the room already exists or the header is unknown.
 */
using System.Net.Sockets;

using UnityEngine;
using System.IO;

class TCPRequestCreateRoom : ClientTCP
{
    public RoomRequestState state;
    public string name;
    public string pass;

    public int roomPortTCP;
    public int roomPortUDP;

    public TCPRequestCreateRoom()
    {
        setupTCPClient(NetworkSettings.MASTER_IP, NetworkSettings.MASTER_PORT);
    }

    public override void onDataReady()
    {
        ms.Position = 0;
        BinaryReader br = new BinaryReader(ms);
        int header = br.ReadInt32();
        if (header == 1128417362)
        {
            this.state = RoomRequestState.Ready;

            // The size field is read only to advance the reader to the two port values.
            int sz = br.ReadInt32();
            roomPortTCP = br.ReadInt32();
            roomPortUDP = br.ReadInt32();

            UnityEngine.Debug.Log("RooM Created");

        } else if(header == 1161907538)
        {
            UnityEngine.Debug.Log("RooM Already Exists");
            this.state = RoomRequestState.Error;
        }
        else
        {
            UnityEngine.Debug.Log("unknown packet");
            this.state = RoomRequestState.Error;
        }
    }

    public override void onError()
    {
        this.state = RoomRequestState.Error;
    }

    public override void onConnected()
    {
        int len = PacketHelper.constructPacketCreateRoom(this.name, this.pass);
        s.Send(PacketHelper.tmp, len, 0);
    }
}
