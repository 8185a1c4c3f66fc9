using System.Runtime.InteropServices;

namespace ZALRELIN.Extensions
{
    public static class SafeHandleExtensions
    {
        /// <summary>
        /// True for a handle that is there, not closed and not one of the invalid values.
        /// </summary>
        public static bool IsValid(this SafeHandle handle)
        {
            return handle != null && !handle.IsClosed && !handle.IsInvalid;
        }

        /// <summary>
        /// Closes the handle unless it is missing or already closed.
        /// </summary>
        public static void SafeClose(this SafeHandle handle)
        {
            if (handle != null && !handle.IsClosed)
            {
                handle.Close();
            }
        }
    }
}
