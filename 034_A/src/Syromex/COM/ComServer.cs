using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Syromex.COM
{
    /// <summary>
    /// A COM class this process serves. Each instance counts on ComServer until it is disposed.
    /// </summary>
    public abstract class ComObject : DisposableObject
    {
        protected ComRegistrationConnectionType connectionType;
        private int released;

        protected ComObject()
        {
            ComServer.AddRef();
        }

        protected override void Dispose(bool disposing)
        {
            if (Interlocked.Exchange(ref this.released, 1) == 0)
            {
                ComServer.Release();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Registers the class factory of a type with COM for out-of-process clients, under the
        /// type's class id; the registration lasts as long as the process.
        /// </summary>
        protected static bool RegisterClassFactoryByType(Type type, RegistrationConnectionType connectionType)
        {
            new RegistrationServices().RegisterTypeForComClients(type, RegistrationClassContext.LocalServer, connectionType);
            return true;
        }
    }

    /// <summary>
    /// Counts the live objects of the COM server; once it serves, the release of the last one
    /// raises LastRelease.
    /// </summary>
    public static class ComServer
    {
        private static int refCount;
        private static bool serving;

        public static event EventHandler LastRelease;

        public static int RefCount
        {
            get { return refCount; }
        }

        public static void Initialize()
        {
            serving = true;
        }

        internal static void AddRef()
        {
            Interlocked.Increment(ref refCount);
        }

        internal static void Release()
        {
            if (Interlocked.Decrement(ref refCount) == 0 && serving)
            {
                EventHandler handler = LastRelease;
                if (handler != null)
                {
                    handler(null, EventArgs.Empty);
                }
            }
        }
    }

    public enum COMReturnCode : uint
    {
        S_OK = 0,
        S_FALSE = 1,
    }
}
