namespace ZALRELIN.Device
{
    public interface IObjectIdKeyDataItem
    {
        object Id { get; }
    }
}
