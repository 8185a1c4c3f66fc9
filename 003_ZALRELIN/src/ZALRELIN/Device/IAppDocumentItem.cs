namespace ZALRELIN.Device
{
    /// <summary>
    /// The documents of one app.
    /// </summary>
    public interface IAppDocumentItem
    {
        string AppId { get; }

        string AppName { get; }

        string SandBoxName { get; }
        IAppDocumentFileList Documents { get; }
    }
}
