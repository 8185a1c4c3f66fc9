namespace ZALRELIN.Device
{
    public interface IAttachment : IFileMedia, IObjectIdKeyDataItem
    {
    }
}
