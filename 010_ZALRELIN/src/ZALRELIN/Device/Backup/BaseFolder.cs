/*
 * Generic base for a folder data item whose record holds a title, a category and attribute flags.
 * The constructors seed that record, and Save starts an async task that calls OnSaveWork for the
 * actual work and OnSaveCompleted afterwards. The default OnSaveWork returns false, so any real
 * write comes from a subclass override. Record changes are accepted only when the task reports
 * success.
 */
using System;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    internal abstract class BaseFolder<T> : DataItem<T>
        where T : BaseFolderRecord, new()
    {
        public BaseFolder()
            : base()
        {
            // Every folder starts as readable and writable, with entries allowed to be added and
            // removed. The category stays Unknown unless the named constructor sets it.
            this.Record.Attributes = MediaAttributes.Normal | MediaAttributes.Readable |
                                     MediaAttributes.Writeable | MediaAttributes.DirectoryCanAdd |
                                     MediaAttributes.DirectoryCanRemove;
            this.Record.Category = MediaFolderCategory.Unknown;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the default attributes are in place before
        /// the title and category are written.
        /// </summary>
        public BaseFolder(string name, MediaFolderCategory category)
            : this()
        {
            this.Record.Title = name;
            this.Record.Category = category;
        }

        protected abstract FileManager FileManager
        {
            get;
        }

        /// <summary>
        /// The task is started before it is returned, so the caller always gets one that is already
        /// running. The completed handler and userState are handed to the task.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler completed, Object userState)
        {
            SyncItemAsyncTask task = new SyncItemAsyncTask(OnSaveWork, null,
                                                           OnSaveCompleted, userState,
                                                           completed, this);
            task.Start();

            return task;
        }

        /// <summary>
        /// Returns false unless a subclass overrides it to do the write.
        /// </summary>
        protected virtual bool OnSaveWork(AsyncTask task, Object userState)
        {
            return false;
        }

        private void OnSaveCompleted(object sender, SyncCompletedEventArgs e)
        {
            // AcceptChanges runs only on Successed, so after any other result the item keeps its
            // pending changes.
            if (e.Result == SyncResult.Successed)
            {
                this.AcceptChanges();
            }
        }
        
        /// <summary>
        /// Title writes straight into the record, while Category and Attributes can only be read
        /// here.
        /// </summary>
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
