/*
 * Manages the app list of a backup device and readies it for saving according to the purpose
 * given. A dummy backup needs nothing, a full save loads the list from Apps.list unless it is
 * already marked synced, and an update empties the list in memory, marks it synced and raises its
 * version. Except for that full load, which returns the list's own load task, results are
 * DummyAsyncTask objects built with true and the caller's callback.
 */
using System;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    internal class AppManager : IAppManager
    {
        private BackupDevice device;
        private AppItemList appItemList;

        public AppManager(BackupDevice device)
        {
            this.device = device;
            this.appItemList = new AppItemList(this);
        }

        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            // ListClear drops the items directly, then the state is set to synced and the version
            // raised.
            this.appItemList.ListClear();
            this.appItemList.SyncState = SyncState.Sycned;
            this.appItemList.IncVersion();
            return new DummyAsyncTask(true, callback, userState);
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            switch (purpose)
            {
                case PurposeOfPrepareSave.DummyBackup:
                    return new DummyAsyncTask(true, completed, userState);
                case PurposeOfPrepareSave.Full:
                    // A list already marked synced, such as after ClearAll or a save, is not read
                    // again.
                    if (this.appItemList.SyncState == SyncState.Sycned)
                    {
                        return new DummyAsyncTask(true, completed, userState);
                    }
                    return this.appItemList.Load(completed, userState);
                case PurposeOfPrepareSave.Update:
                    return ClearAll(completed, userState);
                default:
                    // Any other purpose value throws, naming "Purpose" as the argument.
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }

        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            // No task is returned for any purpose.
            return null;
        }

        public BackupDevice Device
        {
            get
            {
                return this.device;
            }
        }

        public IAppItemList Applications
        {
            get
            {
                return this.appItemList;
            }
        }

        public bool IsAllowUnMarketInstall
        {
            get
            {
                // Always true, whatever the device.
                return true;
            }
        }

        private static readonly string[] supportFileExtensions = new string[] { "*", "ipa", "apk" };
        //packageName作为备份文件名，支持所有文件类型
        public string[] SupportFileExtensions
        {
            get
            {
                return supportFileExtensions;
            }
        }

        public IEncodeParams EncodeParams
        {
            get { return null; }
        }

        public MediaCapacitability Capacitabilities
        {
            get
            {
                return MediaCapacitability.Get | MediaCapacitability.Put | MediaCapacitability.RemoveItem | MediaCapacitability.Dir | MediaCapacitability.MoveFile;
            }
        }
    }
}
