/*
 * Holds the master server settings and a test harness that opens a non-blocking TCP connection to
 * the master server and a UDP client aimed at a local port. TestNetworkManager creates both in
 * Start. Each frame it sends a UDP packet every half second, reads any waiting UDP data and
 * advances the TCP connect states, and OnDestroy closes both sockets.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

class NetworkSettings
{
    /// <summary>
    /// Taken from an environment variable when it is set, otherwise a built-in fallback.
    /// </summary>
    public static string MASTER_IP = System.Environment.GetEnvironmentVariable("RAFT_MASTER_IP") ?? "203.0.113.10";
    public static int MASTER_PORT = 12345;
}

class TestClientTCP
{
    public TestNetState st = TestNetState.AboutToConnect;
    public Socket s = null;
    /// <summary>
    /// A single receive reads at most 8192 bytes.
    /// </summary>
    byte[] buff = new byte[8192];

    public void setupTCPClient()
    {
        s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        // Because the socket is non-blocking, Connect normally throws WouldBlock or InProgress,
        // which mean the attempt is still under way. Any other error marks the connection as
        // failed.
        s.Blocking = false;
        st = TestNetState.Connecting;
        try
        {
            s.Connect(new IPEndPoint(IPAddress.Parse(NetworkSettings.MASTER_IP), NetworkSettings.MASTER_PORT));
        }
        catch (SocketException e)
        {
            if (e.SocketErrorCode != SocketError.WouldBlock && e.SocketErrorCode != SocketError.InProgress)
            {
                Debug.Log("TCP - failed " + e.SocketErrorCode);
                st = TestNetState.ConnectionFailed;
            }
        }
    }

    public void receivePackets()
    {
        // Reads only data that has already arrived, so the frame never waits.
        if (s.Available > 0)
        {
            int got = s.Receive(buff);
            string text = Encoding.ASCII.GetString(buff, 0, got);
            Debug.Log("Received " + text);
        }
    }

    public void updateTCP()
    {
        if (st == TestNetState.Ready)
        {
            receivePackets();
        }
        else if (st == TestNetState.Connecting)
        {
            // Polling for write with a zero timeout checks, without blocking, whether the
            // connection attempt has finished.
            var ret = s.Poll(0, SelectMode.SelectWrite);
            if (ret == true)
            {
                // A socket that is writable but not connected means the attempt ended in failure.
                if (s.Connected)
                {
                    Debug.Log("TCP - CONNECTED ");
                    st = TestNetState.Ready;
                    byte[] data = Encoding.UTF8.GetBytes("Hello this is TCP request test");
                    s.Send(data);
                }
                else
                {
                    Debug.Log("TCP - failed ");
                    st = TestNetState.ConnectionFailed;
                    s.Close();
                }
            }
            else
            {
                Debug.Log("TCP - NOT ready ");
            }
        }
    }
}

class TestClientUDP
{
    string IP;
    public int port;
    float timeUntilNextPacket = 0;
    const float packetDelay = 0.5f;
    IPEndPoint remoteEndPoint;
    public UdpClient client;

    public TestClientUDP()
    {
        // Fixed loopback target, separate from NetworkSettings.
        IP = "127.0.0.1";
        port = 1050;
    }

    public void setupUDPClient()
    {
        remoteEndPoint = new IPEndPoint(IPAddress.Parse(IP), port);
        client = new UdpClient();
    }

    public void receivePackets()
    {
        if (client.Available > 0)
        {
            try
            {
                IPEndPoint ep = null;
                // ep receives the sender's address.
                byte[] buff = client.Receive(ref ep);
                string text = Encoding.ASCII.GetString(buff);
                Debug.Log("Received " + text);
            }
            catch (System.Exception e)
            {
            }
        }
    }

    public void sendPacket()
    {
        timeUntilNextPacket -= Time.deltaTime;

        // Counts down by frame time so at most one packet is sent every packetDelay seconds.
        if (timeUntilNextPacket > 0)
        {
            return;
        }

        byte[] data = Encoding.UTF8.GetBytes("test");
        client.Send(data, data.Length, remoteEndPoint);
        timeUntilNextPacket = packetDelay;

    }

}

public class TestNetworkManager : MonoBehaviour
{
    TestClientUDP udp;
    TestClientTCP tcp;

    // Use this for initialization
    void Start()
    {
        udp = new TestClientUDP();
        udp.setupUDPClient();

        tcp = new TestClientTCP();
        tcp.setupTCPClient();
    }

    // Update is called once per frame
    void Update()
    {
        udp.sendPacket();
        udp.receivePackets();
        tcp.updateTCP();
    }

    void OnDestroy()
    {
        // Both sockets are created in Start, so this assumes Start has already run.
        udp.client.Close();
        tcp.s.Close();
    }
}
