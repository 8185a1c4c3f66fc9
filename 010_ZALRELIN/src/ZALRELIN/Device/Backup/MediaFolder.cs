/*
 * Folder data item tied to a directory path on the device. The named constructor derives a title
 * and a path without a leading slash from a full Unix-style name. Save starts an async task whose
 * default work creates that directory through the FileManager a subclass supplies. Record changes
 * are accepted only when that task reports success.
 */
using System;
using System.IO;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    internal abstract class MediaFolder<T> : DataItem<T>
        where T : MediaFolderRecord, new()
    {
        public MediaFolder()
            : base()
        {
            this.Record.Attributes = MediaAttributes.Normal | MediaAttributes.Readable |
                                     MediaAttributes.Writeable | MediaAttributes.DirectoryCanAdd |
                                     MediaAttributes.DirectoryCanRemove;
        }

        /// <summary>
        /// Chains to the parameterless constructor for the default attributes. TrimStart removes
        /// every leading slash, so "/a/b" and "//a/b" are both stored as "a/b". A null fullName
        /// throws.
        /// </summary>
        public MediaFolder(string fullName, MediaFolderCategory category)
            : this()
        {
            this.Record.Title = UnixPath.GetFileNameWithoutExtension(fullName);
            this.Record.Path = fullName.TrimStart('/');
            this.Record.Category = category;
        }

        protected abstract FileManager FileManager
        {
            get;
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, Object userState)
        {
            SyncItemAsyncTask task = new SyncItemAsyncTask(OnSaveWork, null,
                                                           OnSaveCompleted, userState,
                                                           completed, this);
            task.Start();

            return task;
        }

        protected virtual bool OnSaveWork(AsyncTask task, Object userState)
        {
            FileManager fileMgr = this.FileManager;
            // The directory is created from the stored relative Path, and the result of
            // CreateDirectory becomes the task's result.
            return fileMgr.CreateDirectory(this.Path);
        }

        private void OnSaveCompleted(object sender, SyncCompletedEventArgs e)
        {
            // Pending changes are kept unless the result is Successed.
            if (e.Result == SyncResult.Successed)
            {
                this.AcceptChanges();
            }
        }
        
       

        public String Path
        {
            get { return this.Record.Path; }
        }

        public String Title
        {
            get { return this.Record.Title; }
            set { this.Record.Title = value; }
        }

        public MediaFolderCategory Category
        {
            get { return this.Record.Category; }
        }

        public MediaAttributes Attributes
        {
            get { return this.Record.Attributes; }
        }
    }
}
