namespace ZALRELIN.Device
{
    public interface INoteAttachment : IFileMedia
    {

    }
}
