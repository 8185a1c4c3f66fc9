/*
 * Holds every app's document item and stores the whole set as one property list,
 * AppDocuments.list, through the device's file manager. Saving accepts pending changes, gathers
 * the item records and gives each one its document records before writing. Loading clears the list
 * and rebuilds items and their documents from the stored records, accepting each right after it is
 * added. Add, Find and the explicit interface members act only on the in-memory list.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    internal class AppDocumentList : ReadWriteSyncItemList<AppDocumentItem, IAppDocumentItem>, IAppDocumentList
    {
        private const string AppDocsListName = "AppDocuments.list";

        private AppDocumentManager owner;

        /// <summary>
        /// Initializes a new instance of the AppDocList class.
        /// </summary>
        public AppDocumentList(AppDocumentManager owner)
        {
            this.owner = owner;
        }

        protected override bool OnSave(AsyncTask task, object userState)
        {
            AppDocumentContent content = new AppDocumentContent();

            // Changes are accepted on the list before its records are read, and each item does the
            // same for its documents before their records are attached.
            this.AcceptChanges();
            content.Apps = this.GetRecords<AppDocumentRecord>();
            foreach (AppDocumentItem os in this)
            {
                AppDocumentRecord v = os.Record;
                os.AcceptChanges();
                // Document records are attached to each app record, so each app carries its
                // documents when the content is written.
                v.Documents = os.Documents.GetRecords<AppDocumentFileRecord>();
            }

            owner.Device.FileManager.SavePList(AppDocumentList.AppDocsListName, content);
            // The list is marked synced only after SavePList returns.
            syncState = Device.SyncState.Sycned;
            return true;
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // The current items are dropped first, so a load replaces the list rather than merging
            // into it.
            ListClear();
            AppDocumentContent content = owner.Device.FileManager.LoadPList<AppDocumentContent>(AppDocumentList.AppDocsListName);
            // A missing file or empty content leaves the list empty and still reports success.
            if (content != null && content.Apps != null)
            {
                foreach (AppDocumentRecord apps in content.Apps)
                {
                    AppDocumentItem os = new AppDocumentItem(owner, apps);
                    ListAdd(os);
                    // Each item, and below each file, is accepted right after ListAdd, so freshly
                    // loaded entries start with no pending changes.
                    os.AcceptChanges();
                    if (apps.Documents != null)
                    {
                        foreach (AppDocumentFileRecord doc in apps.Documents)
                        {
                            AppDocumentFile file = new AppDocumentFile(os, doc);
                            os.Documents.ListAdd(file);
                            file.AcceptChanges();
                        }
                    }
                }
            }
            return true;
        }
        #region IAppDocumentList 成员

        public IAppDocumentItem Add(string appId, string appName, string sandboxName)
        {
            AppDocumentItem os = new AppDocumentItem(owner, appId, appName, sandboxName);
            base.Add(os);
            return os;
        }

        public IAppDocumentItem Find(string appId)
        {
            foreach (AppDocumentItem os in this)
            {
                // Ordinal comparison; the first app with this id wins, and null is returned when
                // there is none.
                if (os.AppId == appId)
                {
                    return os;
                }
            }
            return null;
        }

        bool IAppDocumentList.Contains(IAppDocumentItem value)
        {
            return base.Contains(value);
        }

        void IAppDocumentList.Clear()
        {
            base.Clear();
        }

        bool IAppDocumentList.Remove(IAppDocumentItem value)
        {
            return base.Remove(value);
        }

        void IAppDocumentList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IAppDocumentItem IAppDocumentList.this[int index]
        {
            get
            {
                return this[index];
            }
        }
        #endregion
    }
}
