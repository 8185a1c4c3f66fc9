/*
 * Describes one app's document area in a backup: app id, app name, sandbox folder name and the
 * root path built from them, kept in an AppDocumentRecord, plus the list of its document files. An
 * item created from ids, or filled through Assign, computes its root path under the device card's
 * root in the AppDocuments folder, making up a sandbox name when none is given. An item rebuilt
 * from a stored record keeps the root path saved in that record.
 */
using System;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// Class AppDocItem.
    /// </summary>
    internal class AppDocumentItem : DeviceObject<AppDocumentRecord>, IAppDocumentItem
    {
        /// <summary>
        /// 应用文档文件夹名
        /// </summary>
        private const string appDocsFolder = "AppDocuments";

        private AppDocumentManager owner;
        private AppDocumentFileList docs;

        /// <summary>
        /// Initializes a new instance of the AppDocumentItem class.
        /// </summary>
        public AppDocumentItem(AppDocumentManager owner, AppDocumentRecord record)
            : base(record)
        {
            this.owner = owner;
            this.docs = new AppDocumentFileList(this);
        }

        /// <summary>
        /// Initializes a new instance of the AppDocumentItem class.
        /// </summary>
        public AppDocumentItem(AppDocumentManager owner, string appId, string appName, string sandboxName)
        {
            this.owner = owner;
            this.docs = new AppDocumentFileList(this);
            Record.AppId = appId;
            Record.AppName = appName;
            Record.SandBoxName = sandboxName;
            InitRootPath();
        }

        private void InitRootPath()
        {
            string dirName = this.SandBoxName;
            if (string.IsNullOrEmpty(dirName))
            {
                // A GUID in "N" format (32 hex digits, no dashes) is stored back into the record,
                // so later calls and saves reuse the same folder name.
                dirName = Record.SandBoxName = Guid.NewGuid().ToString("N");
            }

            // Combines the card root, the AppDocuments folder and the sandbox name in that order;
            // the device's card storage info must be reachable when this runs, which includes
            // construction.
            Record.RootPath = System.IO.UnixPath.Combine(this.owner.Device.StorageInfos.Card.RootPath, AppDocumentItem.appDocsFolder, dirName);
        }

        public override void Assign(object source)
        {
            base.Assign(source);
            IAppDocumentItem t = source as IAppDocumentItem;
            if (t != null)
            {
                Record.AppId = t.AppId;
                Record.AppName = t.AppName;
                // An empty incoming sandbox name keeps the current one, and InitRootPath then
                // replaces it with a new GUID if it is still empty.
                if (!string.IsNullOrEmpty(t.SandBoxName))
                {
                        Record.SandBoxName = t.SandBoxName;
                }

                // The root path is recomputed from the sandbox name rather than copied from the
                // source.
                InitRootPath();
            }
        }

        public AppDocumentManager Owner
        {
            get
            {
                return this.owner;
            }
        }

        public string AppId
        {
            get
            {
                return this.Record.AppId;
            }
        }

        public string AppName
        {
            get
            {
                return Record.AppName;
            }
        }

        public string SandBoxName
        {
            get
            {
                return Record.SandBoxName;
            }
        }

        public string RootPath
        {
            get
            {
                return Record.RootPath;
            }
        }

        IAppDocumentFileList IAppDocumentItem.Documents
        {
            get
            {
                return this.docs;
            }
        }

        /// <summary>
        /// Same instance as the interface property, typed concretely so the list loader can call
        /// ListAdd on it.
        /// </summary>
        public AppDocumentFileList Documents
        {
            get
            {
                return this.docs;
            }
        }
    }
}
