namespace ZALRELIN.Device
{
    /// <summary>
    /// A document file of an app.
    /// </summary>
    public interface IAppDocumentFile : IFileMedia
    {
    }
}
