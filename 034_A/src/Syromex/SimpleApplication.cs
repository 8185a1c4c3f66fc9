using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Syromex
{
    /// <summary>
    /// The server process's run loop: Run blocks until Exit is called.
    /// </summary>
    public static class SimpleApplication
    {
        private static readonly ManualResetEvent exitRequested = new ManualResetEvent(false);

        public static string ExecutablePath
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                return entry.Location;
            }
        }

        public static void Run()
        {
            exitRequested.WaitOne();
        }

        public static void Exit()
        {
            exitRequested.Set();
        }
    }

    public static class MediaUtils
    {
        /// <summary>
        /// Makes the engine's libraries in the given folder loadable by adding it to PATH, once.
        /// </summary>
        public static void AppendMultimediaLibsEnvPath(string folder)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return;
            }
            string path = Environment.GetEnvironmentVariable("PATH") ?? string.Empty;
            if (Array.IndexOf(path.Split(Path.PathSeparator), folder) < 0)
            {
                Environment.SetEnvironmentVariable("PATH", path.Length == 0 ? folder : path + Path.PathSeparator + folder);
            }
        }

        /// <summary>
        /// Prepares the engine for use in this process; an empty folder means the program's own.
        /// </summary>
        public static void Init(string folder)
        {
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.GetDirectoryName(SimpleApplication.ExecutablePath);
            }
            AppendMultimediaLibsEnvPath(folder);
        }
    }
}
