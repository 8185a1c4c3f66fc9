namespace ZALRELIN.Device
{
    public interface IMobileStatistics
    {
        IAsyncTask LoadStat(SyncCompletedHandler completed, object userState);
        IStatItem StatItem { get; }
    }
}
