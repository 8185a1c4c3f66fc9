using ZALRELIN.Device;

namespace A
{
    /// <summary>
    /// ZALRELIN.Device.MultiAsyncTask under its obfuscated name: VF queues a task, IB runs the
    /// queue.
    /// </summary>
    public class RUK : MultiAsyncTask
    {
        public RUK(SyncCompletedHandler allCompleted, object userState)
            : base(allCompleted, userState)
        {
        }

        public RUK(SyncCompletedHandler allCompleted1, SyncCompletedHandler allCompleted2, SyncItemCompletedHandler itemCompleted, object userState)
            : base(allCompleted1, allCompleted2, itemCompleted, userState)
        {
        }

        public void VF(IAsyncTask task)
        {
            this.Add(task);
        }

        public bool IB()
        {
            return this.Start();
        }
    }
}
