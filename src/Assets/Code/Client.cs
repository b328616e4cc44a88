/*
 * Connects over TCP to the local machine on port 6670 and runs an asynchronous receive loop.
 * SetupServer starts the first read into the shared buffer. ReceiveCallback ends each read, copies
 * the bytes out, then queues the next read into the same buffer.
 */
using UnityEngine;
using System;
using System.Net;
using System.Net.Sockets;

public class Client : MonoBehaviour {

    private Socket _clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

    private byte[] _recieveBuffer = new byte[8142];

	private void SetupServer()
    {
        try
        {
            _clientSocket.Connect(new IPEndPoint(IPAddress.Loopback, 6670));
        }
        catch(SocketException ex)
        {
            Debug.Log(ex.Message);
            return;
        }
        
        _clientSocket.BeginReceive(_recieveBuffer, 0, _recieveBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
    }

    private void ReceiveCallback(IAsyncResult AR)
    {
        int recieved;
        try
        {
            recieved = _clientSocket.EndReceive(AR);
        }
        catch (SocketException ex)
        {
            Debug.Log(ex.Message);
            return;
        }

        // A read of zero bytes means the peer closed the connection. Returning without a new
        // BeginReceive ends the loop.
        if (recieved <= 0)
        {
            return;
        }

        byte[] dataBuff = new byte[recieved];
        Buffer.BlockCopy(_recieveBuffer, 0, dataBuff, 0, recieved);

        _clientSocket.BeginReceive(_recieveBuffer, 0, _recieveBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
    }

    private void SendData(byte[] data)
    {

        SocketAsyncEventArgs socketAsyncData = new SocketAsyncEventArgs();
        socketAsyncData.SetBuffer(data, 0, data.Length);

        socketAsyncData.Completed += (sender, e) => e.Dispose();
        // SendAsync returns false when the send finished synchronously. In that case Completed
        // does not fire, so the args are disposed here instead.
        if (!_clientSocket.SendAsync(socketAsyncData))
        {
            socketAsyncData.Dispose();
        }

    }
}
