/*
 * Root control for a device: status queries, loading root methods, and running or clearing root as
 * tasks.
 */
namespace ZALRELIN.Device
{
    public interface IRootManager
    {
        bool IsRooted { get; }
        
        RootStatus Status { get; }

        int MethodsCount { get; }

        RootDeviceDetail Methods { get; }

        /// <summary>
        /// Root takes a RootStatusFlags value, while Status reports the [Flags] RootStatus, which
        /// uses the same numbers.
        /// </summary>
        IAsyncTask Root(RootStatusFlags rootType, SyncCompletedHandler completed, object userState);

        IAsyncTask ClearRoot(SyncCompletedHandler completed, object userState);

        bool RootRestartResult();

        bool selectRule(string ruelPath);

        IAsyncTask LoadRootMethods(SyncCompletedHandler completed, object userState);

        IAsyncTask LoadRootStatus(SyncCompletedHandler completed, object userState);

        PublicRootStatus GetPublicRootStatus(RootEventCallback checkCallBack);

        void Reset();
    }
}
