using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Steamworks;
using UnityEngine;
using UnityEngine.PlayerLoop;
using Xunit;

/// <summary>
/// A fresh game for each test: its own HOME (save, settings, prefs), the stand-ins reset, the
/// scene built by GameScene. A test fails when a script threw (the engine stand-in logs every
/// script exception as "Exception: ..." on standard error).
/// </summary>
public abstract class GameTest : IDisposable
{
    private readonly TextWriter _stderr = Console.Error;
    protected readonly StringWriter Log = new StringWriter();
    protected readonly string Home;

    [DllImport("user32.dll")]
    private static extern void StandIn_Reset();

    protected GameTest()
    {
        Home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"))).FullName;
        Environment.SetEnvironmentVariable("HOME", Home);
        Console.SetError(Log);
        Start();
    }

    /// <summary>
    /// Starts the game as a new process would: same HOME, so an existing save loads; the Steam
    /// account owns the add-on given, if any.
    /// </summary>
    protected void Start(uint ownedAddOn = 0)
    {
        Player.Reset();
        SteamStandIn.Reset();
        // GardenCalculator's "offline already counted" flag is static: a new process begins with it unset.
        typeof(GardenCalculator).GetField("_hasCalculatedOfflineBefore", BindingFlags.Static | BindingFlags.NonPublic)
            .SetValue(null, false);
        if (ownedAddOn != 0) SteamStandIn.MarkAddOnOwned(ownedAddOn);
        StandIn_Reset();
        GameScene.Build();
        Player.Execute("wait 0");
    }

    /// <summary>Quits (the game saves) and starts again.</summary>
    protected void Restart()
    {
        Do("quit");
        Start();
    }

    /// <summary>The object's path from the scene root, as the typed commands take it.</summary>
    protected static string PathOf(Component part)
    {
        string path = part.name;
        for (var t = part.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
        return path;
    }

    /// <summary>Plays the typed commands in turn and returns what they printed.</summary>
    protected string Do(params string[] commands)
    {
        var printed = new System.Text.StringBuilder();
        foreach (var command in commands) printed.Append(Player.Execute(command));
        return printed.ToString();
    }

    public void Dispose()
    {
        Player.Execute("quit");
        Console.SetError(_stderr);
        Assert.DoesNotContain("Exception:", Log.ToString());
    }
}
