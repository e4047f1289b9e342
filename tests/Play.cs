// The game as a player runs it, for the tests: the server stand-in on loopback (port 8988, as the game's
// Const.NET names it), the start's scenes and typed commands, one data folder for the whole run.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using GameStart;
using Server;
using UnityEngine;
using Xunit;

public static class Play
{
    public static readonly string Res = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Here()), "..", "res"));
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>What the game logged and showed since the last Mark().</summary>
    public static readonly StringBuilder Log = new StringBuilder();
    static GameServer server;

    static string Here([CallerFilePath] string path = "") { return path; }

    static Play()
    {
        // Application.persistentDataPath is read once, so every test shares this folder.
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Root, "player"));
    }

    /// <summary>The server stand-in and the scenes, once a run.</summary>
    public static void Start()
    {
        if (server != null) return;
        Serve(Res);
        Host.RegisterScenes();
        Host.Output = s => { lock (Log) { Log.AppendLine(s); if (s.StartsWith("[") && s.Contains("Exception")) Failure ??= s; } };
    }

    /// <summary>The server stand-in again on the same port and data, serving `res` (while null, none).</summary>
    public static void Serve(string res)
    {
        server?.Stop();
        server = res == null ? null : GameServer.Start(8988, Path.Combine(Root, "server"), res);
    }

    /// <summary>The first exception the game logged since the last Mark(): a job that logs one fails.</summary>
    static string Failure;

    static void Check() { Assert.True(Failure == null, Failure); }

    public static string Do(string command)
    {
        string printed = Host.Execute(command);
        Check();
        return printed;
    }

    public static void Mark() { lock (Log) { Log.Clear(); Failure = null; } }

    public static bool Logged(string text) { lock (Log) return Log.ToString().Contains(text); }

    /// <summary>Runs frames in real time until the condition holds or the seconds pass.</summary>
    public static bool Until(Func<bool> condition, float seconds = 20)
    {
        Stopwatch w = Stopwatch.StartNew();
        while (w.Elapsed.TotalSeconds < seconds)
        {
            Check();
            if (condition()) return true;
            EngineHost.Step();
            Thread.Sleep(10);
        }
        Check();
        return condition();
    }

    /// <summary>A map touch on the point (x, y) of the grid (cell x spans x to x + 1), once a closing dialog
    /// has let go of the map.</summary>
    public static void TouchCell(float x, float y)
    {
        Until(() => !UIDialog.DIALOG_IS_OPEN, 2);
        GameObject finger = new GameObject("finger");
        finger.transform.SetParent(Build.instance.__go_map.transform);
        finger.transform.localPosition = Util.GridPoint(x, y, 1, 1);
        Vector3 p = Host.ScreenPoint(finger);
        UnityEngine.Object.Destroy(finger);
        Do(FormattableString.Invariant($"touch {p.x} {p.y}"));
    }

    public static T Live<T>() where T : Component { return (T)Host.Live(typeof(T).FullName); }

    /// <summary>Frames until Login's menu shows.</summary>
    public static bool AtLogin() { return Until(() => Enter.instance != null && Enter.instance.__btn_quick.gameObject.activeInHierarchy); }

    /// <summary>Frames until NMain is loaded and its opening is over.</summary>
    public static bool AtFarm() { return Until(() => EngineHost.SceneName == "NMain" && Build.instance != null && Build.instance.overEnter, 40); }

    /// <summary>The game started (again): Check, Login, quick start (the saved account, else a new one), Loading,
    /// NMain with the opening over.</summary>
    public static void QuickStart()
    {
        Host.Boot("Check");
        Assert.True(AtLogin(), "Login never showed");
        Do("tap Enter.__btn_quick");
        Assert.True(AtFarm(), "NMain never opened");
    }

    /// <summary>A new player on the own farm: Check, Login, quick start (a new account), Loading, NMain
    /// with the opening over. Unless `guide`, the tutorial is marked done so every dialog opens.</summary>
    public static UserData NewPlayer(bool guide = false)
    {
        Start();
        Mark();
        Util.delCookie();
        QuickStart();
        if (!guide) UserData.instance.step = 1059;
        Mark();
        return UserData.instance;
    }
}
