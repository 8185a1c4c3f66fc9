/*
 * Photo module of a device. It keeps a PhotoFolderList of albums and a FavoriteFolders list, both
 * created with this manager as owner. Loading runs through XQ, which clears the albums and fills
 * the NHB album from the paths returned by device.VC.Z(false). Lookups then scan every album's
 * HBB. Most sync operations return null or throw. Code that shares this state locks through qm and
 * qn or through SyncRoot.
 */
namespace BlackBerryBackup10Device
{
    using BlackBerryBackupDevice;
    using BlackBerryBackupDevice.DataTypes;
    using BlackBerryBackupDevice.Types;
    using Multimedia;
    using Multimedia.Device.MTP;
    using Multimedia.Device.MTP.Types;
    using Tasks;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using ZALRELIN = Multimedia;

    internal class PhotoManager : QUB, LDI, IDeviceModule, ILoadable, IEditable, ISyncVersioned, ICommittable, TXH, IFormatSupport
    {
        private static String[] extensions;
        private TZB device;
        private PhotoFolderList albums;
        private FavoriteFolders folders;
        private int itemCounter;
        private int folderCounter;
        private String name;
        /// <summary>
        /// Per-instance filter used by LoadPictures; its seven keys are the first seven of the
        /// static extensions list.
        /// </summary>
        private List<String> pictureExtensions = new List<String>() { LFC.I(16509), LFC.I(16516), LFC.I(16525), LFC.I(16532), LFC.I(16539), LFC.I(16546), LFC.I(16553) };
        private object syncRoot = new object();

        internal PhotoManager(TZB device)
        {
            this.device = device;
            this.albums = new PhotoFolderList(this);
            this.folders = new FavoriteFolders(this);
        }

        static PhotoManager()
        {
            // Eleven keys, reported through GC as the supported formats.
            PhotoManager.extensions = new String[]
            {
                LFC.I(16509),
                LFC.I(16516),
                LFC.I(16525),
                LFC.I(16532),
                LFC.I(16539),
                LFC.I(16546),
                LFC.I(16553),
                LFC.I(16562),
                LFC.I(16569),
                LFC.I(16576),
                LFC.I(16583)
            };
        }

        /// <summary>
        /// Finalizer half of the dispose pattern: RS() runs the same path with true and suppresses
        /// this call, and RS(bool) itself does nothing.
        /// </summary>
        ~PhotoManager()
        {
            this.RS(false);
        }

        public void RS()
        {
            this.RS(true);
            System.GC.SuppressFinalize(this);
        }

        protected void RS(bool disposing)
        {
        }

        public IDeviceTask AB(ZALRELIN.Device.SyncCompletedHandler completed, Object state)
        {
            return null;
        }

        public IDeviceTask XB(ZALRELIN.Device.SyncCompletedHandler completed, Object state)
        {
            return null;
        }

        public void NHB(bool value)
        {
        }

        /// <summary>
        /// Pre-increments and returns the new value, so the first call gives 1; OHB does the same
        /// for folders. Neither takes the lock.
        /// </summary>
        public int NHB()
        {
            return this.itemCounter = this.itemCounter + 1;
        }

        public int OHB()
        {
            return this.folderCounter = this.folderCounter + 1;
        }

        public String Name
        {
            get => this.name;
            set => this.name = value;
        }

        /// <summary>
        /// Scans every album's HBB in order and returns the first photo whose NHB matches, or null;
        /// the Guid overload does the same using Equals.
        /// </summary>
        internal Photo OD(int id)
        {
            foreach (QDI album in (IEnumerable<QDI>)this.albums)
            {
                foreach (Photo picture in (IEnumerable)album.HBB)
                {
                    if (picture.NHB == id)
                    {
                        return picture;
                    }
                }
            }
            return null;
        }

        internal Photo OD(Guid id)
        {
            foreach (QDI album in (IEnumerable<QDI>)this.albums)
            {
                foreach (Photo picture in (IEnumerable)album.HBB)
                {
                    if (picture.NHB.Equals(id))
                    {
                        return picture;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// qm and qn must be paired on the same thread. Monitor is re-entrant, and Exit throws
        /// SynchronizationLockException when the calling thread does not hold the lock.
        /// </summary>
        public void qm()
        {
            Monitor.Enter(this.syncRoot);
        }

        public void qn()
        {
            Monitor.Exit(this.syncRoot);
        }

        internal TZB PS => this.device;

        public object SyncRoot => this.syncRoot;

        public PhotoFolderList MW => this.albums;

        RDI LDI.MW => this.albums;

        IFavoriteAlbumCollection TXH.TN => this.folders;

        public FavoriteFolders Folders => this.folders;

        public int VN
        {
            get
            {
                int count = 0;
                // The foreach casts each album to PhotoFolder, so any other QDI in the list throws
                // InvalidCastException.
                foreach (PhotoFolder album in (IEnumerable<QDI>)this.albums)
                {
                    count += album.HBB.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// Counts only the NHB album, and gives 0 when there is none.
        /// </summary>
        public int PHB
        {
            get
            {
                int count = 0;
                PhotoFolder album = this.albums.NHB;
                if (album != null)
                {
                    count = album.HBB.Count;
                }
                return count;
            }
        }

        public DHK BB => DHK.All;

        public String[] GC => PhotoManager.extensions;

        public IEncodeParameters HC => null;

        public WXH IC => WXH.Default;

        /// <summary>
        /// Loads only when device.VC tests true, and returns true on success. An exception is
        /// logged, followed by a warning naming the device, and the method returns false. It also
        /// returns false when VC tests false, with nothing logged.
        /// </summary>
        protected override bool XQ(ITK task, Object state)
        {
            if (this.device.VC)
            {
                try
                {
                    this.albums.ListClear();
                    this.LoadPictures();
                    return true;
                }
                catch (Exception exception)
                {
                    VPK.I(LFC.I(16427), exception);
                }
                VPK.I(NFC.I(this.device.SC.DisplayName, LFC.I(16462)), UPK.Warning);
            }
            return false;
        }

        /// <summary>
        /// The extension is stripped of dots and lower-cased before lookup, so pictureExtensions
        /// entries match only in that form. Ids count accepted files from 1: if only the second and
        /// third of three files pass, they get 1 and 2. All go into the NHB album, whose list calls
        /// AcceptChanges before AU runs. With no files, the album is left untouched.
        /// </summary>
        private void LoadPictures()
        {
            String[] files = this.device.VC.Z(false).ToArray();
            if (files.Length > 0)
            {
                PhotoFolder album = this.albums.NHB;
                int index = 0;
                foreach (String file in files)
                {
                    if (this.pictureExtensions.Contains(Path.GetExtension(file).Trim('.').ToLower()))
                    {
                        index++;
                        FileInfo info = new FileInfo(file);
                        PhotoManager.PhotoInfo picture = new PhotoManager.PhotoInfo(index, Path.GetFileNameWithoutExtension(info.Name), file, info.CreationTime, ZALRELIN.Device.MediaType.Photo, info.Length);
                        Photo item = new Photo(picture, album);
                        album.HBB.Add(item);
                    }
                }
                album.HBB.AcceptChanges();
                album.AU();
            }
        }

        public IDeviceTask AB(ZALRELIN.Device.SyncCompletedHandler completed, ZALRELIN.Device.SyncItemCompletedHandler itemCompleted, Object state)
        {
            return null;
        }

        public IDeviceTask YB(OBI item, ZALRELIN.Device.SyncCompletedHandler completed, Object state)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Immutable snapshot of one picture file, passed to the Photo constructor.
        /// </summary>
        public class PhotoInfo
        {
            private int id;
            private String title;
            private String filePath;
            private DateTime created;
            private ZALRELIN.Device.MediaType kind;
            private long length;

            public PhotoInfo(int id, String title, String filePath, DateTime created, ZALRELIN.Device.MediaType kind, long length)
            {
                this.id = id;
                this.title = title;
                this.filePath = filePath;
                this.created = created;
                this.kind = kind;
                this.length = length;
            }

            public int Id => this.id;

            public String Title => this.title;

            public String FilePath => this.filePath;

            public DateTime Created => this.created;

            public ZALRELIN.Device.MediaType Kind => this.kind;

            public long Length => this.length;
        }
    }
}
