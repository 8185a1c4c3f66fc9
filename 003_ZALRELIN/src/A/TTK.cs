using ZALRELIN.Device;

namespace A
{
    /// <summary>
    /// ZALRELIN.Device.DummyAsyncTask under its obfuscated name: a task that is done at once with
    /// the given result.
    /// </summary>
    public class TTK : DummyAsyncTask
    {
        public TTK(bool result, SyncCompletedHandler completed, object userState)
            : base(result, completed, userState)
        {
        }

        public TTK(bool result, SyncItemCompletedHandler completed, object userState)
            : base(result, completed, userState)
        {
        }
    }
}
