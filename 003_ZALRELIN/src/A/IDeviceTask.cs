namespace A
{
    /// <summary>
    /// The handle of an asynchronous task as the obfuscated interfaces hand it out: the same
    /// task as ZALRELIN.Device.IAsyncTask, under the short names its callers use.
    /// </summary>
    public interface IDeviceTask : ZALRELIN.Device.IAsyncTask2
    {
        /// <summary>True when a cancel was requested.</summary>
        bool RB { get; }

        /// <summary>Requests the task to cancel.</summary>
        void AB();

        /// <summary>Waits until the task is done.</summary>
        bool BE();

        bool BE(int millisecondsTimeout);
    }
}
