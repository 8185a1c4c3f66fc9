namespace ZALRELIN.Device
{
    public interface IDataStatistics
    {
    }
}
