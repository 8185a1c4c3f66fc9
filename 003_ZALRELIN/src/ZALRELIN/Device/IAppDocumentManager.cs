namespace ZALRELIN.Device
{
    public interface IAppDocumentManager
    {
        IAppDocumentList Apps { get; }
    }
}
