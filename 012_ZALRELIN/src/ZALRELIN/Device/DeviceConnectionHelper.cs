/*
 * Extension methods on IMobileDevice that forward to its Connection, covering connection control,
 * a service registry keyed by type and platform compatibility checks between two devices.
 */
using System;

namespace ZALRELIN.Device
{
    public static class DeviceConnectionHelper
    {
        [Obsolete]
        public static void CancelConnect(this IMobileDevice This)
        {
            This.Connection.CancelConnect();
        }

        [Obsolete]
        public static bool Eject(this IMobileDevice This, EjectDeviceOptions options)
        {
            // Blocks until the eject operation finishes and returns the result of WaitDone.
            return This.Connection.Eject(options, null, null).WaitDone();
        }

        [Obsolete]
        public static DeviceConnectPrepareStatus ConnectPrepareCheck(this IMobileDevice This)
        {
            return This.Connection.ConnectPrepareCheck();
        }

        public static T GetService<T>(this IMobileDevice This) where T : class
        {
            // The service is looked up by the requested type. A returned object of another type
            // throws InvalidCastException, while null passes through.
            return (T)This.Connection.GetService(typeof(T));
        }
        public static void AddService<T>(this IMobileDevice This, object serviceInstance) where T : class
        {
            This.Connection.AddService(typeof(T), serviceInstance);
        }
        public static void RemoveService<T>(this IMobileDevice This) where T : class
        {
            This.Connection.RemoveService(typeof(T));
        }

        public static bool IsAppCompatible(this IMobileDevice This, IMobileDevice other)
        {
            bool isAppPatible = false;
            // A null device on either side gives false.
            if (This != null && other != null)
            {
                var platform = This.DeviceInfo.OSPlatform;
                // For backup device info, the original platform is compared instead of the one
                // reported.
                var bakInfo = This.DeviceInfo as IBackupDeviceInfo;
                if (bakInfo != null)
                    platform = bakInfo.OriginalOSPlatform;

                // Example: identical platforms match, and a Virtual platform on either side
                // matches anything.
                isAppPatible = other.DeviceInfo.OSPlatform == platform || platform == MobilePlatformID.Virtual
                    || other.DeviceInfo.OSPlatform == MobilePlatformID.Virtual;
            }

            return isAppPatible;
        }

        public static bool IsAppCompatible(this IMobileDevice This, IMobileDevice other, DeviceCapacitabilities capa)
        {
            bool isAppPatible = false;
            if (This != null && other != null)
            {
                // Every flag in capa must be present on both devices. Example: with capa holding
                // two flags, a device that has only one gives a masked value unequal to capa, so
                // the result is false.
                isAppPatible = This.IsAppCompatible(other)
                    && (This.Capacitabilities & capa) == capa && (other.Capacitabilities & capa) == capa;
            }
            return isAppPatible;
        }




    }
}
