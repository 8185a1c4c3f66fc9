/*
 * Holds the item lists behind favorite albums and the photo folder list of a PhotoManager.
 * FavoriteItems joins media ids to an album and looks up and removes entries by each entry's own
 * UniqueId. When membership changes while the parent folder is Synced, it tells that folder
 * through BAB. FavoriteItem is one such join, keyed by UniqueId and carrying a media id, an album
 * id and an order. PhotoFolderList finds folders by category or title, and creates a Pictures
 * folder named "camera roll" whenever one is asked for and none exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using ZALRELIN.Device;

using BlackBerryBackupDevice;
using BlackBerryBackupDevice.GKB;

namespace BlackBerryBackup10Device
{
    internal class FavoriteItems : DataItemList<FavoriteItem, JCI>, ICI, ICollection, IEnumerable
    {
        private FavoriteFolder mParent;

        internal FavoriteItems(FavoriteFolder aParent)
        {
            mParent = aParent;
        }

        /// <summary>
        /// Runs the base handling first. Then, for Add, Remove and Reset, it calls BAB on the
        /// parent only when the parent's FAB is Synced; other change kinds, and changes made while
        /// not Synced, do nothing more.
        /// </summary>
        protected override void OL(NWH aChange)
        {
            base.OL(aChange);

            JWH action = aChange.I;
            switch (action)
            {
                case JWH.Add:
                case JWH.Remove:
                case JWH.Reset:
                    if (mParent.FAB == IWH.Synced)
                        mParent.BAB();
                    break;
                default:
                    break;
            }
        }

        JCI ICI.I(object aMediaId, object aAlbumId)
        {
            return I((Guid)aMediaId, (Guid)aAlbumId);
        }

        public FavoriteItem I(Guid aMediaId, Guid aAlbumId)
        {
            // Each new join gets a fresh UniqueId, order 0 and the saved-on-device flag set to
            // true, and is appended to the end of the list.
            var join = new FavoriteItem(mParent, aMediaId, aAlbumId, true);
            Add(join);
            return join;
        }

        JCI ICI.QL(object aId)
        {
            return QL((Guid)aId);
        }
        /// <summary>
        /// Linear search by the join's own UniqueId, not its media id; returns the first match or
        /// null.
        /// </summary>
        public JCI QL(Guid aId)
        {
            FavoriteItem item;
            foreach (JCI join in this)
            {
                item = (FavoriteItem)join;
                if (item.TB == aId)
                {
                    return item;
                }
            }
            return null;
        }

        bool ICI.SL(object aId)
        {
            return SL((Guid)aId);
        }
        public bool SL(Guid aId)
        {
            // Walks backwards and removes only the first match found from the end, so earlier
            // entries with the same id stay in the list. Returns false when no entry matches.
            for (int i = Count - 1; i >= 0; i--)
            {
                FavoriteItem join = this[i];
                if (join.TB == aId)
                {
                    RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// IndexerName renames the compiled indexer property to SN. This indexer hides the base one
        /// and casts each element to FavoriteItem.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("SN")]
        public new FavoriteItem this[int index]
        {
            get { return (FavoriteItem)base[index]; }
            set { base[index] = value; }
        }

        bool ICI.QN(JCI aItem)
        {
            return base.Contains(aItem);
        }

        void ICI.Clear()
        {
            base.Clear();
        }

        bool ICI.RN(JCI aItem)
        {
            return base.Remove(aItem);
        }

        void ICI.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        JCI ICI.this[int index]
        {
            get { return base[index]; }
        }
    }
    internal class FavoriteItem : GTB<FavoriteItem.ItemRecord>, JCI, IObjectIdentifiable, IDeviceItem, ISyncItem
    {
        /// <summary>
        /// The owning FavoriteFolder, which every constructor sets.
        /// </summary>
        private FavoriteFolder mPackage;

        private CYH mFolder;
        private ICategorizedMedia mMedia;

        private bool mIsSavedOnDevice;

        /// <summary>
        /// Adopts a stored record and overwrites only its MediaId; UniqueId, AlbumId and Order come
        /// from the record.
        /// </summary>
        public FavoriteItem(FavoriteFolder aPackage, Guid aMediaId, FavoriteItem.ItemRecord aData)
            : base(aData)
        {
            mPackage = aPackage;

            BT.MediaId = aMediaId;
        }

        /// <summary>
        /// Builds a fresh record with a new UniqueId, so two joins for the same media and album are
        /// still distinct entries.
        /// </summary>
        public FavoriteItem(FavoriteFolder aPackage, Guid aMediaId, Guid aAlbumId, int aOrder, bool aIsSavedOnDevice)
        {
            mPackage = aPackage;
            mIsSavedOnDevice = aIsSavedOnDevice;
            BT.UniqueId = Guid.NewGuid();
            BT.MediaId = aMediaId;
            BT.AlbumId = aAlbumId;
            BT.Order = aOrder;
        }

        public FavoriteItem(FavoriteFolder aPackage, Guid aMediaId, Guid aAlbumId, bool aIsSavedOnDevice) : this(aPackage, aMediaId, aAlbumId, 0, aIsSavedOnDevice) { }

        /// <summary>
        /// Unsupported.
        /// </summary>
        public IDeviceTask AB(SyncItemCompletedHandler aComplete, object aUserState)
        {
            return null;
        }

        /// <summary>
        /// UniqueId, the key FavoriteItems uses to find and remove this join.
        /// </summary>
        public Guid TB { get { return BT.UniqueId; } }

        public Guid KL { get { return BT.AlbumId; } }

        object IObjectIdentifiable.TB { get { return BT.UniqueId; } }

        object JCI.HV { get { return BT.MediaId; } }
        public Guid HV { get { return BT.MediaId; } }

        object JCI.KL { get { return BT.AlbumId; } }

        /// <summary>
        /// Gets the order.
        /// </summary>
        public int Order
        {
            get { return BT.Order; }

            set { BT.Order = value; }
        }

        public ICategorizedMedia Media
        {
            get { return mMedia; }
            set { mMedia = value; }
        }

        public CYH Folder
        {
            get { return mFolder; }
            set { mFolder = value; }
        }

        public class ItemRecord : HTB
        {
            public Guid UniqueId;
            public Guid AlbumId;
            public Guid MediaId;
            public int Order;
            public EYH Category;

            public ItemRecord()
            {
            }
        }
    }
    internal class PhotoFolderList : DataItemList<PhotoFolder, QDI>, RDI, ICollection, IEnumerable, HWH
    {
        private PhotoManager mPackage;

        internal PhotoFolderList(PhotoManager aPackage)
        {
            mPackage = aPackage;
        }

        /// <summary>
        /// Ignores both arguments and returns the camera roll, creating it if none exists.
        /// </summary>
        public QDI I(string aTitle, EYH aType)
        {
            return CameraRoll;
        }

        /// <summary>
        /// Reading CameraRoll creates a Pictures folder when none exists. The IBB read only
        /// searches, and both results are discarded.
        /// </summary>
        public void NHB()
        {
            PhotoFolder item = CameraRoll;
            item = IBB;
        }

        /// <summary>
        /// Returns the first folder whose Category is Videos, or null. Every element is cast to
        /// PhotoFolder along the way.
        /// </summary>
        public PhotoFolder IBB
        {
            get
            {
                PhotoFolder item;
                foreach (QDI album in this)
                {
                    item = (PhotoFolder)album;
                    if (item.Category == EYH.Videos)
                    {
                        return item;
                    }
                }
                return null;
            }
        }
        QDI RDI.IBB { get { return IBB; } }

        public PhotoFolder CameraRoll
        {
            get
            {
                PhotoFolder item;
                foreach (QDI album in this)
                {
                    item = (PhotoFolder)album;
                    if (item.Category == EYH.Pictures)
                    {
                        return item;
                    }
                }
                // Uses cookie 0 and the title "camera roll". The PhotoFolder constructor gives the
                // record a fresh UniqueId and sets IsCameraRoll to false, so LZ reports false for
                // this folder.
                PhotoFolder photos = new PhotoFolder(mPackage, 0, Guid.NewGuid(), "camera roll", EYH.Pictures);

                // ListAdd puts the folder in the list before AU runs on it, so a later read finds
                // this folder instead of creating another.
                ListAdd(photos);
                photos.AU();

                return photos;
            }
        }

        /// <summary>
        /// Case-insensitive, culture-sensitive match on LB, which is the folder title; returns the
        /// first hit or null.
        /// </summary>
        public PhotoFolder OD(string aName)
        {
            PhotoFolder item;
            foreach (QDI album in this)
            {
                item = (PhotoFolder)album;
                if (string.Compare(item.LB, aName, true) == 0)
                {
                    return item;
                }
            }
            return null;
        }
        QDI RDI.OD(string aName)
        {
            return OD(aName);
        }

        void RDI.Clear()
        {
            base.Clear();
        }

        bool RDI.RN(QDI aItem)
        {
            return base.Remove(aItem);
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
}
