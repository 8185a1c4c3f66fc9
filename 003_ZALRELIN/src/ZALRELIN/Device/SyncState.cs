/*
 * Five sync states with implicit values None 0, Loading 1, Loaded 2, Saving 3 and Error 4; every
 * alias below reuses one of these numbers, and Saving has none.
 */
namespace ZALRELIN.Device
{
    public enum SyncState
    {
        /// <summary>
        /// 创建一个新实例
        /// </summary>
        None,
        /// <summary>
        /// 加载中。
        /// </summary>
        Loading,
        /// <summary>
        /// 已加载。能够 CommitChanges
        /// </summary>
        Loaded,

        /// <summary>
        /// 正在保存。
        /// </summary>
        Saving,
        
        /// <summary>
        /// 出错。
        /// </summary>
        Error,
        // Names other versions' files give the members above.
        Empty = None, Idle = None, Init = None, InitEmpty = None, Unload = None, Unloaded = None,
        /// <summary>
        /// Because aliases share values, a switch can hold only one name per state, and ToString of
        /// a shared value may print any of its names.
        /// </summary>
        NotLoad = None, NotSync = None, NoSync = None, No = None, Unknown = None, NoDone = None,
        Syncing = Loading, Doing = Loading, Working = Loading, Running = Loading, Synchronizing = Loading,
        Sync = Loading, InSync = Loading, Pending = Loading, Progressing = Loading, SyncLoading = Loading,
        Downloading = Loading,
        Synced = Loaded, Sycned = Loaded, Syncked = Loaded, Synchronized = Loaded, Success = Loaded,
        Successed = Loaded, Succeeded = Loaded, SuccessCompleted = Loaded, Completed = Loaded,
        /// <summary>
        /// IsModified also equals Loaded, the same as Clean and Unchanged.
        /// </summary>
        Complete = Loaded, CompletedOK = Loaded, OK = Loaded, Done = Loaded, Finished = Loaded, Clean = Loaded,
        IsClean = Loaded, Unchanged = Loaded, Full = Loaded, PC = Loaded, Normal = Loaded, OrigReady = Loaded,
        IsModified = Loaded, LoadCompleted = Loaded, SyncLoadCompleted = Loaded, SyncedSuccess = Loaded,
        DownloadSucceeded = Loaded,
        Failed = Error, Failure = Error, LoadFailed = Error, LoadFailure = Error, SyncFail = Error,
        SyncError = Error, SyncLoadError = Error, SynchronizingFailed = Error, CompletedWithError = Error,
        Faulted = Error, CheckingError = Error, DataError = Error, Corrupted = Error, Invalid = Error,
        /// <summary>
        /// Aborted and Cancel map to Error, so cancellation reads as the Error state.
        /// </summary>
        NotExisted = Error, Unavailable = Error, Aborted = Error, Cancel = Error,
    }
}
