using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Game log: each line goes to the console and is appended, with its time, to Log.txt in the
/// persistent data folder, which the settings page's "get log" zips.
/// </summary>
public static class LogManager
{
    private const string LogFileName = "Log.txt";

    public static void Log(string message)
    {
        Debug.Log(message);
        File.AppendAllText(Path.Combine(Application.persistentDataPath, LogFileName),
            $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {message}{Environment.NewLine}");
    }

    /// <summary>Logs the game version and the machine it runs on.</summary>
    public static void PhoneSystemInfo()
    {
        Log($"{Application.productName} {Application.version}, OS: {Environment.OSVersion}, " +
            $"CLR: {Environment.Version}, CPUs: {Environment.ProcessorCount}, " +
            $"64-bit: {Environment.Is64BitProcess}, screen: {Screen.width}x{Screen.height}");
    }
}
