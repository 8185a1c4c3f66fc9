namespace ZALRELIN.Device
{
    public interface IMobilePrepareSaveSync
    {
        IAsyncTask ClearAll(SyncCompletedHandler callback, object userState);
        IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState);
        IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState);
    }
}
