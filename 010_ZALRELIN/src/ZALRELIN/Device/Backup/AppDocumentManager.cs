/*
 * Entry point for app documents on a backup device: it owns the AppDocumentList and exposes it as
 * Apps, both through the interface and typed concretely. Loading the manager runs the list's own
 * load task inside the caller's task. The extension list holds only "*", and the capability flags
 * cover get, put, remove, directories and moves.
 */
using ZALRELIN.Device.Base;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    internal class AppDocumentManager : BaseMobileReadSync, IAppDocumentManager
    {
        private BackupDevice device;
        private AppDocumentList documents;

        /// <summary>
        /// Initializes a new instance of the AppDocumentManager class.
        /// </summary>
        public AppDocumentManager(BackupDevice device)
        {
            this.device = device;
            this.documents = new AppDocumentList(this);
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // The cast reaches GetLoadTask on the base list type; no callback or state is passed
            // because completion is reported through the outer task.
            AsyncTask t = ((ReadSyncDataItemList<AppDocumentItem, IAppDocumentItem>)this.documents).GetLoadTask(null, null);
            // The outer load's result is whatever ExecuteTask returns for the list load.
            return task.ExecuteTask(t, 1d);
        }

        public BackupDevice Device
        {
            get
            {
                return this.device;
            }
        }

        IAppDocumentList IAppDocumentManager.Apps
        {
            get
            {
                return this.documents;
            }
        }

        public AppDocumentList Apps
        {
            get
            {
                return this.documents;
            }
        }

        private static string[] supportFileExtensions = new string[] { "*" };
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
