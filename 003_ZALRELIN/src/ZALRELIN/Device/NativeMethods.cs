/*
 * Windows Configuration Manager device problem codes (CM_PROB_*), which DeviceNodeStatus uses as
 * its member values; internal, so visible only inside this assembly.
 */
namespace ZALRELIN.Device
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Values must stay equal to the platform's codes for DeviceNodeStatus members to match
        /// what the system reports.
        /// </summary>
        public const int CM_PROB_NOT_CONFIGURED = 1;
        public const int CM_PROB_NEED_RESTART = 14;
        public const int CM_PROB_REINSTALL = 18;
        public const int CM_PROB_WILL_BE_REMOVED = 21;
        public const int CM_PROB_DISABLED = 22;
        public const int CM_PROB_DEVICE_NOT_THERE = 24;
        public const int CM_PROB_FAILED_INSTALL = 28;
        public const int CM_PROB_DRIVER_FAILED_PRIOR_UNLOAD = 38;
        public const int CM_PROB_DRIVER_FAILED_LOAD = 39;
        public const int CM_PROB_HELD_FOR_EJECT = 47;
        public const int CM_PROB_FAILED_START = 10;
        public const int CM_PROB_WAITING_ON_DEPENDENCY = 51;
        public const int CM_PROB_UNSIGNED_DRIVER = 52;
    }
}
