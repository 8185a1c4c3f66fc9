/*
 * Represents one Android application on a connected device, or an APK about to be installed, as a
 * change-tracked data item whose AppRecord is filled from an APK file, a stream or a device
 * AppNode. Installs, moves, deletes and info refreshes choose between two routes by connection
 * mode, root power and the system flag: direct helper calls over ADB, or requests and file
 * transfers sent through the owner's Session and transfer coordinator. Completion handlers clear
 * the IsMoving, IsUpdating and IsNewAdded flags, refresh the record from the device through
 * LoadAllInfo, and accept or reject changes. Install completion is published through Complete,
 * which sets isCompleted and a lazily created event that WaitCompleted waits on.
 * AppdataDirectoryList and AppdataDirectory keep an app's data folders as list items of their own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Threading;

using WS.ICSharpCode.SharpZipLib.Zip;

using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Device.Android.Protocols.Packets.AppResponse;
using ZALRELIN.Device.Android.Protocols.Packets.FileResponse;
using SyncResult = ZALRELIN.Device.SyncResult;
using SyncCompletedEventArgs = ZALRELIN.Device.SyncCompletedEventArgs;
using SyncCompletedHandler = ZALRELIN.Device.SyncCompletedHandler;


namespace ZALRELIN.Device.Android
{
    internal class AndroidAppItem : DataItem<AndroidAppItem.AppRecord>, IDeviceAppItem, IAndroidDeviceAppItem,IFileMedia
    {
        /// <summary>
        /// Field store read by every property of AndroidAppItem; it is filled from a local APK
        /// (FromFile, FromStream) or from a device AppNode (FromNode), and ToNode converts it back
        /// to a node.
        /// </summary>
        internal class AppRecord : DataRecord
        {
            public string packagename;
            public string displayname;
            public string filename;
            /// <summary>
            /// Defaults to "apk"; the stream constructor keeps this default when the file name has
            /// no extension, while FromNode always overwrites it, with an empty string when
            /// sourcedir is empty.
            /// </summary>
            public string extension = "apk";
            public byte[] iconData;
            public string sourcedir;
            public string dataPath;
            public DateTime installdate;
            public string versionname;
            public int versioncode;
            public long cachesize;
            public long datasize;
            public long size;
            /// <summary>
            /// Kept 1000 times larger than AppNode.memory: FromNode multiplies and ToNode divides,
            /// so 512 from the device is stored as 512000.
            /// </summary>
            public long memory;
            /// <summary>
            /// Application flags rebuilt from the node's integer fields in FromNode and edited only
            /// by the IsBoot setter; separate from the item's transient MediaAttributes.
            /// </summary>
            public AppAttributes attrs;
            public bool isextstorage;
            public int uid;

            /// <summary>
            /// Maps each permission string reported by the device to its localized text; rebuilt
            /// from scratch on every FromNode call.
            /// </summary>
            public Dictionary<string, string> permissions = new Dictionary<string, string>();
            /// <summary>
            /// Fully decodes an APK at path, including the icon and package size; when Decode
            /// returns false no field is touched, so earlier values stay.
            /// </summary>
            public void FromFile(string path)
            {
                ApkDecoder decoder = new ApkDecoder(path);
                if( decoder.Decode())
                {
                    this.packagename = decoder.PackageName;
                    this.displayname = decoder.GetAppName(string.Empty, string.Empty);
                    this.iconData = decoder.DefaultAppIcon;
                    this.versionname = decoder.VersionName;
                    this.versioncode = decoder.VersionCode;
                    this.size = decoder.PackageSize;
                }
            }

            /// <summary>
            /// Same as FromFile but reads the APK from a stream; a failed decode likewise leaves
            /// the record unchanged.
            /// </summary>
            public void FromStream(Stream stream)
            {
                ApkDecoder decoder = new ApkDecoder(stream);
                if (decoder.Decode())
                {
                    this.packagename = decoder.PackageName;
                    this.displayname = decoder.GetAppName(string.Empty, string.Empty);
                    this.iconData = decoder.DefaultAppIcon;
                    this.versionname = decoder.VersionName;
                    this.versioncode = decoder.VersionCode;
                    this.size = decoder.PackageSize;
                }
            }
          
            /// <summary>
            /// Overwrites the record from a device AppNode. attrs is reset to None first so flags
            /// from an earlier node never linger, then each relevant integer field adds its
            /// AppAttributes bit.
            /// </summary>
            public void FromNode(AppNode node)
            {
                this.attrs = AppAttributes.None;
                this.displayname = node.appname;
                this.packagename = node.packagename;
                // The data path is derived locally rather than sent: package a.b gives
                // /data/data/a.b.
                this.dataPath = string.Format("/data/data/{0}", node.packagename);
                if (node.icon != null)
                {
                    // A malformed base64 icon is only traced; iconData keeps its previous value
                    // and the rest of the node is still applied.
                    try
                    {
                        this.iconData = Convert.FromBase64String(node.icon);
                    }
                    catch(Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine("Decode App thumbnail error:" + ex.Message);
                    }
                }
                this.sourcedir = node.sourcedir;
                this.filename = System.IO.Path.GetFileName(node.sourcedir);
                // Path.GetExtension includes the dot, which is trimmed: /x/base.apk gives filename
                // base.apk and extension apk.
                this.extension = !string.IsNullOrEmpty(node.sourcedir) ? System.IO.Path.GetExtension(node.sourcedir).TrimStart('.') : string.Empty;
                this.versionname = node.versionname;
                this.versioncode = node.versioncode;
                this.size = node.size;
                this.cachesize = node.cachesize;
                this.datasize = node.datasize;
                this.uid = node.uid;
                this.memory = node.memory * 1000;
                // The device sends the install date as a UTC value, converted to a DateTime by
                // AndroidUtils.
                this.installdate = AndroidUtils.UTCToDateTime(node.installdate);
                // Only the package whose name equals AndroidConfiger.ANDROID_PACKAGENAME, compared
                // ignoring case, is marked Daemon.
                if (string.Equals(packagename, AndroidConfiger.ANDROID_PACKAGENAME, StringComparison.InvariantCultureIgnoreCase))
                    attrs |= AppAttributes.Daemon;
                if (node.issystem != 0)
                    attrs |= AppAttributes.System;
                if (node.isrunning != 0)
                    attrs |= AppAttributes.Running;
                // Inverted sense: the node reports whether the app can be moved, so a zero sets
                // CanntMove.
                if (node.iscanmove == 0)
                    attrs |= AppAttributes.CanntMove;
                if (node.isbootapp != 0)
                    attrs |= AppAttributes.Boot;

                this.isextstorage = (node.isextstorage != 0);

                // Cleared first so a refresh replaces the permission set instead of merging into
                // it.
                permissions.Clear();
                if (node.permissions != null)
                {
                    // The list is ';'-separated; empty pieces from leading, trailing or doubled
                    // separators are skipped, so "A;;B;" yields A and B.
                    string[] arryPermissions = node.permissions.Split(';');
                    foreach (string permission in arryPermissions)
                    {
                        if (!string.IsNullOrEmpty(permission))
                        {
                            string permissionDisplay = DORLAVIO.Localization.ML.GetText(permission);
                            try
                            {
                                // Dictionary.Add throws ArgumentException on a repeated key;
                                // catching it keeps the first entry and moves on to the next
                                // permission.
                                permissions.Add(permission, permissionDisplay);
                            }
                            catch (ArgumentException)
                            {
                                //the permission is existed.
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Builds an AppNode from the record; the icon is base64-encoded only when present, and
            /// the attribute flags, uid, filename and permissions are not copied into the node.
            /// </summary>
            public AppNode ToNode(DataItemState state)
            {
                AppNode node = new AppNode();
                node.appname = this.displayname;
                node.packagename = this.packagename;
                if (this.iconData != null)
                {
                    node.icon = Convert.ToBase64String(this.iconData);
                }
                node.sourcedir = this.sourcedir;
                node.versionname = this.versionname;
                node.versioncode = this.versioncode;
                node.size = this.size;
                node.cachesize = this.cachesize;
                node.datasize = this.datasize;
                node.installdate = AndroidUtils.DateTimeToUTC(this.installdate);
                // Reverses the scaling in FromNode: the long is cast to int and then divided, so
                // 512000 becomes 512.
                node.memory = (int)this.memory / 1000;
                node.isextstorage = this.isextstorage ? 1 : 0;
                return node;
            }
        }
        /// <summary>
        /// Creates an item for a local APK about to be installed: names and size come from the file
        /// system, installdate is the current time, and IsNewAdded marks it as not yet on the
        /// device. FileInfo.Length throws if the file does not exist. DecodePackage supplies only
        /// package name and version, so no icon is read here.
        /// </summary>
        public AndroidAppItem(AppManager owner, string path)
        {
            this.owner = owner;
            this.appdatas = new AppdataDirectoryList(this);

            Record.displayname = System.IO.Path.GetFileNameWithoutExtension(path);
            Record.filename = System.IO.Path.GetFileName(path);
            // A file with no extension leaves Extension empty here, whereas the stream constructor
            // keeps the "apk" default.
            Record.extension = System.IO.Path.GetExtension(path).TrimStart('.');
            Record.size = new FileInfo(path).Length;
            Record.installdate = DateTime.Now;
            this.attrs = MediaAttributes.IsNewAdded;
            using (ApkDecoder decoder = new ApkDecoder(path))
            {
                if (decoder.DecodePackage())
                {
                    this.Record.packagename = decoder.PackageName;
                    this.Record.versioncode = decoder.VersionCode;
                    this.Record.versionname = decoder.VersionName;
                }        
            }
        }

        /// <summary>
        /// Wraps an app reported by the device; IsNewAdded is not set, so a later delete in
        /// GetSaveTask goes through the device.
        /// </summary>
        public AndroidAppItem(AppManager owner, AppNode node)
        {
            this.owner = owner;
            this.Record.FromNode(node);
            this.appdatas = new AppdataDirectoryList(this);
        }

        /// <summary>
        /// Creates an item for an APK supplied as a stream; fileName provides the display name,
        /// file name and optional extension, and the stream length gives the size.
        /// </summary>
        public AndroidAppItem(AppManager owner, Stream stream, string fileName)
        {
            this.owner = owner;
            this.appdatas = new AppdataDirectoryList(this);

            Record.displayname = System.IO.Path.GetFileNameWithoutExtension(fileName);
            Record.filename = System.IO.Path.GetFileName(fileName);
            Record.size = stream.Length;
            Record.installdate = DateTime.Now;
            string extension = System.IO.Path.GetExtension(fileName).TrimStart('.');
            if(!string.IsNullOrEmpty(extension))
            {
                Record.extension = extension;
            }

            this.attrs = MediaAttributes.IsNewAdded;
            // The position is saved before decoding and restored after, so a later Write sends the
            // stream from where the caller left it.
            long position = stream.Position;
            using (ApkDecoder decoder = new ApkDecoder(stream))
            {
                if (decoder.DecodePackage())
                {
                    this.Record.packagename = decoder.PackageName;
                    this.Record.versioncode = decoder.VersionCode;
                    this.Record.versionname = decoder.VersionName;
                }
            }
            stream.Position = position;
        }

        #region IDeviceAppItem 成员

        IAppdataDirectoryList IDeviceAppItem.Appdatas
        {
            get { return appdatas; }
        }

        #endregion
        #region IFileMedia 成员

        public FileManager FileManager
        {
            get { return this.owner.Device.FileManager; }
        }

        #endregion

        /// <summary>
        /// Creates the ManualResetEvent on first use with double-checked locking on this, the same
        /// lock Complete takes. If Complete already ran, the new event is set at once, so a waiter
        /// that arrives late does not block.
        /// </summary>
        public WaitHandle AsyncWaitHandle
        {
            get
            {
                if (installEvent == null)
                {
                    lock(this)
                    {
                        if(installEvent == null)
                        {
                            installEvent = new ManualResetEvent(false);
                            if(isCompleted)
                            {
                                installEvent.Set();
                            }
                        }
                    }

                }
                return installEvent;
            }
        }

        #region IDeviceAppItem 成员

        public string Title
        {
            get { return Record.displayname; }
            set {  }
        }

        public string PackageName
        {
            get { return Record.packagename; }
        }

        public string DisplayName
        {
            get { return Record.displayname; }
        }

        public string FileName
        {
            get { return Record.filename; }
        }

        public string Extension
        {
            get { return Record.extension; }
        }

        public byte[] IconData
        {
            get { return Record.iconData; }
        }

        /// <summary>
        /// Android Apk的路径
        /// </summary>
        public string Path
        {
            get { return Record.sourcedir; }
        }

        /// <summary>
        /// Android中应用数据的位置
        /// </summary>
        public string DataPath
        {
            get { return Record.dataPath; }
        }

        public DateTime AddedTime
        {
            get { return Record.installdate; }
        }

        public string Version
        {
            get { return Record.versionname; }
        }

        public int VersionCode
        {
            get { return Record.versioncode; }
        }

        public long Size
        {
            get { return Record.size; }
        }

        public long CacheSize
        {
            get { return Record.cachesize; }
        }

        public long DataSize
        {
            get { return Record.datasize; }
        }

        public long Memory
        {
            get { return Record.memory; }
        }

        public int Id
        {
            get { return Record.uid; }
        }

        /// <summary>
        /// Transient operation flags (IsNewAdded, IsMoving, IsUpdating) kept on the item itself,
        /// not in the record; AppAttributes below reads the record instead.
        /// </summary>
        public MediaAttributes Attributes
        {
            get { return attrs; }
        }

        public AppAttributes AppAttributes
        {
            get { return Record.attrs; }
        }

        /// <summary>
        /// Each of these flag properties tests one bit of the record's AppAttributes.
        /// </summary>
        public bool IsSystem
        {
            get { return (this.AppAttributes & AppAttributes.System) == AppAttributes.System; }
        }

        public bool CanntMove
        {
            get { return (this.AppAttributes & AppAttributes.CanntMove) == AppAttributes.CanntMove; }
        }

        public bool IsBoot
        {
            get { return (this.AppAttributes & AppAttributes.Boot) == AppAttributes.Boot; }
            // Setting true adds Boot. Setting false rebuilds the flags from System, Daemon,
            // Running and CanntMove only, dropping Boot and any other bit; System|Boot|Running
            // becomes System|Running.
            internal set
            {
                if (value)
                {
                    Record.attrs |= AppAttributes.Boot;
                }
                else
                {
                    AppAttributes attr = AppAttributes.None;
                    if (this.IsSystem)
                        attr |= AppAttributes.System;
                    if (this.IsDaemon)
                        attr |= AppAttributes.Daemon;
                    if (this.IsRunning)
                        attr |= AppAttributes.Running;
                    if (this.CanntMove)
                        attr |= AppAttributes.CanntMove;//系统应用禁止移动。

                    Record.attrs = attr;
                }
            }
        }

        public bool IsDaemon
        {
            get { return (this.AppAttributes & AppAttributes.Daemon) == AppAttributes.Daemon; }
        }

        public bool IsRunning
        {
            get { return (this.AppAttributes & AppAttributes.Running) == AppAttributes.Running; }
        }

        #endregion

        #region IMediaItem 成员

        public MediaType MediaType
        {
            get { return MediaType.Application; }
        }

        public DateTime ModifiedTime
        {
            get { return Record.installdate; }
        }

        /// <summary>
        /// InstallMedia is derived from a bool and yields only SDCard or PhoneStorage, so this
        /// returns External or Internal; the Unknown branch covers other enum values.
        /// </summary>
        public StoreMedium StoreMedium
        {
            get 
            {
                switch(this.InstallMedia)
                {
                    case AppInstallMedia.PhoneStorage:
                        return StoreMedium.Internal;
                    case AppInstallMedia.SDCard:
                        return StoreMedium.External;
                    case AppInstallMedia.Other:
                    default:
                        return StoreMedium.Unknown;
                }    
            }
        }
        public AppInstallMedia InstallMedia
        {
            // isextstorage true means SDCard and false means PhoneStorage.
            get { return Record.isextstorage ? AppInstallMedia.SDCard : AppInstallMedia.PhoneStorage; }
            private set { Record.isextstorage = value == AppInstallMedia.SDCard; }
        }

        public string MimeType
        {
            get { return "application/vnd.android.package-archive"; }
        }

        /// <summary>
        /// Returns the record's own dictionary, which FromNode clears and refills on each refresh.
        /// </summary>
        public IDictionary<string, string> Permissions
        {
            get { return Record.permissions; }
        }
        #endregion

        #region IDeviceAppItem Members

        public AppdataDirectoryList Appdatas
        {
            get { return appdatas; }
        }

        #endregion

        /// <summary>
        /// Gives access to the device, its Session and transfer coordinator; internal so
        /// AppdataDirectoryList can reach the Session.
        /// </summary>
        internal AppManager owner;
        private MediaAttributes attrs;
        /// <summary>
        /// Local APK path kept by the ADB Write so OnADBInstallCompleted can read the package name
        /// from it.
        /// </summary>
        private string sourcePath;
        /// <summary>
        /// Remote path of the APK copied by the stream Write; DeleteCachedApp removes it and does
        /// nothing while it is null or empty.
        /// </summary>
        private string destPath;
        /// <summary>
        /// Set by Complete under lock(this) and read by AsyncWaitHandle and WaitCompleted.
        /// </summary>
        private bool isCompleted = false;
        private ManualResetEvent installEvent;
        private AppdataDirectoryList appdatas;

        /// <summary>
        /// Raised by the internal OnWiFiInstallCompleted(EventArgs) and OnWiFiUnInstallCompleted
        /// methods respectively.
        /// </summary>
        public event EventHandler WiFiInstallCompleted;

        public event EventHandler WiFiUnInstallCompleted;

        /// <summary>
        /// Moves the app between phone storage and SD card. IsMoving and IsUpdating are set first
        /// and cleared by whichever completion handler runs.
        /// </summary>
        public IAsyncTask MovePlace(AppInstallMedia destMedia, SyncCompletedHandler completed, object userState)
        {
            this.attrs |= MediaAttributes.IsMoving;
            this.attrs |= MediaAttributes.IsUpdating;

            IDaemonManager daemonManager = this.owner.Device.DaemonManager;
            // Root power requires both the device's root flag and a daemon manager that reports
            // root.
            bool hasRootPower = this.owner.Device.DeviceInfo.HasRoot && daemonManager != null && daemonManager.HasRootPower;
            // Over a non-ADB connection, with root power, or for a system app the move is
            // requested through AppOperator on the Session; only a plain ADB connection for a
            // non-system app uses AndroidAppHelper with the APK path, size and target medium.
            if (this.owner.Device.ConnectionMode != DeviceConnectionMode.ADB || hasRootPower || this.IsSystem)
            {
                IAsyncTask task = AppOperator.MovePlaceApp(this.owner.Session, this.PackageName,
                    new IQResponseEventHandler(OnWifiMovePlaceCompleted), completed, userState);
                return task;
            }
            else
            {
                return AndroidAppHelper.MoveAppPlace(this.owner.Device, this.Path, destMedia, this.Size,
                    new SyncCompletedHandler(OnADBMovePlaceCompleted), destMedia, completed, userState);
            }
        }

        /// <summary>
        /// Flags are cleared whatever the outcome; the record is refreshed only from a response
        /// carrying an item and only while the item is not detached.
        /// </summary>
        private void OnWifiMovePlaceCompleted(object sender, IQResponseEventArgs e)
        {
            this.attrs &= ~MediaAttributes.IsMoving;
            this.attrs &= ~MediaAttributes.IsUpdating;
            
            if(e.State == IQResponseType.response)
            {
                InstallAppResponse response = e.GetResponse<InstallAppResponse>();
                if (response.item != null)
                {
                    if (this.ItemState != DataItemState.Detached)
                    {
                        this.Record.FromNode(response.item);
                        if (response.item.icon != null)
                        {
                            this.Record.iconData = Convert.FromBase64String(response.item.icon);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Over ADB the helper installs straight from the local path and OnADBInstallCompleted
        /// finishes the item; other connections open the file for reading and use the stream
        /// overload, which first copies the APK to the device.
        /// </summary>
        public IAsyncTask Write(string path, AppInstallMedia appInstallMedia, bool overwrite,
                                SyncCompletedHandler completed, object userState)
        {
            if (this.owner.Device.ConnectionMode == DeviceConnectionMode.ADB)
            {
                this.attrs |= MediaAttributes.IsMoving;
                this.sourcePath = path;
                return AndroidAppHelper.InstallApp(this.owner.Device, path, appInstallMedia, overwrite,
                    new SyncCompletedHandler(OnADBInstallCompleted), null, completed, userState);
            }
            else
            {
                FileStream sourceStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                return Write(sourceStream, System.IO.Path.GetFileName(path), appInstallMedia, overwrite, completed, userState);
            }
        }

        /// <summary>
        /// Copies the APK to a cache folder on the device through the transfer coordinator;
        /// completion arrives at the private OnWiFiInstallCompleted, which finds the caller's
        /// completed handler in the item's Tag.
        /// </summary>
        public IAsyncTask Write(Stream sourceStream, string destFileName, AppInstallMedia appInstallMedia, bool overwrite,
                                SyncCompletedHandler completed, object userState)
        {
            this.attrs |= MediaAttributes.IsMoving;
            string destDir = this.GetRemoteCacheDir(this.owner.Device.IsStorageExists);
            if (!string.IsNullOrEmpty(this.PackageName))
            {
                // The remote file is named after the package while keeping the source extension:
                // package a.b with game.apk gives a.b.apk. The package matching
                // ANDROID_PACKAGENAME keeps the given name.
                if (string.Compare(this.PackageName, AndroidConfiger.ANDROID_PACKAGENAME, true) != 0)
                {
                    destFileName = this.PackageName + System.IO.Path.GetExtension(destFileName);
                }
            }
            else
            {
                // Without a package name the file becomes the hash code of the given name plus its
                // extension, so a hash of -12345 with game.apk gives -12345.apk.
                int hashcode = destFileName.GetHashCode();
                destFileName = hashcode.ToString() + System.IO.Path.GetExtension(destFileName);
            }
            
            string fullPath = AndroidUtils.PathCombile(destDir, destFileName);

            // Remembered so DeleteCachedApp can remove the copy after install or on failure.
            this.destPath = fullPath;
            SendAppTransferItem item = new SendAppTransferItem(sourceStream, fullPath,
                appInstallMedia, false, this.OnWiFiInstallCompleted, userState);
            item.Tag = completed;
            SendTransferItem task = owner.Device.TransferCoord.AddSendTask(item);
            // The transfer item itself is returned as the caller's task handle.
            return item;
        }

        /// <summary>
        /// On success the record is reloaded from the device, and this handler blocks until the
        /// reload finishes, with no timeout.
        /// </summary>
        private void OnADBMovePlaceCompleted(object sender, SyncCompletedEventArgs e)
        {
            this.attrs &= ~MediaAttributes.IsMoving;
            this.attrs &= ~MediaAttributes.IsUpdating;
            if (e.Result == SyncResult.Completed)
            {
                var sync = this.LoadAllInfo(null, null);
                sync.WaitDone();                
            }
        }

        /// <summary>
        /// The package name is read from the local APK before LoadAllInfo because LoadAllInfo
        /// queries the device by PackageName; a decode error is only traced. The reload waits up to
        /// 20 seconds, then changes are accepted. Complete runs after both success and failure, so
        /// WaitCompleted wakes either way.
        /// </summary>
        private void OnADBInstallCompleted(object sender, SyncCompletedEventArgs e)
        {
            this.attrs &= ~MediaAttributes.IsNewAdded;
            this.attrs &= ~MediaAttributes.IsMoving;

            if(e.Result == SyncResult.Completed)
            {
                //Read the packageInfo
                try
                {
                    using (ApkDecoder decoder = new ApkDecoder(this.sourcePath))
                    {
                        if (decoder.DecodePackage())
                        {
                            this.Record.packagename = decoder.PackageName;
                        }
                    }
                }
                catch(Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                }
                this.Record.installdate = DateTime.Now;

                //sync all property
                IAsyncTask syncTask = this.LoadAllInfo(null, null);
                if(syncTask != null)
                {
                    syncTask.WaitDone(20000);
                }
                this.AcceptChanges();
            }
            this.Complete();
        }

        /// <summary>
        /// Picks the SD-card install folder only when storage exists and the card has strictly more
        /// free space than internal memory; a tie or no card gives the phone folder.
        /// </summary>
        private string GetRemoteCacheDir(bool isSDCardExists)
        {
            string phoneDir = this.owner.Device.StorageInfos.IntallAPP_DeviceDataPath;
            string deviceSDDir = this.owner.Device.StorageInfos.IntallAPP_DeviceSDCardPath;
            return isSDCardExists && this.owner.Device.StorageInfos.Card.Available > this.owner.Device.StorageInfos.Memory.Available ?
                deviceSDDir : phoneDir;
        }

        internal void DeleteCachedApp()
        {
            if (!string.IsNullOrEmpty(destPath))
            {
                this.owner.Device.FileManager.Delete(destPath);                
            }
        }

        /// <summary>
        /// Transfer completion for the stream Write; sender is the SendAppTransferItem created
        /// there.
        /// </summary>
        private void OnWiFiInstallCompleted(object sender, SyncCompletedEventArgs e)
        {
            SendAppTransferItem item = (SendAppTransferItem)sender;
            this.attrs &= ~MediaAttributes.IsNewAdded;
            this.attrs &= ~MediaAttributes.IsMoving;
            if (e.Result == SyncResult.Completed)
            {
                // When the device returned the installed app's node the record takes it; otherwise
                // the sent APK is decoded locally after rewinding the source stream to its start.
                if (item.InstallResult != null && item.InstallResult.item != null)
                {
                    this.Record.FromNode(item.InstallResult.item);
                    this.AcceptChanges();
                }
                else
                {
                    //GetApk Package info
                    item.SourceStream.Position = 0;
                    using (ApkDecoder decoder = new ApkDecoder(item.SourceStream))
                    {
                        if (decoder.Decode())
                        {
                            this.Record.FromStream(item.SourceStream);
                            this.AcceptChanges();
                        }
                    }
                }
            }
            else if(e.ErrorCode != 1)//the action is not equal to "cancel".
            {
                this.RejectChanges();
                this.DeleteCachedApp();
            }
            // The caller's handler from Tag is invoked on every outcome, after the record has been
            // updated.
            SyncCompletedHandler completed = item.Tag as SyncCompletedHandler;
            if (completed != null)
            {
                completed(this, e);
            }
        }

        /// <summary>
        /// Finishes a WiFi install: accepts changes, deletes the cached APK, reloads info waiting
        /// up to 10 seconds, marks the item complete so WaitCompleted returns, then raises
        /// WiFiInstallCompleted.
        /// </summary>
        internal void OnWiFiInstallCompleted(EventArgs e)
        {
            this.AcceptChanges();
            this.DeleteCachedApp();
            IAsyncTask task = this.LoadAllInfo(null, null);
            task.WaitDone(10000);
            this.Complete();
            EventHandler handler = this.WiFiInstallCompleted;
            if(handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Accepts the item's changes, then raises WiFiUnInstallCompleted.
        /// </summary>
        internal void OnWiFiUnInstallCompleted(EventArgs e)
        {
            this.AcceptChanges();
            EventHandler handler = this.WiFiUnInstallCompleted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public IAsyncTask SetThumbnail(Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Asks the device for the icon; the handler stores the base64-decoded bytes in the record
        /// and writes them to userStream when one is given. If decoding fails, the previous
        /// iconData, if any, is what gets written. Nothing is written when the item is detached or
        /// the reply has no icon.
        /// </summary>
        public IAsyncTask GetThumbnail(Stream userStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            IQResponseEventHandler d = delegate(object sender, IQResponseEventArgs e)
            {
                if(e.State == IQResponseType.response)
                {
                    InstallAppResponse response = e.GetResponse<InstallAppResponse>();
                    if(response.item != null)
                    {
                        if(this.ItemState != DataItemState.Detached)
                        {
                            if(response.item.icon != null)
                            {
                                try
                                {
                                    Record.iconData = Convert.FromBase64String(response.item.icon);
                                }
                                catch(Exception ex)
                                {
                                    System.Diagnostics.Trace.WriteLine("Decode App thumbnail error:" + ex.Message);
                                }

                                if (userStream != null)
                                {
                                    if(Record.iconData != null)
                                    userStream.Write(Record.iconData, 0, Record.iconData.Length);
                                }
                            }
                        }
                    }
                }
            };
            IAsyncTask task = AppOperator.GetAppThumbnail(this.owner.Session, this.PackageName, d, completed, userState);
            return task;
        }

        /// <summary>
        /// Requests the app's full info by PackageName and lets OnLoadAllInfo apply the reply; the
        /// callers in this class pass no handler and wait on the returned task.
        /// </summary>
        public IAsyncTask LoadAllInfo(SyncCompletedHandler completed, object userState)
        {
            IQResponseEventHandler d1 = OnLoadAllInfo;
            return AppOperator.GetAppInfo(this.owner.Session, this.PackageName, d1, completed, userState);
        }

        /// <summary>
        /// Applies the reply through FromNode, skipping replies without an item and items already
        /// detached.
        /// </summary>
        private void OnLoadAllInfo(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                InstallAppResponse response = e.GetResponse<InstallAppResponse>();
                if (response.item != null && this.ItemState != DataItemState.Detached)
                {
                    this.Record.FromNode(response.item);
                }
            }
        }
        
        /// <summary>
        /// Only a system app sends the clear request; for any other app a DummyAsyncTask is
        /// returned and no request is made.
        /// </summary>
        public IAsyncTask ClearAppdata(SyncCompletedHandler completed, object userState)
        {
            if (this.IsSystem)
            {
                return AppOperator.ClearAppdata(this.owner.Session, this.PackageName,
                    new IQResponseEventHandler(OnClearAppdata), completed, userState);
            }
            else
            {
                DummyAsyncTask dummyTask = new DummyAsyncTask(true, completed, userState);
                return dummyTask;
            }
        }

        private void OnClearAppdata(object sender, IQResponseEventArgs e)
        {
        }

        
        /// <summary>
        /// Sends the request only for non-system apps; for a system app null is returned, so
        /// callers must handle a null task.
        /// </summary>
        public IAsyncTask ClearBoot(SyncCompletedHandler completed, object userState)
        {
            if (!this.IsSystem)
            {
                return AppOperator.ClearBoot(this.owner.Session, this.PackageName,
                    new IQResponseEventHandler(OnClearBoot), completed, userState);
            }
            return null;
        }

        private void OnClearBoot(object sender, IQResponseEventArgs e)
        {
        }


        /// <summary>
        /// Pulls the APK at Path (the record's sourcedir) from the device into destStream through
        /// the transfer coordinator.
        /// </summary>
        public IAsyncTask Read(Stream destStream, SyncCompletedHandler completed, object userState)
        {
            return owner.Device.TransferCoord.AddReceiveTask(this.Path, destStream, false, completed, userState);
        }

        /// <summary>
        /// Same as above but saves the APK to a local file at destPath.
        /// </summary>
        public IAsyncTask Read(string destPath, SyncCompletedHandler completed, object userState)
        {
            return owner.Device.TransferCoord.AddReceiveFileTask(this.Path, destPath, completed, userState);
        }

        /// <summary>
        /// Opens the APK at Path on the device through the device FileManager.
        /// </summary>
        public Stream Open(FileStreamAccess mode, FileOptions options)
        {
            return this.owner.Device.FileManager.Open(Path, mode, options);
        }

        /// <summary>
        /// Uses DisplayName as the file name, no specific install medium and overwrite set; the
        /// stream overload renames the remote file after the package when it is known.
        /// </summary>
        public IAsyncTask Write(Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            return Write(sourceStream, this.DisplayName, AppInstallMedia.None, true, completed, userState);
        }

        internal void ResetNewAdded()
        {
            this.attrs &= ~MediaAttributes.IsNewAdded;
        }

        /// <summary>
        /// Only a Deleted item yields a task; any other state returns null. An item still marked
        /// IsNewAdded was never installed, so its deletion is accepted locally and null is
        /// returned.
        /// </summary>
        public IQQueryTask GetSaveTask(SyncItemCompletedHandler itemCompleted, object userState)
        {
            switch (this.ItemState)
            {
                case DataItemState.Deleted:
                    if ((this.attrs & MediaAttributes.IsNewAdded) == MediaAttributes.IsNewAdded)
                    {
                        this.AcceptChanges();
                        break;
                    }
                    IDaemonManager manager = this.owner.Device.DaemonManager;
                    bool hasRootPower = this.owner.Device.DeviceInfo.HasRoot && manager != null && manager.HasRootPower;
                    // WiFi, root power or a system app send a Remove query over the Session and
                    // OnWifiDeleteCompleted settles the item; otherwise AppRemoveQueryTask runs an
                    // uninstall by package name and device PSN with keepData false.
                    if (this.owner.Device.ConnectionMode == DeviceConnectionMode.WIFI || hasRootPower || this.IsSystem)
                    {
                        AppInfoQuery query = new AppInfoQuery(MediaAction.Remove, this.PackageName);
                        IQPacket packet = new IQPacket(IQPacketType.set, query);
                        return new DataIQQueryTask(packet, new IQResponseEventHandler(this.OnWifiDeleteCompleted), itemCompleted, userState,
                            this, SyncItemAction.Delete);
                    }
                    else
                    {
                        return new AppRemoveQueryTask(this, PackageName, this.owner.Device.DeviceInfo.PSN, false, itemCompleted, userState);
                    }
            }
            return null;
        }

        /// <summary>
        /// A response accepts the deletion; error or cancel rolls it back unless ErrorCode is 2, in
        /// which case the Deleted state is kept. Other response types change nothing.
        /// </summary>
        private void OnWifiDeleteCompleted(object sender, IQResponseEventArgs e)
        {
            switch (e.State)
            {
                case IQResponseType.response:
                    this.AcceptChanges();
                    break;
                case IQResponseType.error:
                case IQResponseType.cancelled:
                    if (e.ErrorCode != 2)//拒绝
                    {
                        this.RejectChanges();
                    }
                    break;
            }
        }

        #region IMobileItemSync Members

        /// <summary>
        /// Starts the save task on the owner's Session and returns the query task itself, or null
        /// when there is nothing to save.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            IQQueryTask task = this.GetSaveTask(callback, userState);
            if (task != null)
            {
                IAsyncTask asyncTask = task.Start(this.owner.Session);
            }
            return task;
        }

        #endregion

        /// <summary>
        /// Marks install completion under the same lock AsyncWaitHandle uses, so an event created
        /// concurrently is either set here or created already set.
        /// </summary>
        private void Complete()
        {
            lock (this)
            {
                this.isCompleted = true;
                if (this.installEvent != null)
                {
                    this.installEvent.Set();
                }
            }
        }

        #region IAppItemEx Members

        /// <summary>
        /// Waits up to millisecondsTimeout only if not yet complete, then returns isCompleted as it
        /// stands, so a timeout yields false.
        /// </summary>
        public bool WaitCompleted(int millisecondsTimeout)
        {
            if (!isCompleted)
            {
                WaitHandle aynscEvent = this.AsyncWaitHandle;
                bool ret = aynscEvent.WaitOne(millisecondsTimeout, false);
            }

            return this.isCompleted;
        }

        #endregion
    }

    /// <summary>
    /// Holds an app's data directories; the owning app item supplies the FileManager for new
    /// entries and the Session and package name for clearing.
    /// </summary>
    internal class AppdataDirectoryList : DataItemList<AppdataDirectory, IAppdataDirectory>, IAppdataDirectoryList
    {
        private AndroidAppItem appItem;
        public AppdataDirectoryList(AndroidAppItem appItem)
        {
            this.appItem = appItem;
        }
        #region IAppdataDirectory 成员

        /// <summary>
        /// Empties the local list before sending the device request, so the list is empty whatever
        /// the request's outcome; unlike AndroidAppItem.ClearAppdata this does not check IsSystem.
        /// </summary>
        public IAsyncTask Clear(SyncCompletedHandler completed, object userState)
        {
            base.ListClear();
            return AppOperator.ClearAppdata(this.appItem.owner.Session, this.appItem.PackageName,
                new IQResponseEventHandler(OnClearAppdata), completed, userState);
        }

        private void OnClearAppdata(object sender, IQResponseEventArgs e)
        {
        }

        #endregion

        #region IDeviceAppItem 成员
        /// <summary>
        /// Creates a directory entry bound to the app item's FileManager, which is the device's,
        /// and appends it to this list.
        /// </summary>
        public IAppdataDirectory Add(string directory, StoreMedium storeMedium)
        {
            AppdataDirectory dir = new AppdataDirectory(this.appItem.FileManager, storeMedium, directory);
            this.Add(dir);
            return dir;
        }

        /// <summary>
        /// The explicit interface members forward to the base list so callers holding only the
        /// interface can index and remove.
        /// </summary>
        IAppdataDirectory IAppdataDirectoryList.this[int index]
        {
            get { return base[index]; }
        }

        bool IAppdataDirectoryList.Remove(IAppdataDirectory value)
        {
            return base.Remove(value);
        }

        void IAppdataDirectoryList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        #endregion
    }

    /// <summary>
    /// One app data folder: its storage medium and path kept in the record, plus the file manager
    /// used to reach it.
    /// </summary>
    internal class AppdataDirectory : DataItem<AppdataDirectory.AppdataDirectoryRecord>, IAppdataDirectory
    {
        internal class AppdataDirectoryRecord : DataRecord
        {
            public StoreMedium storeMedium;
            public string directory;
        }

        private IFileManager fileManager;

        internal AppdataDirectory(IFileManager fileManager, StoreMedium storeMedium, string directory)
        {
            this.fileManager = fileManager;
            this.Record.storeMedium = storeMedium;
            this.Record.directory = directory;
        }

        #region IAppdataDirectory 成员

        public IFileManager FileManager
        {
            get { return fileManager; }
        }

        public StoreMedium StoreMedium
        {
            get { return Record.storeMedium; }
        }

        public string Directory
        {
            get { return Record.directory; }
        }
        #endregion
    }
}
