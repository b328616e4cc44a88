// Stand-in for Raft's multiplayer lobby server. Not the original server's code; written from what the game's clients send and read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

// Requests: 4-letter tag, a length byte, zero-ended ASCII strings (GTMP: 3 more zero bytes before its string).
// Answers: 4-letter tag, int32 payload size, payload. JTRM → RMJD (TCP port, UDP port) or RMJE.
// A room's TCP port: MPUP + int32 size + map file → MPOK; GTMP + password → MPDT + int32 size + map file (else the connection is closed).
// A room's UDP port: PLPS + x, y, z from a player → to every player PLPS + int32 count + x, y, z of each other player.
public class LobbyServer
{
    public const int MasterPort = 12345;
    const int MaxPlayers = 4;

    class Room
    {
        public string name, pass;
        public int players = 1;
        public DateTime created = DateTime.UtcNow;
        public TcpListener tcp;
        public UdpClient udp;
        public byte[] map;
        public List<IPEndPoint> peers = new List<IPEndPoint>();
        public Dictionary<IPEndPoint, byte[]> pos = new Dictionary<IPEndPoint, byte[]>();
    }

    readonly int port;
    TcpListener lobby;
    readonly List<Room> rooms = new List<Room>();

    public LobbyServer(int port = MasterPort)
    {
        this.port = port;
    }

    public void Start()
    {
        lobby = Listen(port);
        _ = Accept(lobby, null);
    }

    public void Stop()
    {
        lobby.Stop();
        lock (rooms)
        {
            foreach (Room r in rooms)
            {
                r.tcp.Stop();
                r.udp.Close();
            }
            rooms.Clear();
        }
    }

    static TcpListener Listen(int port)
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, port);
        l.Start();
        return l;
    }

    async Task Accept(TcpListener l, Room room)
    {
        try
        {
            while (true)
            {
                _ = Serve(await l.AcceptSocketAsync(), room);
            }
        }
        catch (Exception) { }
    }

    async Task Serve(Socket c, Room room)
    {
        List<byte> buf = new List<byte>();
        byte[] b = new byte[65536];
        try
        {
            using (c)
            {
                while (true)
                {
                    int n = await c.ReceiveAsync(b, SocketFlags.None);
                    if (n <= 0)
                    {
                        return;
                    }
                    buf.AddRange(new ArraySegment<byte>(b, 0, n));
                    int used;
                    while (buf.Count > 0 && (used = Handle(c, room, buf)) != 0)
                    {
                        if (used < 0)
                        {
                            return;
                        }
                        buf.RemoveRange(0, used);
                    }
                }
            }
        }
        catch (Exception) { }
    }

    // Bytes of one whole request taken from buf (after answering it), 0 while it is incomplete, -1 to close the connection.
    int Handle(Socket c, Room room, List<byte> buf)
    {
        if (buf.Count < 4)
        {
            return 0;
        }
        string tag = Encoding.ASCII.GetString(buf.GetRange(0, 4).ToArray());
        if (room == null && (tag == "GTRS" || tag == "CTRM" || tag == "JTRM") || room != null && tag == "GTMP")
        {
            List<string> strs = new List<string>();
            int at = tag == "GTMP" ? 8 : 5;
            while (strs.Count < (tag == "CTRM" || tag == "JTRM" ? 2 : 1))
            {
                int end = at < buf.Count ? buf.IndexOf(0, at) : -1;
                if (end < 0)
                {
                    return 0;
                }
                strs.Add(Encoding.ASCII.GetString(buf.GetRange(at, end - at).ToArray()));
                at = end + 1;
            }
            if (tag == "GTMP")
            {
                byte[] map = room.map;
                if (strs[0] != room.pass || map == null)
                {
                    return -1;
                }
                c.Send(Answer("MPDT", w => w.Write(map)));
            }
            else
            {
                c.Send(Lobby(tag, strs));
            }
            return at;
        }
        if (room != null && tag == "MPUP")
        {
            if (buf.Count < 8)
            {
                return 0;
            }
            int size = BitConverter.ToInt32(buf.GetRange(4, 4).ToArray());
            if (size < 0)
            {
                return -1;
            }
            if (buf.Count - 8 < size)
            {
                return 0;
            }
            room.map = buf.GetRange(8, size).ToArray();
            c.Send(Answer("MPOK", w => { }));
            return 8 + size;
        }
        return buf.Count; // not a request of ours: dropped
    }

    byte[] Lobby(string tag, List<string> strs)
    {
        lock (rooms)
        {
            if (tag == "GTRS")
            {
                return Answer("RMLS", w =>
                {
                    w.Write(rooms.Count);
                    foreach (Room r in rooms)
                    {
                        w.Write(Encoding.ASCII.GetBytes(r.name + "\0"));
                        w.Write(r.players);
                        w.Write(MaxPlayers);
                        w.Write((int)(DateTime.UtcNow - r.created).TotalSeconds);
                    }
                });
            }
            Room room = rooms.Find(r => r.name == strs[0]);
            if (tag == "CTRM")
            {
                if (room != null)
                {
                    return Answer("RMAE", w => { });
                }
                room = new Room { name = strs[0], pass = strs[1], tcp = Listen(0), udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)) };
                rooms.Add(room);
                _ = Accept(room.tcp, room);
                _ = Relay(room);
            }
            else if (room == null || room.pass != strs[1] || room.players >= MaxPlayers)
            {
                return Answer("RMJE", w => { });
            }
            else
            {
                room.players++;
            }
            return Answer(tag == "CTRM" ? "RHBC" : "RMJD", w =>
            {
                w.Write(((IPEndPoint)room.tcp.LocalEndpoint).Port);
                w.Write(((IPEndPoint)room.udp.Client.LocalEndPoint).Port);
            });
        }
    }

    async Task Relay(Room room)
    {
        while (true)
        {
            UdpReceiveResult got;
            try
            {
                got = await room.udp.ReceiveAsync();
            }
            catch (SocketException e) when (e.SocketErrorCode == SocketError.ConnectionReset)
            {
                continue;
            }
            catch (Exception)
            {
                return;
            }
            byte[] d = got.Buffer;
            if (d.Length != 16 || Encoding.ASCII.GetString(d, 0, 4) != "PLPS")
            {
                continue;
            }
            lock (room)
            {
                if (!room.pos.ContainsKey(got.RemoteEndPoint))
                {
                    room.peers.Add(got.RemoteEndPoint);
                }
                room.pos[got.RemoteEndPoint] = d[4..];
                foreach (IPEndPoint to in room.peers)
                {
                    byte[] data = Answer("PLPS", w =>
                    {
                        w.Write(room.peers.Count - 1);
                        foreach (IPEndPoint p in room.peers)
                        {
                            if (!p.Equals(to))
                            {
                                w.Write(room.pos[p]);
                            }
                        }
                    }, false);
                    try
                    {
                        room.udp.Send(data, data.Length, to);
                    }
                    catch (SocketException) { }
                }
            }
        }
    }

    // tag, then (with sized) the payload's int32 size, then the payload.
    static byte[] Answer(string tag, Action<BinaryWriter> payload, bool sized = true)
    {
        MemoryStream body = new MemoryStream();
        payload(new BinaryWriter(body));
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        w.Write(Encoding.ASCII.GetBytes(tag));
        if (sized)
        {
            w.Write((int)body.Length);
        }
        body.WriteTo(ms);
        return ms.ToArray();
    }
}
