namespace ZALRELIN.Device
{
    /// <summary>
    /// A task with no work of its own: it completes when another party calls FireCompleted, and
    /// whoever waits on it waits for that.
    /// </summary>
    public class WaitAsyncTask : BaseAsyncTask
    {
    }
}
