/*
 * Models the media part of a WinPhone80 backup as three layers. At the top is a list of folders,
 * each identified by a path that is matched without regard to case. Each folder owns an item list,
 * and each item wraps an optional device file record (AZD). Folders are created either from a name
 * or from a path rebuilt onto one of the context's drives, and they are looked up again with OD so
 * that equal paths share one folder. Items come from a device record, or from an incoming file
 * name that is made unique within its folder; their import and export calls wrap ImportFile or
 * ExportFile in ITK commands that copy bytes between the record and the given source or target.
 * When an item list changes while its folder's FAB is Loaded, the folder's BAB is called, and
 * recovery commands call AU on folders and items.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;
using ZALRELIN.Device.WinPhone.Serialization;

namespace ZALRELIN.Device.WinPhoneBackup.MediaRecords
{
    /// <summary>
    /// Represents a collection of media folders in a WinPhone80 device.
    /// </summary>
    internal class WinPhoneMediaFolderList : DataItemList<WinPhoneMediaFolder, QDI>, RDI, System.Collections.ICollection, System.Collections.IEnumerable, HWH
    {
        /// <summary>
        /// Shared with every folder built here; its PS.VC.I drive list drives the path rebuilding
        /// in I.
        /// </summary>
        private ANL context;

        internal WinPhoneMediaFolderList(ANL context)
        {
            this.context = context;
        }

        /// <exclude />
        public QDI NHB(string name, EYH category)
        {
            // Unlike I, this adds the folder without first looking up an existing one, and the
            // name itself becomes the folder's path (LB).
            WinPhoneMediaFolder mediaFolder = new WinPhoneMediaFolder(this.context, name, category, QXH.WinPhone80);
            this.Add(mediaFolder);

            AcceptChanges();

            return mediaFolder;
        }

        /// <exclude />
        public QDI I(string fileFullPath, EYH category)
        {
            // A raw path that already matches a folder is returned as is, without being rebuilt.
            WinPhoneMediaFolder mediaFolder = OD(fileFullPath);
            if (mediaFolder == null)
            {
                // The first drive is the default target, so the drive list must hold at least one
                // entry or this index throws.
                BZD driveInfo = this.context.PS.VC.I[0];

                // A null or empty path becomes a fixed path on the first drive.
                if (string.IsNullOrEmpty(fileFullPath))
                {
                    fileFullPath = NOL.I(driveInfo.I, EOL.I(2605));
                }
                else
                {
                    // Only the file name is kept from a non-empty path; the path is rebuilt from a
                    // drive, a fixed segment and that name, so any folders in between are dropped.
                    bool idxFound = false;
                    string fileName = Path.GetFileName(fileFullPath);

                    // The prefix length comes from the first drive only; with a first-drive string
                    // of 3 characters and a 12-character path, the first 3 characters are
                    // compared, while a path of 3 characters or fewer is compared whole. Drives
                    // whose string has another length therefore never match.
                    string driveLetter = fileFullPath;
                    if (fileFullPath.Length > driveInfo.I.Length)
                    {
                        driveLetter = fileFullPath.Substring(0, driveInfo.I.Length);
                    }

                    foreach (BZD diskSpace in this.context.PS.VC.I)
                    {
                        // string.Compare here is case-sensitive, unlike the case-insensitive
                        // lookup in OD.
                        if (string.Compare(driveLetter, diskSpace.I) == 0)
                        {
                            idxFound = true;
                            break;
                        }
                    }

                    // If no drive matched, the path goes onto the first drive under segment 2957.
                    if (idxFound == false)
                    {
                        fileFullPath = ROL.I(driveInfo.I, EOL.I(2957), fileName);
                    }
                    else
                    {
                        // On a matched drive, a file name equal (case-sensitive) to string 2978
                        // goes under segment 2355, and any other name goes under 2957.
                        string my = EOL.I(2978);
                        if (string.Compare(my, fileName) == 0)
                        {
                            fileFullPath = ROL.I(driveLetter, EOL.I(2355), fileName);
                        }
                        else
                        {
                            fileFullPath = ROL.I(driveLetter, EOL.I(2957), fileName);
                        }
                    }
                }

                // The lookup is repeated after rebuilding, so different inputs that rebuild to the
                // same path share one folder.
                mediaFolder = OD(fileFullPath);
                if (mediaFolder == null)
                {
                    // A folder is created only when neither the raw path nor the rebuilt path
                    // matched one.
                    mediaFolder = new WinPhoneMediaFolder(this.context, fileFullPath, category, QXH.WinPhone80);
                    this.Add(mediaFolder);

                    AcceptChanges();
                }
            }

            return mediaFolder;
        }

        /// <summary>
        /// Gets the media folder of the camera roll, or null when there is none.
        /// </summary>
        public WinPhoneMediaFolder IBB
        {
            get
            {
                // A linear scan that returns the first Camera folder the enumeration yields; later
                // Camera folders are never returned.
                foreach (WinPhoneMediaFolder mediaFolder in this)
                {
                    if (mediaFolder.Category == EYH.Camera)
                    {
                        return mediaFolder;
                    }
                }

                return null;
            }
        }
        /// <summary>
        /// The explicit interface member forwards to the typed property.
        /// </summary>
        QDI RDI.IBB
        {
            get
            {
                return this.IBB;
            }
        }

        /// <summary>
        /// Gets the media folder of the videos, or null when there is none.
        /// </summary>
        public WinPhoneMediaFolder VideoFolder
        {
            get
            {
                // Works the same way as IBB, but for the Video category.
                foreach (WinPhoneMediaFolder mediaFolder in this)
                {
                    if (mediaFolder.Category == EYH.Video)
                    {
                        return mediaFolder;
                    }
                }

                return null;
            }
        }

        /// <exclude />
        public WinPhoneMediaFolder OD(string fileFullPath)
        {
            foreach (WinPhoneMediaFolder mediaFolder in this)
            {
                // The match ignores case and is made against the path given when the folder was
                // constructed; a null argument matches only a folder whose path is null.
                if (string.Compare(mediaFolder.LB, fileFullPath, true) == 0)
                {
                    return mediaFolder;
                }
            }

            return null;
        }

        QDI RDI.OD(string fileFullPath)
        {
            return this.OD(fileFullPath);
        }

        /// <summary>
        /// These explicit RDI members delegate straight to the base collection, without the lookups
        /// or AcceptChanges that the typed methods use.
        /// </summary>
        void RDI.Clear()
        {
            base.Clear();
        }

        bool RDI.RN(QDI item)
        {
            return base.Remove(item);
        }

        void RDI.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        QDI RDI.this[int index]
        {
            get { return base[index]; }
        }
    }

    /// <summary>
    /// A folder whose identity is its path (LB). It creates and owns its item list, and it listens
    /// to that list's changes so it can call BAB while it is Loaded.
    /// </summary>
    internal class WinPhoneMediaFolder : GTB<WinPhoneMediaFolder.FolderRecord>, QDI, CYH, AYH, IEditableTitle, IRecordTitle, IObjectIdentifiable, IDeviceItem, ISyncItem, ECI, IThumbnailSource
    {
        private WinPhoneMediaItemList items;

        private ANL context;

        /// <summary>
        /// Access flags given at construction, with ByUserRequest added on top; NHB clears that
        /// bit.
        /// </summary>
        private QXH mode;

        private string relativePath;

        private string title;

        private EYH category;

        internal WinPhoneMediaFolder(ANL context, string fileFullPath, EYH category, QXH access)
        {
            relativePath = string.Empty;
            title = string.Empty;

            this.context = context;
            relativePath = fileFullPath;
            this.category = category;
            this.items = new WinPhoneMediaItemList(this);
            // Without this subscription, adding or removing items would never reach OnListChanged.
            this.items.OHB += new MWH(OnListChanged);
            mode = access | QXH.ByUserRequest;
        }

        internal void ND(int value)
        {
        }

        /// <summary>
        /// Only Added, Removed and WholeChanged events count, and only while base FAB is Loaded;
        /// any other event type or load state is ignored.
        /// </summary>
        private void OnListChanged(object sender, NWH e)
        {
            JWH type = e.I;
            switch (type)
            {
                case JWH.Added:
                case JWH.Removed:
                case JWH.WholeChanged:
                    {
                        if (base.FAB == IWH.Loaded)
                        {
                            base.BAB();
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        internal void NHB()
        {
            // Clears only the ByUserRequest bit and leaves the access bits given at construction.
            mode &= ~QXH.ByUserRequest;
        }

        public ANL Context
        {
            get { return context; }
        }

        public EYH Category
        {
            get { return category; }
        }

        public BYH Kind
        {
            get { return BYH.WinPhone; }
        }

        public QXH OB
        {
            get { return mode; }
        }

        public WinPhoneMediaItemList HBB
        {
            get { return items; }
        }

        IAlbumPhotoCollection QDI.HBB
        {
            get { return this.items; }
        }

        object IObjectIdentifiable.TB
        {
            get { return this.TB; }
        }

        /// <summary>
        /// Always empty, so every folder reports the same identifier, and items see it through HV.
        /// </summary>
        public string TB
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Derived from the last segment of the path: "A\B\C" gives "C", and a path ending in a
        /// separator gives an empty string.
        /// </summary>
        public string Title
        {
            get
            {
                return Path.GetFileName(relativePath);
            }
            set
            {
                // The value is stored in title only when EPL.I returns true for the current and
                // new titles; the getter keeps deriving the title from the path.
                if (EPL.I(this.Title, value))
                {
                    this.title = value;
                }
            }
        }

        public string LB
        {
            get { return relativePath; }
        }

        public event SyncItemCompletedHandler ItemSyncCompleted
        {
            add
            {
            }
            remove
            {
            }
        }

        /// <summary>
        /// The command calls this as its work step. AU runs only when FAB is Recovering, and the
        /// result is true in every case.
        /// </summary>
        protected virtual bool RecoverRecord(ITK command, object state)
        {
            IWH loadState = base.FAB;
            switch (loadState)
            {
                case IWH.Recovering:
                    {
                        this.AU();
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            return true;
        }

        /// <summary>
        /// AU is called only when the sync result is Successed.
        /// </summary>
        private void OnSyncCompleted(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == IHK.Successed)
            {
                this.AU();
            }
        }

        /// <exclude />
        public IDeviceTask AB(SyncItemCompletedHandler completed, object state)
        {
            // RecoverRecord is the work step and OnSyncCompleted is the internal completion, while
            // the caller's completed handler and state are passed along; IB is called before the
            // command is returned.
            ZTB command = new ZTB(new USK(RecoverRecord), null, new ZALRELIN.Device.SyncCompletedHandler(OnSyncCompleted), state, completed, this);

            bool done = command.IB();
            return command;
        }

        #region Local Records.
        /// <exclude />
        public class FolderRecord : HTB
        {
            /// <exclude />
            public int id;

            /// <exclude />
            public string relativeFileName;

            /// <exclude />
            public EYH category;

            /// <exclude />
            public FolderRecord()
            {
            }

            /// <exclude />
            public void EB(int id, string relativeFileName, EYH category)
            {
                this.id = id;
                this.relativeFileName = relativeFileName;
                this.category = category;
            }
        }
        #endregion Local Records.
    }

    /// <summary>
    /// Represents a collection of media in a folder of WinPhone80 device.
    /// </summary>
    internal class WinPhoneMediaItemList : DataItemList<WinPhoneMediaItem, IAlbumPhoto>, IAlbumPhotoCollection, System.Collections.ICollection, System.Collections.IEnumerable, HWH
    {
        /// <summary>
        /// The parent passed to every item this list creates.
        /// </summary>
        private WinPhoneMediaFolder mediaFolder;

        public WinPhoneMediaItemList(WinPhoneMediaFolder mediaFolder)
        {
            this.mediaFolder = mediaFolder;
        }

        /// <summary>
        /// Returns the first item whose TB matches the key under POL.I after WPL.I has been applied
        /// to the key; an item without a file record has a null TB.
        /// </summary>
        public IAlbumPhoto OD(object key)
        {
            foreach (WinPhoneMediaItem mediaRecord in this)
            {
                if (POL.I(mediaRecord.TB, WPL.I(key)))
                {
                    return mediaRecord;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets whether a media item with given name exists.
        /// </summary>
        /// 
        private bool ContainsName(string name)
        {
            // Compares against KB, which is the record's name when an item has a record and the
            // stored relative name otherwise.
            foreach (WinPhoneMediaItem mediaRecord in this)
            {
                if (POL.I(mediaRecord.KB, name))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The first candidate is NOL.I(name without extension, extension). While that name is
        /// taken, format string 2358 is filled with the name, a counter and the extension, the
        /// counter running 1, 2, 3 and so on. If the base name and counters 1 and 2 are all taken,
        /// the name built with counter 3 is returned. The loop ends because the list is finite.
        /// </summary>
        private string MakeUniqueName(string name)
        {
            string folderExtension = Path.GetExtension(name);
            string folderName = Path.GetFileNameWithoutExtension(name);
            string folderFullPath = NOL.I(folderName, folderExtension);

            int suffix = 1;
            while (true)
            {
                if (ContainsName(folderFullPath) == false)
                {
                    break;
                }

                folderFullPath = string.Format(EOL.I(2358), folderName, suffix, folderExtension);
                suffix++;
            }

            return folderFullPath;
        }

        public IAlbumPhoto I(string location)
        {
            string fileName = Path.GetFileName(location);
            // The name is passed through WinPhoneDevice.VC with '_' before it is checked for
            // uniqueness.
            fileName = WinPhoneDevice.VC(fileName, '_');

            // Only an extension that matches string 2995 under POL.I gives the JNL.I flag. With no
            // record, the constructor leaves the category as Picture, so here the flag only sets
            // DeleteFlag.
            JNL dFlag = JNL.Z;

            string extension = Path.GetExtension(fileName);
            if (POL.I(extension, EOL.I(2995)))
            {
                dFlag = JNL.I;
            }

            WinPhoneMediaItem mediaRecord = new WinPhoneMediaItem(this.mediaFolder, null, dFlag);

            // The KB setter also fills in the stored extension and title from the unique name.
            mediaRecord.KB = MakeUniqueName(fileName);

            this.Add(mediaRecord);

            return mediaRecord;
        }

        /// <summary>
        /// Wraps an existing device record, which supplies the name, location and size; no unique
        /// name is made.
        /// </summary>
        public IAlbumPhoto I(AZD record, JNL flag)
        {
            WinPhoneMediaItem mediaRecord = new WinPhoneMediaItem(this.mediaFolder, record, flag);

            this.Add(mediaRecord);

            return mediaRecord;
        }

        public IAlbumPhoto I(string location, MediaType type, DateTime creationTime, DateTime modificationTime)
        {
            string fileName = Path.GetFileName(location);
            fileName = WinPhoneDevice.VC(fileName, '_');

            // Here the flag comes from the media type instead of the extension: Audio gives JNL.I,
            // and every other type gives JNL.Z.
            JNL dFlag = JNL.Z;
            if (type == MediaType.Audio)
            {
                dFlag = JNL.I;
            }
            WinPhoneMediaItem mediaRecord = new WinPhoneMediaItem(this.mediaFolder, null, dFlag);

            mediaRecord.KB = MakeUniqueName(fileName);

            this.Add(mediaRecord);

            return mediaRecord;
        }

        /// <summary>
        /// These explicit members delegate to the base collection.
        /// </summary>
        void IAlbumPhotoCollection.Clear()
        {
            base.Clear();
        }

        bool IAlbumPhotoCollection.RN(IAlbumPhoto item)
        {
            return base.Remove(item);
        }

        void IAlbumPhotoCollection.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IAlbumPhoto IAlbumPhotoCollection.this[int index]
        {
            get { return base[index]; }
        }
    }
    /// <summary>
    /// Represents a record in the media list of WinPhone80 device.
    /// </summary>
    internal class WinPhoneMediaItem : GTB<WinPhoneMediaItem.MediaItemRecord>, IAlbumPhoto, IPictureDimensions, ICategorizedMedia, IMediaCache, IMediaTypeAndSize, IEditableTitle, IRecordTitle, ITimestampedItem, IDeviceItem, ISyncItem, IThumbnailSource, IObjectIdentifiable
    {
        /// <summary>
        /// Parent folder; Context and HV are read through it.
        /// </summary>
        private WinPhoneMediaFolder mediaFolder;

        private QXH mode;

        /// <summary>
        /// Null for items created from a name; most getters then fall back to the fields stored in
        /// BT.
        /// </summary>
        private AZD fileRecord;

        private JNL deleteFlag;

        public WinPhoneMediaItem(WinPhoneMediaFolder mediaFolder, AZD fileRecord, JNL toDoFlag)
        {
            this.deleteFlag = toDoFlag;
            this.fileRecord = fileRecord;
            this.mediaFolder = mediaFolder;

            // A new BT is always created, but it is filled from the record only when one is given.
            this.BT = new WinPhoneMediaItem.MediaItemRecord();

            if (fileRecord != null)
            {
                this.BT.relativeName = ((BZD)fileRecord).BB;
                this.BT.Title = Path.GetFileNameWithoutExtension(((BZD)fileRecord).BB);

                this.BT.location = ((BZD)fileRecord).I;

                this.BT.criticalMark = this.deleteFlag;
                this.BT.category = MediaType.Picture; //Only support as photo type currently.

                // With a record, the JNL.I flag makes the category Video; any other flag keeps it
                // as Picture.
                if (this.BT.criticalMark == JNL.I)
                {
                    this.BT.category = MediaType.Video;
                }
            }
        }

        /// <summary>
        /// A stream is returned only for the Begin origin; every other origin gives null.
        /// </summary>
        public Stream EB(ZIL origin, System.IO.FileOptions options)
        {
            if (origin == ZIL.Begin)
            {
                return this.fileRecord.I(XPL.I);
            }

            return null;
        }

        #region Import.

        /// <summary>
        /// The command's work step for import. The data source is taken from state, the folder's
        /// path is resolved to a device entry, a new AZD record is built under that entry with the
        /// stored relative name, and the record writes the source stream. Failures are traced and
        /// give false, and AU runs only on success.
        /// </summary>
        private bool ImportFile(ITK command, object state)
        {
            bool respond = false;

            IDataSource di = YPL.I(state);

            // With no VC, the import returns false without touching anything.
            if (this.mediaFolder.Context.PS.VC != null)
            {
                // With an empty relative name, there is nothing to import and the result is false.
                if (BT.relativeName.Length > 0)
                {
                    // VC.Z is tried first, and VC.I is the fallback when it returns null.
                    AZD fileInfo = this.mediaFolder.Context.PS.VC.Z(this.mediaFolder.LB);
                    if (fileInfo == null)
                    {
                        fileInfo = this.mediaFolder.Context.PS.VC.I(this.mediaFolder.LB);
                    }

                    try
                    {
                        using (Stream outStream = di.QF(System.IO.FileOptions.None))
                        {
                            // fileRecord is replaced before the write, so even if the write
                            // throws, the item's getters read from the new record afterwards.
                            this.fileRecord = new AZD(((BZD)fileInfo).I, ((BZD)fileInfo), BT.relativeName, null, WYD.I);

                            respond = this.fileRecord.I(command, outStream);
                        }

                    }
                    catch (System.Exception Ex)
                    {
                        string errMsg = Ex.ToString();
                        System.Diagnostics.Trace.WriteLine(KQL.I(EOL.I(3004), errMsg, EOL.I(3055), BT.Title));
                    }
                }
            }

            if (respond)
            {
                this.AU();
            }

            return respond;
        }

        /// <exclude />
        public IDeviceTask GB(IDataSource input, ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            // The source is passed as the command's argument and reaches ImportFile as state; IB
            // is called before the command is returned.
            ITK command = new ITK(new USK(ImportFile), input, completed, state);
            bool done = command.IB();
            return command;
        }

        #endregion Import.

        #region Export.

        /// <summary>
        /// The command's work step for export: it reads the record's stream for this command and
        /// copies it to the target in chunks of 271360 * 2 = 542720 bytes until Read returns 0. A
        /// null source stream or any exception is traced and gives false.
        /// </summary>
        private bool ExportFile(ITK command, object state)
        {
            bool respond = false;

            IDataTarget output = ZPL.I(state);
            uint bufferLen = 271360;

            Stream inStream = this.fileRecord.I(command);
            if (inStream != null)
            {
                try
                {
                    using (Stream outStream = output.FF(System.IO.FileOptions.None))
                    {
                        // The read length equals the requested buffer size, so LPL.I must return
                        // at least 542720 bytes.
                        byte[] bytes = LPL.I((int)(bufferLen * 2));
                        int bytesRead;
                        do
                        {
                            bytesRead = inStream.Read(bytes, 0, (int)bufferLen * 2);
                            // The final pass writes 0 bytes, which changes nothing on the target.
                            outStream.Write(bytes, 0, bytesRead);
                        } while (bytesRead > 0);

                        outStream.Close();
                        inStream.Dispose();

                        respond = true;
                    }
                }
                catch (System.Exception Ex)
                {
                    // In the catch path the source stream is disposed here, because it is not
                    // covered by the using block.
                    if (inStream != null)
                    {
                        inStream.Dispose();
                    }

                    string errMsg = Ex.ToString();
                    System.Diagnostics.Trace.WriteLine(NOL.I(EOL.I(3080), errMsg));
                }
            }
            else
            {
                System.Diagnostics.Trace.WriteLine(EOL.I(3129));
            }

            return respond;
        }

        /// <exclude />
        public IDeviceTask FB(IDataTarget output, ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            ITK command = new ITK(new USK(ExportFile), output, completed, state);
            bool done = command.IB();
            return command;
        }

        #endregion Export.

        #region ExportThumbnail.

        /// <summary>
        /// Follows the same copy pattern as ExportFile, but the source is JQL.I and each chunk is
        /// 271360 / 2 = 135680 bytes.
        /// </summary>
        private bool ExportThumbnail(ITK command, object state)
        {
            bool respond = false;

            IDataTarget output = ZPL.I(state);
            uint bufferLen = 271360;
            Stream inStream = JQL.I;
            if (inStream != null)
            {
                try
                {
                    using (Stream outStream = output.FF(System.IO.FileOptions.None))
                    {
                        byte[] bytes = LPL.I((int)(bufferLen / 2));
                        int bytesRead;
                        do
                        {
                            bytesRead = inStream.Read(bytes, 0, (int)(bufferLen / 2));
                            outStream.Write(bytes, 0, bytesRead);
                        } while (bytesRead > 0);

                        inStream.Dispose();
                        respond = true;
                    }
                }
                catch (System.Exception Ex)
                {
                    if (inStream != null)
                    {
                        inStream.Dispose();
                    }

                    string errMsg = Ex.ToString();
                    System.Diagnostics.Trace.WriteLine(NOL.I(EOL.I(3220), errMsg));
                }
            }
            else
            {
                System.Diagnostics.Trace.WriteLine(EOL.I(3287));
            }

            return respond;
        }

        /// <exclude />
        public IDeviceTask HB(IDataTarget output, System.Drawing.Size size, ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            // Wraps ExportThumbnail in an ITK command with the target as its argument.
            ITK command = new ITK(new USK(ExportThumbnail), output, completed, state);
            bool done = command.IB();
            return command;
        }

        /// <exclude />
        public IDeviceTask IB(IDataSource input, ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            // Always throws, whatever input is passed.
            throw new NotSupportedException();
        }

        #endregion ExportThumbnail.

        #region Local Records.

        /// <exclude />
        internal void NHB()
        {
            // Clears only the ByUserRequest bit of mode.
            mode &= ~QXH.ByUserRequest;
        }

        /// <exclude />
        protected virtual bool RecoverRecord(ITK command, object state)
        {
            // Only the Recovering state does any work, calling the record's I() and then AU; the
            // result is true in every state.
            IWH loadState = base.FAB;
            switch (loadState)
            {
                case IWH.Recovering:
                    {
                        bool done = this.fileRecord.I();
                        this.AU();
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            return true;
        }

        private void OnSyncCompleted(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == IHK.Successed)
            {
                this.AU();
            }
        }

        /// <exclude />
        public IDeviceTask AB(SyncItemCompletedHandler completed, object state)
        {
            // Built the same way as the folder's AB: RecoverRecord does the work and
            // OnSyncCompleted calls AU on success.
            ZTB command = new ZTB(new USK(RecoverRecord), null, new ZALRELIN.Device.SyncCompletedHandler(OnSyncCompleted), state, completed, this);
            bool respond = command.IB();
            return command;
        }

        #endregion Local Records.

        /// <summary>
        /// Gets/Sets  MediaFile of current media item.
        /// </summary>
        /// 
        public WinPhoneMediaFolder IAB
        {
            get { return mediaFolder; }
            internal set { mediaFolder = value; }
        }

        /// <exclude />
        public BZD FileRecord
        {
            get { return fileRecord; }
        }

        public ANL Context
        {
            get
            {
                // Null when the item has no folder.
                if (this.mediaFolder != null)
                {
                    return this.mediaFolder.Context;
                }

                return null;
            }
        }

        object IObjectIdentifiable.TB
        {
            get { return this.TB; }
        }

        /// <summary>
        /// Gets the __Key for the media record, an unique id is good enough.
        /// </summary>
        /// 
        public string TB
        {
            get
            {
                // The record's AB when a record exists; otherwise null, so items created from a
                // name have no key.
                if (fileRecord != null)
                {
                    return ((BZD)fileRecord).AB;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets/Sets title of the item.
        /// </summary>
        ///
        public string Title
        {
            get
            {
                // While a record exists, the title always comes from the record's name, and a
                // value set through the setter is not shown.
                if (fileRecord != null)
                {
                    return Path.GetFileNameWithoutExtension(((BZD)fileRecord).BB);
                }

                return this.BT.Title;
            }
            set
            {
                BT.Title = value;
            }
        }

        /// <exclude />
        public string KB
        {
            get
            {
                if (fileRecord != null)
                {
                    return ((BZD)fileRecord).BB;
                }

                return this.BT.relativeName;
            }
            // Sets the name and derives the rest from it: for "a.jpg", GetExtension gives ".jpg",
            // Replace gives " jpg", and that is then trimmed at the start with the characters from
            // JPL.I(0); the title becomes "a".
            set
            {
                BT.relativeName = value;
                BT.extension = Path.GetExtension(this.BT.relativeName).Replace('.', ' ').TrimStart(JPL.I(0));
                BT.Title = Path.GetFileNameWithoutExtension(this.BT.relativeName);
            }
        }

        /// <exclude />
        public string MB
        {
            get
            {
                // The record branch is used only when the record has a non-empty name; otherwise
                // the stored extension is returned.
                if (fileRecord != null && !string.IsNullOrEmpty(((BZD)fileRecord).BB))
                {
                    return Path.GetExtension(((BZD)fileRecord).BB).Replace('.', ' ').TrimStart(JPL.I(0));
                }

                return this.BT.extension;
            }
        }

        /// <exclude />
        public string LB
        {
            get
            {
                // While a record exists, the record's location wins, and the setter changes only
                // the stored value.
                if (fileRecord != null)
                {
                    return ((BZD)fileRecord).I;
                }

                return this.BT.location;
            }
            set
            {
                BT.location = value;
            }
        }

        /// <summary>
        /// Gets size of the media item in the device.
        /// </summary>
        /// 
        public long QB
        {
            get
            {
                if (fileRecord != null)
                {
                    // Size comes from the record; an item without a record reports 0.
                    return this.fileRecord.I;
                }

                return 0;
            }
        }

        /// <exclude />
        public DateTime RB
        {
            get
            {
                return this.BT.creationTime;
            }
        }

        /// <exclude />
        public DateTime SB
        {
            get
            {
                return this.BT.modificationTime;
            }
        }

        public PhotoOrientation XN
        {
            // Always ORIENT_0, whatever the stored photOrientation holds.
            get { return PhotoOrientation.ORIENT_0; }
        }

        /// <exclude />
        public JNL DeleteFlag
        {
            get { return this.deleteFlag; }
        }

        public string HV
        {
            // The folder's TB, which WinPhoneMediaFolder always returns as empty.
            get { return this.IAB.TB; }
        }

        public PXH JB
        {
            get { return this.BT.mediaStyle; }
        }

        public MediaType PB
        {
            get { return this.BT.category; }
        }

        public string NB
        {
            get { return this.BT.album; }
        }

        /// <summary>
        /// Gets instantaneous state of the back end device.
        /// </summary>
        /// 
        public QXH OB
        {
            get { return mode; }
        }

        public MediaCategoryType RM
        {
            get
            {
                // Only Video maps to Video; Picture, Audio and every other type map to Photo.
                if (this.PB == MediaType.Video)
                {
                    return MediaCategoryType.Video;
                }
                else
                {
                    return MediaCategoryType.Photo;
                }
            }
        }

        public double ZN
        {
            get { return 0; }
        }

        public double YN
        {
            get { return 0; }
        }

        public System.Drawing.Size QM
        {
            get
            {
                // Both values stay 0, so the reported size is always 0 by 0.
                uint width = 0;
                uint height = 0;

                return new System.Drawing.Size((int)width, (int)height);
            }
        }

        #region Local Records.

        /// <summary>
        /// Backing fields for an item. For an item with a record, most getters read the record
        /// instead. Unset times default to DateTime.MinValue, the category defaults to Picture and
        /// the album to an empty string.
        /// </summary>
        public class MediaItemRecord : HTB
        {
            public int id;
            public string Title;
            public string relativeName;
            public string extension;

            public string location;

            public long fileLen;
            public DateTime creationTime;

            public JNL criticalMark;

            public DateTime modificationTime = DateTime.MinValue;

            #region MediaFile properties.

            public PhotoOrientation photOrientation = PhotoOrientation.ORIENT_90;

            public PXH mediaStyle = PXH.NONE;
            public MediaType category = MediaType.Picture;

            public string album = string.Empty;
            #endregion MediaFile properties.
        }
        #endregion Local Records.
    }
}
