namespace ZALRELIN.Device
{
    public interface IMobileResManager
    {
        IAsyncTask ClearAll(SyncCompletedHandler callback, object userState);
    }
}
