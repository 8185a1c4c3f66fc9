/*
 * Keeps the playlists of a backup and rebuilds them from the photo database. StartSync and the
 * device load both obtain an ITK wrapping DoSynchronize. That method remembers playlists flagged
 * New or Deleted, clears the list, reads albums and playlists under the device sync lock, skips
 * those flagged Deleted and appends the New ones again. Playlist ids read from the database raise
 * the device's command counter, so playlists created afterwards get higher ids. The
 * IFavoriteAlbumCollection members unbox Guid keys and forward to Find or to the base list.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.CompilerServices;

namespace A
{
    /// <summary>
    /// Collection of the sync sessions (playlists) of a backup.
    /// </summary>
    internal class QSyncSessionManager : ZALRELIN.Device.DataItemList<QSyncSessionItem, IFavoriteAlbum>, IFavoriteAlbumCollection, System.Collections.ICollection, System.Collections.IEnumerable, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
    {
        private iTunesBackupDevice parentBackupDevice;
        private ZGK synchroState;

        public QSyncSessionManager(iTunesBackupDevice parentDevice)
        {
            this.parentBackupDevice = parentDevice;
        }

        public IDeviceTask StartSync(ZALRELIN.Device.SyncCompletedHandler callbackMethod, object context)
        {
            // The context is built with state true and started through IB, and that same ITK is
            // returned so the caller can follow it.
            ITK syncContext = this.BuildSyncContext(callbackMethod, context);
            syncContext.IB();
            return syncContext;
        }

        public ITK BuildSyncContext(ZALRELIN.Device.SyncCompletedHandler callbackMethod, object context)
        {
            return new ITK(new USK(this.DoSynchronize), (object)true, callbackMethod, context);
        }

        public ITK BuildSyncContext(bool state)
        {
            // Variant without a callback; the device load passes false and hands the result to its
            // own monitor.
            return new ITK(new USK(this.DoSynchronize), (object)state);
        }

        /// <summary>
        /// MethodImplOptions.Synchronized locks this instance for the whole call, so two rebuilds
        /// of the same manager cannot overlap; the device sync lock is then taken inside it.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private bool DoSynchronize(ITK monitor, object context)
        {
            this.synchroState = ZGK.Synchronizing;
            VPK.I(TDH.I(19475), UPK.Info);
            monitor.VF = 3;

            List<QSyncSessionItem> newItems = new List<QSyncSessionItem>();
            Dictionary<Guid, QSyncSessionItem> deletedItems = new Dictionary<Guid, QSyncSessionItem>();
            // New and Deleted playlists are remembered before the list is cleared. The scan runs
            // from the end, so new playlists are later re-added in reverse list order: new A at
            // index 1 and B at index 3 come back as B, then A.
            for (int i = base.Count - 1; i >= 0; i--)
            {
                QSyncSessionItem session = (QSyncSessionItem)base[i];
                if ((session.Flags & QXH.New) == QXH.New)
                {
                    newItems.Add(session);
                }
                if ((session.Flags & QXH.Deleted) == QXH.Deleted)
                {
                    // Dictionary.Add throws ArgumentException if two deleted playlists share a
                    // UniqueId.
                    deletedItems.Add(session.UniqueId, session);
                }
            }
            // The list is emptied before the device lock is taken and before the database is
            // opened.
            base.ListClear();
            monitor.ZF();
            this.parentBackupDevice.EnterSyncLock();
            try
            {
                using (PhotoDatabaseReader reader = new PhotoDatabaseReader(this.parentBackupDevice.Mediator.VC, this.parentBackupDevice.Mediator.VC.ZHB))
                {
                    IList<QInformationItem.QInformationInfo> itemInfos = reader.AB();
                    // Maps each category to the UniqueId of the first album that has the default
                    // state; later albums of the same category are ignored. This map is what gives
                    // playlists a ParentId and entries a FolderId.
                    Dictionary<EYH, Guid> itemIds = new Dictionary<EYH, Guid>();
                    foreach (QInformationItem.QInformationInfo itemInfo in itemInfos)
                    {
                        if (itemInfo.State == default(YYG))
                        {
                            if (!itemIds.ContainsKey(itemInfo.Category))
                            {
                                itemIds.Add(itemInfo.Category, itemInfo.UniqueId);
                            }
                        }
                    }

                    IList<QSyncSessionItem.QSyncSessionInfo> sessionInfos = reader.BB();
                    Guid itemId;
                    foreach (QSyncSessionItem.QSyncSessionInfo sessionInfo in sessionInfos)
                    {
                        // Only playlists in state YYG.Z are loaded, and a playlist marked Deleted
                        // in memory is skipped even if the database still has it.
                        if (sessionInfo.State == YYG.Z)
                        {
                            if (!deletedItems.ContainsKey(sessionInfo.UniqueId))
                            {
                                this.parentBackupDevice.SetLastCommandId(sessionInfo.Id);
                                // When no album exists for the playlist's category, TryGetValue
                                // sets itemId to Guid.Empty, and the playlist is still loaded with
                                // that parent.
                                itemIds.TryGetValue(sessionInfo.Category, out itemId);
                                QSyncSessionItem session = new QSyncSessionItem(this.parentBackupDevice, itemId, sessionInfo);
                                base.ListAdd(session);
                                // Entries are read per playlist. An entry whose category has no
                                // album is dropped; the rest get that album's Guid as their
                                // folder.
                                foreach (QSyncSessionEntry.QSyncSessionEntryInfo entryInfo in reader.CB(session))
                                {
                                    if (itemIds.TryGetValue(entryInfo.Category, out itemId))
                                    {
                                        QSyncSessionEntry entry = new QSyncSessionEntry(session, itemId, entryInfo);
                                        session.Entries.ListAdd(entry);
                                        entry.AU();
                                    }
                                }
                                // AU runs on each entry first and then on the playlist, once its
                                // entries are in place.
                                session.AU();
                            }
                        }
                    }

                    // Unsaved new playlists are appended after the database ones, keeping their
                    // objects and flags.
                    foreach (QSyncSessionItem session in newItems)
                    {
                        base.ListAdd(session);
                        session.AU();
                    }
                }
                // NHB and the Synchronized state follow only a complete read. If the reader
                // throws, the exception leaves this method with the list cleared and SyncState
                // still at Synchronizing, while finally still releases the device lock.
                base.NHB();
                this.synchroState = ZGK.Synchronized;
                return true;
            }
            finally
            {
                this.parentBackupDevice.ExitSyncLock();
            }
        }

        public IDeviceTask Sync(ZALRELIN.Device.SyncCompletedHandler callbackMethod, object context)
        {
            return this.Sync(callbackMethod, (ZALRELIN.Device.SyncItemCompletedHandler)null, context);
        }

        public IDeviceTask Sync(ZALRELIN.Device.SyncCompletedHandler callbackMethod, ZALRELIN.Device.SyncItemCompletedHandler itemCallbackMethod, object context)
        {
            // Returns null; StartSync is what runs a rebuild.
            return null;
        }

        public IFavoriteAlbum AddNew(object parentId, string title)
        {
            // Defaults the playlist type to Normal.
            return this.AddNew(parentId, GCI.Normal, title);
        }

        public IFavoriteAlbum AddNew(object parentId, GCI sessionType, string title)
        {
            // parentId must be a boxed Guid. The new playlist goes through Add, not ListAdd, and
            // is re-added after each rebuild for as long as it is flagged New.
            QSyncSessionItem session = new QSyncSessionItem(this.parentBackupDevice, (Guid)parentId, sessionType, title);
            Add(session);
            return session;
        }

        IFavoriteAlbum IFavoriteAlbumCollection.OD(object key)
        {
            return this.Find((Guid)key);
        }

        public IFavoriteAlbum Find(Guid key)
        {
            // Linear scan by UniqueId; returns null when nothing matches.
            foreach (IFavoriteAlbum item in (IEnumerable<IFavoriteAlbum>)this)
            {
                QSyncSessionItem session = (QSyncSessionItem)item;
                if (session.UniqueId == key)
                {
                    return session;
                }
            }
            return null;
        }

        public DHK Kind
        {
            get
            {
                return DHK.Playlist;
            }
        }

        public ZGK SyncState
        {
            get
            {
                return this.synchroState;
            }
        }

        public AHK ListType
        {
            get
            {
                return AHK.Playlist;
            }
        }

        bool IFavoriteAlbumCollection.QN(IFavoriteAlbum item)
        {
            return base.Contains(item);
        }

        void IFavoriteAlbumCollection.Clear()
        {
            base.Clear();
        }

        bool IFavoriteAlbumCollection.RN(IFavoriteAlbum item)
        {
            return base.Remove(item);
        }

        void IFavoriteAlbumCollection.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IFavoriteAlbum IFavoriteAlbumCollection.this[int index]
        {
            get
            {
                return base[index];
            }
        }

        int ISyncVersioned.SyncVersion
        {
            get
            {
                return base.SyncVersion;
            }
        }
    }
}
