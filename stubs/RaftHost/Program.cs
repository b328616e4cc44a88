// Stand-in for the Unity player (not Unity's code): boots the scene, then runs one host command per line of standard input.
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        StubPlayer.Quiet = true;
        StubPlayer.OnLog += Console.WriteLine;
        bool testNetwork = Array.IndexOf(args, "--test-network") >= 0 || Environment.GetEnvironmentVariable("RAFT_TEST_NETWORK") == "1";
        RaftScene.Boot(testNetwork);
        var host = new HostCommands(Console.Out);
        host.Check();
        for (string line; (line = Console.ReadLine()) != null;) host.Run(line);
    }
}
