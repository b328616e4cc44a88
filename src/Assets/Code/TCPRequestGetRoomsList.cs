/*
 * Requests the room list from the master server. onConnected sends a get-rooms packet with filter.
 * onDataReady parses a reply carrying the expected header into rooms, then sets state to Ready.
 * Connection failures and an implausible room count set Error, while other headers leave state
 * unchanged.
 */
using System.Net.Sockets;

using UnityEngine;
using System.IO;

class TCPRequestGetRoomsList : ClientTCP
{
    public RoomRequestState state;
    public RoomInfo[] rooms;

    public string filter = "test";

    public TCPRequestGetRoomsList()
    {
        setupTCPClient(NetworkSettings.MASTER_IP, NetworkSettings.MASTER_PORT);
    }

    public override void onDataReady()
    {
        ms.Position = 0;
        BinaryReader br = new BinaryReader(ms);
        if (br.ReadInt32() == 1397509458)
        {
            UnityEngine.Debug.Log("onDataReady: ROOMS LIST");
            int datasize = br.ReadInt32();
            int count = br.ReadInt32();

            long remaining = br.BaseStream.Length - br.BaseStream.Position;
            // Each room needs at least three ints (12 bytes) plus its name, so a count larger than
            // remaining bytes / 12 cannot fit. For example, 100 bytes left allows at most 8 rooms.
            // A negative or oversized count is rejected before the array is allocated.
            if (count < 0 || count > remaining / (sizeof(int) * 3))
            {
                UnityEngine.Debug.Log("invalid rooms count " + count);
                this.state = RoomRequestState.Error;
                return;
            }

            rooms = new RoomInfo[count];					
            for (int i = 0; i < count; ++i)
            {
                string name = ClientTCP.readStr(br);
                int players = br.ReadInt32();
                int maxPlayers = br.ReadInt32();
                int time = br.ReadInt32();

                rooms[i].name = name;
                rooms[i].maxPlayers = maxPlayers;
                rooms[i].players = players;
                rooms[i].time = time;

                rooms[i].isPassword = true;

                UnityEngine.Debug.Log("ROOM - " + name + " playes " + players + " max " + maxPlayers + " time " + time);
            }

            this.state = RoomRequestState.Ready;
        }
    }

    public override void onError()
    {
        this.state = RoomRequestState.Error;
    }

    public override void onConnected()
    {
        int len = PacketHelper.constructPacketGetRooms(filter);
        s.Send(PacketHelper.tmp, len, 0);
    }
}
