using System.Reflection;

namespace Syromex.Forms
{
    /// <summary>
    /// The running program as the driver and connection code sees it.
    /// </summary>
    public static class SimpleApplication
    {
        /// <summary>
        /// The path of the program's executable.
        /// </summary>
        public static string ExecutablePath
        {
            get { return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location; }
        }
    }
}
