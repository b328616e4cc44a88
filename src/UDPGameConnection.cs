/*
 * Exchanges player positions with a room over UDP. setupUDPClient must run before the other
 * methods, since all of them use client. sendPacket sends our own position at most once per
 * packetDelay. receivePackets drains every waiting datagram into NetworkedPlayersSystem, giving
 * each position the index of its place in the packet.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

// Datagrams with the room's UDP port, tag "PLPS": we send our x, y, z (floats); the room sends an int32 count, then x, y, z of each other player.
class UDPGameConnection
{
    string IP;
    int port;
    float timeUntilNextPacket = 0;
    const float packetDelay = 0.1f;
    const int tag = 1397771344;
    IPEndPoint remoteEndPoint;
    UdpClient client;
    NetworkedPlayersSystem players = new NetworkedPlayersSystem();

    public UDPGameConnection(string ip, int port)
    {
        IP = ip;
        this.port = port;
    }

    public void setupUDPClient()
    {
        remoteEndPoint = new IPEndPoint(IPAddress.Parse(IP), port);
        client = new UdpClient();
    }

    public void closeUDPClient()
    {
        client.Close();
    }

    public void receivePackets()
    {
        while (client.Available > 0)
        {
            try
            {
                IPEndPoint ep = null;
                BinaryReader br = new BinaryReader(new MemoryStream(client.Receive(ref ep)));
                // Datagrams too short to hold the tag and the count, or carrying another tag, are
                // skipped.
                if (br.BaseStream.Length < 8 || br.ReadInt32() != tag)
                {
                    continue;
                }
                int count = br.ReadInt32();
                // Stops early once fewer than 12 bytes (three floats) remain, so a count larger
                // than the data never reads past the end.
                for (int i = 0; i < count && br.BaseStream.Length - br.BaseStream.Position >= 12; ++i)
                {
                    players.registerPlayer(i).setPosition(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
                }
            }
            catch (SocketException)
            {
            }
        }
    }

    public void sendPacket()
    {
        timeUntilNextPacket -= Time.deltaTime;

        // The timer keeps falling while there is no player, so a packet goes out as soon as one
        // exists.
        if (timeUntilNextPacket > 0 || PlayerMovement.Singleton == null)
        {
            return;
        }

        Vector3 p = PlayerMovement.Singleton.transform.position;
        MemoryStream ms = new MemoryStream();
        BinaryWriter bw = new BinaryWriter(ms);
        bw.Write(tag);
        bw.Write(p.x);
        bw.Write(p.y);
        bw.Write(p.z);
        // Always 16 bytes: the tag plus three floats.
        client.Send(ms.ToArray(), (int)ms.Length, remoteEndPoint);
        timeUntilNextPacket = packetDelay;
    }
}
