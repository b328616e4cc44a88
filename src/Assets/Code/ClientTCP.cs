/*
 * Drives one non-blocking TCP request through a small state machine that advances only when
 * updateTCP is called, so callers must keep calling it. setupTCPClient starts the connect, and
 * updateTCP moves from connecting to collecting the answer in ms to done. Subclasses hook in at
 * three points: onConnected to send the request, onDataReady to parse the buffered answer, and
 * onError. Every failure goes through fail, which closes the socket before onError runs.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

// A request to the lobby: connect, onConnected sends it, the answer is a 4-byte tag, an int32 size and size bytes.
public class ClientTCP
{
    public Socket s;
    public MemoryStream ms = new MemoryStream();
    byte[] buff = new byte[8192];
    bool connecting = false;
    /// <summary>
    /// done starts true, so updateTCP does nothing until setupTCPClient runs. It is set again once
    /// a full answer arrives or when fail runs.
    /// </summary>
    bool done = true;
    float connectStart;
    const float connectTimeout = 10;

    public void setupTCPClient(string ip, int port)
    {
        s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        s.Blocking = false;
        connecting = true;
        done = false;
        connectStart = Time.realtimeSinceStartup;
        try
        {
            s.Connect(new IPEndPoint(IPAddress.Parse(ip), port));
        }
        catch (SocketException e)
        {
            // With Blocking off, Connect throws WouldBlock or InProgress while the handshake goes
            // on. Those two codes mean the connect is still pending, and updateTCP detects when it
            // completes.
            if (e.SocketErrorCode != SocketError.WouldBlock && e.SocketErrorCode != SocketError.InProgress)
            {
                fail("TCP - connect failed " + e.SocketErrorCode);
            }
        }
    }

    public void updateTCP()
    {
        if (done)
        {
            return;
        }

        try
        {
            if (connecting)
            {
                // A pending non-blocking connect shows failure as error readiness or a nonzero
                // socket error option, and success as writability. Testing for errors first keeps
                // a refused socket from being taken as connected.
                if (s.Poll(0, SelectMode.SelectError) || (int)s.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Error) != 0)
                {
                    fail("TCP - connection refused");
                }
                else if (s.Poll(0, SelectMode.SelectWrite))
                {
                    connecting = false;
                    onConnected();
                }
                else if (Time.realtimeSinceStartup - connectStart > connectTimeout)
                {
                    fail("TCP - connect timed out");
                }
                // Returns even right after onConnected, so nothing is read in the same call that
                // sent the request.
                return;
            }

            while (s.Available > 0)
            {
                int got = s.Receive(buff);
                // Appends at the end whatever the stream's current position is, so all received
                // bytes stay in order.
                ms.Seek(0, SeekOrigin.End);
                ms.Write(buff, 0, got);
            }

            byte[] b = ms.GetBuffer();
            // The && keeps ToInt32 from reading before the 8-byte header exists. The answer is
            // complete once the size stored at offset 4 is also buffered: Length 8 with size 0 is
            // complete, Length 12 with size 8 is not.
            if (ms.Length >= 8 && ms.Length - 8 >= System.BitConverter.ToInt32(b, 4))
            {
                done = true;
                onDataReady();
            }
            else if (s.Poll(0, SelectMode.SelectRead) && s.Available == 0)
            {
                // Readable with nothing available means the peer closed the connection before
                // sending a whole answer.
                fail("TCP - connection closed");
            }
        }
        catch (SocketException e)
        {
            fail("TCP - " + e.SocketErrorCode);
        }
    }

    /// <summary>
    /// onError runs with the socket already closed and done set.
    /// </summary>
    void fail(string why)
    {
        Debug.Log(why);
        closeTCPClient();
        onError();
    }

    public void closeTCPClient()
    {
        done = true;
        if (s != null)
        {
            s.Close();
        }
    }

    /// <summary>
    /// Maps each byte straight to a char from 0 to 255 and consumes the zero terminator.
    /// BinaryReader throws EndOfStreamException if the data ends first.
    /// </summary>
    public static string readStr(BinaryReader br)
    {
        StringBuilder sb = new StringBuilder();
        for (byte c = br.ReadByte(); c != 0; c = br.ReadByte())
        {
            sb.Append((char)c);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Called once, when the whole answer is in ms. ms.Position is left where the last write put
    /// it, so overrides rewind before reading.
    /// </summary>
    public virtual void onDataReady()
    {
    }

    public virtual void onError()
    {
    }

    public virtual void onConnected()
    {
    }
}
