/*
 * Adapts an uninstall run by AppUninstallTask to the IQQueryTask shape that GetSaveTask returns,
 * so deleting an app over a plain ADB connection can be started by Save like any query task. Start
 * launches the uninstall, and OnCompleted accepts the item's changes on success, maps the
 * SyncResult to an IQResponseType, then notifies the item callback and the response handler in
 * that order. Cancel rolls the item's changes back.
 */
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;

using SyncCompletedEventArgs = ZALRELIN.Device.SyncCompletedEventArgs;
using ZALRELIN.Device.Android.Protocols.Packets.AppResponse;

namespace ZALRELIN.Device.Android
{
    internal class AppRemoveQueryTask : IQQueryTask
    {
        private AndroidAppItem syncObject;
        private string pkg;
        private string deviceSN;
        private bool keepData;
        private IQResponseEventHandler handler;
        private SyncItemAction action;
        private SyncItemCompletedHandler syncCompleted;

        /// <summary>
        /// The base receives no packet or handler; the action is fixed to Delete and keepData is
        /// passed through to the uninstall.
        /// </summary>
        internal AppRemoveQueryTask(AndroidAppItem syncObject, string pkg, string deviceSN, bool keepData, SyncItemCompletedHandler completed,
            object userState)
            : base(null, null, userState)
        {
            this.pkg = pkg;
            this.deviceSN = deviceSN;
            this.keepData = keepData;
            this.syncObject = syncObject;
            this.action = SyncItemAction.Delete;
            this.syncCompleted = completed;
        }

        /// <summary>
        /// The handler is kept for OnCompleted, and the started uninstall is stored in asyncTask
        /// and returned.
        /// </summary>
        public override IAsyncTask Start(Session session, IQResponseEventHandler handler)
        {
            this.handler = handler;
            AppUninstallTask removeTask = new AppUninstallTask(null, pkg, deviceSN, keepData, OnCompleted, this.userState);
            removeTask.Start();
            asyncTask = removeTask;
            return removeTask;
        }

        /// <summary>
        /// After the base cancel, the item's pending deletion is rolled back.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();
            syncObject.RejectChanges();
        }

        /// <summary>
        /// Only Completed accepts the item's changes; Canceled, TimeOut and Failed leave it
        /// unchanged, and Failed or any unlisted result maps to error.
        /// </summary>
        private void OnCompleted(object sender, SyncCompletedEventArgs e)
        {
            IQResponseType type;
            switch (e.Result)
            {
                case ZALRELIN.Device.SyncResult.Completed:
                    syncObject.AcceptChanges();
                    type = IQResponseType.response;
                    break;
                case ZALRELIN.Device.SyncResult.Canceled:
                    type = IQResponseType.cancelled;
                    break;
                case ZALRELIN.Device.SyncResult.TimeOut:
                    type = IQResponseType.timeout;
                    break;
                case ZALRELIN.Device.SyncResult.Failed:
                default:
                    type = IQResponseType.error;
                    break;
            }

            // The item callback receives the original result and error details before the response
            // handler gets only the mapped type.
            if (syncCompleted != null)
            {
                syncCompleted(sender, new SyncItemCompletedEventArgs(userState, syncObject, e.Result, e.ErrorCode, e.ErrorText, action));
            }

            if (handler != null)
            {
                handler(sender, new IQResponseEventArgs(type, userState));
            }
        }
    }
}
