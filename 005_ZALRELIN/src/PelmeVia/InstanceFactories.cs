/*
 * Wraps the creation of native device objects, and the calls made on them, in static helpers that
 * log failures and absorb exceptions. Each Create asks MobileDeviceFactory for an instance keyed
 * by interface type and throws InvalidOperationException when none comes back. The other helpers
 * take that instance and forward one call to it. Manager and service helpers reduce the native
 * status to a bool that is true only for 0. Session helpers return the status as an int, with -1
 * standing for a caught exception. Logged messages come from ResourceStrings by byte offset.
 */
namespace PelmeVia
{
    using System;
    using Tasks;

    public static class DeviceManagerFactory
    {
        public static IDeviceManager Create()
        {
            // The as cast yields null in two cases: when the factory has no class id or its native
            // call fails, and when the returned object lacks this interface. Both end at the throw
            // below.
            IDeviceManager manager = MobileDeviceFactory.CreateInstance(typeof(IDeviceManager)) as IDeviceManager;
            if (manager == null)
            {
                Logger.Write(ResourceStrings.Get(1), LogLevel.Error);
                throw new InvalidOperationException();
            }
            return manager;
        }

        public static bool Initialize(IDeviceManager manager, string deviceId)
        {
            // Starting at -1 means a call that throws reads as failure; on a normal return the
            // native status replaces it.
            int result = -1;
            try
            {
                result = manager.Initialize(deviceId);
                // A status of -3 gets its own log line but still returns false, since only 0
                // counts as success; other nonzero codes return false without logging.
                if (result == -3)
                {
                    Logger.Write(ResourceStrings.Get(98), LogLevel.Error);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(ResourceStrings.Get(221) + ex.Message, LogLevel.Error);
                result = -1;
            }
            // For example, status 0 gives true, while 1, -3 or a thrown exception all give false.
            return result == 0;
        }

        public static bool Execute(IDeviceManager manager, string deviceId, string value)
        {
            int result = -1;
            try
            {
                result = manager.Execute(deviceId, value);
                if (result == -3)
                {
                    Logger.Write(ResourceStrings.Get(280), LogLevel.Error);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(ResourceStrings.Get(387) + ex.Message, LogLevel.Error);
                result = -1;
            }
            return result == 0;
        }

        public static bool Query(IDeviceManager manager, string deviceId, string value)
        {
            int result = -1;
            try
            {
                result = manager.Query(deviceId, value);
                if (result == -3)
                {
                    Logger.Write(ResourceStrings.Get(430), LogLevel.Error);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(ResourceStrings.Get(543) + ex.Message, LogLevel.Error);
                result = -1;
            }
            return result == 0;
        }
    }

    public static class DeviceServiceFactory
    {
        public static IDeviceService Create()
        {
            IDeviceService service = MobileDeviceFactory.CreateInstance(typeof(IDeviceService)) as IDeviceService;
            if (service == null)
            {
                Logger.Write(ResourceStrings.Get(592), LogLevel.Error);
                throw new InvalidOperationException();
            }
            return service;
        }

        public static bool Start(IDeviceService service, string deviceId)
        {
            int result = -1;
            try
            {
                // No status code gets a separate log line here; any nonzero result simply returns
                // false.
                result = service.Start(deviceId);
            }
            catch (Exception ex)
            {
                Logger.Write(ResourceStrings.Get(687) + ex.Message, LogLevel.Error);
                result = -1;
            }
            return result == 0;
        }
    }

    public static class DeviceSessionFactory
    {
        public static IDeviceSession Create()
        {
            IDeviceSession session = MobileDeviceFactory.CreateInstance(typeof(IDeviceSession)) as IDeviceSession;
            if (session == null)
            {
                Logger.Write(ResourceStrings.Get(975), LogLevel.Error);
                throw new InvalidOperationException();
            }
            return session;
        }

        /// <summary>
        /// The native status is passed back unchanged so callers can tell codes apart. A thrown
        /// call becomes -1, which looks the same as a native -1.
        /// </summary>
        public static int Open(ConnectedDevice device, IDeviceSession session, string deviceId, ISessionCallback callback)
        {
            // The initial 0 is always overwritten, either by the call's result or by -1 in the
            // catch.
            int result = 0;
            try
            {
                result = session.Open(device, deviceId, callback);
            }
            catch (Exception ex)
            {
                Logger.Write(ResourceStrings.Get(1064) + ex.Message, LogLevel.Error);
                result = -1;
            }
            return result;
        }

        public static int Close(IDeviceSession session)
        {
            int result = 0;
            try
            {
                result = session.Close();
            }
            catch (Exception ex)
            {
                Logger.Write(ResourceStrings.Get(1101) + ex.Message, LogLevel.Error);
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Returns the native result unchanged, or -1 if the call threw.
        /// </summary>
        public static int Send(ConnectedDevice device, IDeviceSession session, string command)
        {
            int result = 0;
            try
            {
                // The argument order differs from this method's own parameters: command comes
                // first, then device.
                result = session.Send(command, device);
            }
            catch (Exception ex)
            {
                Logger.Write(ResourceStrings.Get(1136) + ex.Message, LogLevel.Error);
                result = -1;
            }
            return result;
        }
    }
}
