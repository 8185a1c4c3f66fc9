/*
 * Completion callback signature shared by the asynchronous operations across these interfaces.
 */
namespace ZALRELIN.Device
{
    public delegate void SyncCompletedHandler(object sender, SyncCompletedEventArgs e);
}
