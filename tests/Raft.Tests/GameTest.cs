using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one global player: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the host's scene in a fresh data folder and drives it with the host's commands, as a person would.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// One folder per test object, so saved data never passes between tests.
    /// </summary>
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "raft-test-" + Guid.NewGuid().ToString("N"));
    protected readonly StringWriter Out = new StringWriter();
    protected readonly HostCommands Host;
    protected readonly List<string> Log = new List<string>();

    protected GameTest()
    {
        // Set before booting so the scene's persistentDataPath is this test's folder.
        Environment.SetEnvironmentVariable("RAFT_DATA_PATH", DataPath);
        StubPlayer.Quiet = true;
        // StubPlayer is global, so Dispose unhooks this list or later tests would keep writing
        // into it.
        StubPlayer.OnLog += Log.Add;
        RaftScene.Boot();
        Host = new HostCommands(Out);
    }

    public virtual void Dispose()
    {
        StubPlayer.OnLog -= Log.Add;
        // A folder that is gone, or holds a file still open, is left; cleanup never fails a test.
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }

    // Runs host command lines; a command the host can't carry out fails the test.
    protected void Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            // Cleared before each line so the error check sees only this command's output.
            Out.GetStringBuilder().Clear();
            Host.Run(line);
            Assert.DoesNotContain("error:", Out.ToString());
        }
    }

    // The value `get path` prints.
    protected string Get(string path)
    {
        Out.GetStringBuilder().Clear();
        Host.Run("get " + path);
        string s = Out.ToString().Trim();
        Assert.DoesNotContain("error:", s);
        return s;
    }

    protected void Frames(int n) => Do("frames " + n);

    /// <summary>
    /// Null when no notification has been shown yet.
    /// </summary>
    protected string LastNotification => Host.Notifications.Count == 0 ? null : Host.Notifications[Host.Notifications.Count - 1];

    protected void NewMap(string name = "Raft1") => Do(
        "call DefaultButtonHandler[Show_CreateMap].OnClicked",
        "set UIGamePlayMain.Input_NewGameName.text " + name,
        "call DefaultButtonHandler[CreateMap].OnClicked",
        "frames 30");

    // USE pressed, held for `hold` frames and released, then `after` frames.
    protected void Use(int hold = 1, int after = 0)
    {
        // Press, hold and release are separate commands so `hold` frames pass with the button
        // down.
        Do("call UIGamePlayMain.Clicked_UseItemDown", "frames " + hold, "call UIGamePlayMain.Clicked_UseItemUp");
        if (after > 0)
            Frames(after);
    }

    protected static void Give(ItemType type, int count) => InventorySystem.Singleton.addItem(type, count, true);

    protected static int Count(ItemType type) => InventorySystem.Singleton.getItemCount(type);

    protected void AssertNoException() => Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));
}
