namespace ZALRELIN.Device
{
    public interface IVoicemailManager
    {
    }
}
