using System;
using System.IO;
using UnityEngine;

namespace Z.Lib
{
    /// <summary>
    /// Keeps the game to one running copy per user: Init takes an OS lock on a file in the
    /// persistent data folder (released by Release or when the process ends). When another running
    /// copy holds it, this start is refused: it logs why and the process exits at once, before it
    /// loads or writes the save.
    /// </summary>
    public static class SingleInstanceManager
    {
        private const string LockFileName = "SingleInstance.lock";
        private static FileStream _lockStream;

        public static void Init()
        {
            if (_lockStream != null) return;
            var stream = new FileStream(Path.Combine(Application.persistentDataPath, LockFileName),
                FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            try
            {
                stream.Lock(0, 1);
            }
            catch (IOException)
            {
                stream.Dispose();
                Debug.LogError("Another instance of the game is already running; this one quits.");
                Environment.Exit(0);
            }

            _lockStream = stream;
        }

        public static void Release()
        {
            if (_lockStream == null) return;
            _lockStream.Unlock(0, 1);
            _lockStream.Dispose();
            _lockStream = null;
        }
    }
}
