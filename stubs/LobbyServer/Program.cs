// Stand-in for Raft's multiplayer lobby server: runs the LobbyServer until the process is killed.
using System;
using System.Threading;

int port = args.Length > 0 ? int.Parse(args[0]) : LobbyServer.MasterPort;
LobbyServer lobby = new LobbyServer(port);
lobby.Start();
Console.WriteLine("Lobby listening on 127.0.0.1:" + port);
Thread.Sleep(Timeout.Infinite);
