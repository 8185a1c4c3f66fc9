namespace ZALRELIN.Device
{
    public interface IAppManager
    {
        bool IsAllowUnMarketInstall { get; }
        IAppItemList Applications { get; }
    }
}
