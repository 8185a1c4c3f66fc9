/*
 * One application package stored on a backup device. Its metadata (package name, display name,
 * icon, version, sizes, permissions, id) lives in an AppRecord handled by the FileMedia base, and
 * it also owns the list of its app data entries. New items are made from a full path and marked as
 * APK media, while items loaded from the apps list take a stored record. Put writes the package
 * through the device's file manager and, on success, accepts the item's changes before the caller
 * is told. Assign copies another app's metadata, turning its permission pairs into records, and
 * the Permissions getter turns those records back into a dictionary.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Backup.Serialization;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device.Backup
{
    internal class AppItem : FileMedia<AppRecord>, IDeviceAppItem, IFileMedia, IBaseMedia, IAppDataAppItem, IMobileItemSync
    {
        /// <summary>
        /// The app manager this item belongs to; the file manager is reached through its device.
        /// </summary>
        private AppManager owner;

        private AppDataItemList datas;

        /// <summary>
        /// Initilizes a new instance of the AppItem class.
        /// </summary>
        public AppItem(AppManager owner, string fullName)
            : base(fullName)
        {
            this.owner = owner;
            this.datas = new AppDataItemList(this);
            // Only this constructor sets the media type; an item rebuilt from a record keeps
            // whatever the record and base provide.
            MediaType = MediaType.Apk;
        }

        public AppItem(AppManager owner, AppRecord record)
            : base(record)
        {
            this.owner = owner;
            this.datas = new AppDataItemList(this);
            this.Record = record;
        }

        //参照DeviceBackup协议
        //该方法不需要备份数据，因此不需要先清空Appliction表
        public IAsyncTask ClearAppdata(SyncCompletedHandler completed, object userState)
        {
            // Only the in-memory data list is emptied; the returned task is a DummyAsyncTask built
            // with true.
            this.datas.Clear();
            return new DummyAsyncTask(true, completed, userState);
        }

        public IAsyncTask Put(IFileProvider source, AppInstallMedia appInstallMedia, AppInstallOptions options, SyncCompletedHandler completed, object userState)
        {
            // The size is taken from the provider's length before the transfer starts, so the
            // record holds it even if the put fails.
            Record.Size = source.Length;
            // Combined delegates run in order, so OnPutFile runs before the caller's handler and
            // the item is already accepted when the caller sees success; a null completed leaves
            // only OnPutFile.
            return this.FileManager.PutFile(this.Path, source, new SyncCompletedHandler(this.OnPutFile) + completed, userState);
        }

        private void OnPutFile(object sender, SyncCompletedEventArgs e)
        {
            if (e.IsSuccessCompleted)
            {
                // On failure the item's pending changes are kept.
                this.AcceptChanges();
            }
        }

        /// <summary>
        /// 文件管理器
        /// </summary>
        public override FileManager FileManager
        {
            get
            {
                return this.owner.Device.FileManager;
            }
        }

        public override void Assign(object source)
        {
            base.Assign(source);
            IDeviceAppItem item = source as IDeviceAppItem;
            if (item != null)
            {
                Record.Id = item.Id;
                Record.PackageName = item.PackageName;
                Record.DisplayName = item.DisplayName;
                Record.IconData = item.IconData;
                Record.Version = item.Version;
                Record.VersionCode = item.VersionCode;
                Record.CacheSize = item.CacheSize;
                Record.DataSize = item.DataSize;
                Record.Memory = item.Memory;
                // Each source pair becomes one PermissionRecord; two entries give an array of two.
                // A null Permissions dictionary on the source throws here, after the fields above
                // are already copied.
                List<PermissionRecord> perList = new List<PermissionRecord>();
                foreach (KeyValuePair<string, string> kv in item.Permissions)
                {
                    PermissionRecord perItem = new PermissionRecord { Key = kv.Key, Value = kv.Value };
                    perList.Add(perItem);
                }
                // An empty dictionary produces an empty array, not null.
                Record.Permissions = perList.ToArray();
            }
        }

        public AppManager Owner
        {
            get
            {
                return this.owner;
            }
        }

        public string PackageName
        {
            get
            {
                return Record.PackageName;
            }
            set
            {
                Record.PackageName = value;
            }
        }

        public string DisplayName
        {
            get
            {
                return Record.DisplayName;
            }
        }

        public byte[] IconData
        {
            get
            {
                return Record.IconData;
            }
        }

        public string DataPath
        {
            get
            {
                return Record.Path;
            }
        }

        public string Version
        {
            get { return Record.Version; }
        }

        public int VersionCode
        {
            get { return Record.VersionCode; }
        }

        public long CacheSize
        {
            get { return Record.CacheSize; }
        }

        public long DataSize
        {
            get { return Record.DataSize; }
        }

        public long Memory
        {
            get { return Record.Memory; }
        }

        public bool IsSystem
        {
            get { return Record.IsSystem; }
        }

        public AppAttributes AppAttributes
        {
            // Always None, whatever the record holds.
            get { return AppAttributes.None; }
        }

       public IDictionary<string, string> Permissions
        {
            get
            {
                // A new dictionary is built on each read, so changes made to it never reach the
                // record.
                Dictionary<string, string> per = new Dictionary<string, string>();

                if (Record.Permissions != null)
                {
                    foreach (PermissionRecord pers in Record.Permissions)
                    {
                        // With repeated keys the first record wins; for example (A,1) then (A,2)
                        // yields A→1. A record with a null key makes ContainsKey throw.
                        if (!per.ContainsKey(pers.Key))
                        {
                            per.Add(pers.Key, pers.Value);
                        }
                    }
                }

                return per;
            }
        }

       public bool HasAppdatas
       {
           get
           {
               // True when at least one data entry exists; AppItemList's save uses this to decide
               // whether data records are stored with the app.
               return this.datas.Count > 0;
           }
       }

        public AppDataItemList Appdatas
        {
            get
            {
                return this.datas;
            }
        }

        IAppDataItemList IAppDataAppItem.Appdatas
        {
            get
            {
                return this.datas;
            }
        }

        public event EventHandler WiFiInstallCompleted
        {
            // Handlers are accepted and discarded, so neither WiFi event ever calls a subscriber.
            add { }
            remove { }
        }

        public event EventHandler WiFiUnInstallCompleted
        {
            add { }
            remove { }
        }

        /// <summary>
        /// packageName和时序号确定一个app的时序状态
        /// </summary>
        public int Id
        {
            get { return Record.Id; }
            set { Record.Id = value; }
        }

        /// <summary>
        /// 时序增量推送时，启动器类型的应用需要标记IsBoot属性
        /// </summary>
        public bool IsBoot{ get; set; }

        #region IDocItem 成员

        string IFileMedia.FileName
        {
            get
            {
                return FileName;
            }
        }
        string IFileMedia.Path
        {
            get
            {
                return Path;
            }
        }
        string IFileMedia.Extension
        {
            get
            {
                return Extension;
            }
        }
        string IFileMedia.MimeType
        {
            get
            {
                return MimeType;
            }
        }
        StoreMedium IFileMedia.StoreMedium
        {
            get
            {
                return StoreMedium;
            }
        }
        MediaAttributes IFileMedia.Attributes
        {
            get
            {
                return Attributes;
            }
        }
        Stream IFileMedia.Open(FileStreamAccess mode, FileOptions options)
        {
            return Open(mode, options);
        }
        IAsyncTask IFileMedia.Get(IFileConsumer consumer, SyncCompletedHandler completed, object userState)
        {
            return Get(consumer, completed, userState);
        }

        IAsyncTask IFileMedia.Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return Put(source, completed, userState);
        }

        IAsyncTask IFileMedia.GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return this.GetThumbnail(storage, resolution, completed, userState);
        }

        IAsyncTask IFileMedia.SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return this.SetThumbnail(source, completed, userState);
        }

        string IBaseMedia.Title
        {
            get
            {
                return Title;
            }
            set
            {
                Title = value;
            }
        }
        MediaType IBaseMedia.MediaType
        {
            get
            {
                return MediaType;
            }
        }
        long IBaseMedia.Size
        {
            get
            {
                return Size;
            }
        }
        DateTime IBaseMedia.AddedTime
        {
            get
            {
                return AddedTime;
            }
        }
        DateTime IBaseMedia.ModifiedTime
        {
            get
            {
                return ModifiedTime;
            }
        }

        /// <summary>
        /// Forwards to the base Save that takes an item-level completion handler.
        /// </summary>
        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
        {
            return this.Save(completed, userState);
        }
        #endregion
    }
}
