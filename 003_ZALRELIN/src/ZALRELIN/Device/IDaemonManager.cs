namespace ZALRELIN.Device
{
    public interface IDaemonManager
    {
    }
}
