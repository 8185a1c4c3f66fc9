namespace ZALRELIN.Device
{
    public interface IAppManager
    {
        bool IsAllowUnMarketInstall { get; }
    }
}
