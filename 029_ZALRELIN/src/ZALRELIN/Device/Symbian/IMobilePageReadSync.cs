namespace ZALRELIN.Device
{
    /// <summary>
    /// Content that loads in pages: pageCompleted is raised after each page of pageSize items.
    /// </summary>
    internal interface IMobilePageReadSync
    {
        IAsyncTask Load(int pageSize, SyncPageReadHandler pageCompleted, SyncCompletedHandler completed, object userState);
    }
}
