/*
 * Fetches a room's map data over TCP. The constructor connects to the master address on the given
 * port, and onConnected sends a map-data request built from the password. onDataReady marks the
 * request Ready once the buffered reply starts with the expected header.
 */
using System.IO;

using System.Net.Sockets;

using UnityEngine;
class TCPGetMapData : ClientTCP
{
    public RoomRequestState state;

    public string pass;

    public TCPGetMapData(string p, int port)
    {
        Debug.Log("TCPGetMap: port " + port);
        pass = p;
        setupTCPClient(NetworkSettings.MASTER_IP, port);
                
    }

    public bool bMapDataReady = false;

    public override void onDataReady()
    {
        // Rewinds the buffered reply so that reading starts at its header.
        ms.Position = 0;
        BinaryReader br = new BinaryReader(ms);
        if (br.ReadInt32() == 1413763149)
        {
            this.state = RoomRequestState.Ready;

            int count = br.ReadInt32();

            Debug.Log("Map downloaded - size " + ms.Length);

            bMapDataReady = true;
        }
    }

    public override void onError()
    {
        this.state = RoomRequestState.Error;
    }

    public override void onConnected()
    {
        int len = PacketHelper.constructPacketGetMapData(pass);
        s.Send(PacketHelper.tmp, len, 0);
    }
}
