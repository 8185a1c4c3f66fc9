/*
 * Represents one iTunes backup as a device. It owns the album manager, the playlist manager, the
 * counters that hand out new command ids and the lock that guards rebuilding from the photo
 * database. XQ is the load step: it saves media flagged New or Deleted, clears and refills the
 * albums from the database under the sync lock, and puts the saved media back. It then runs the
 * playlist rebuild through the monitor and sets the synchronized state. FindMedia and the media
 * counts walk the album list that XQ fills, and the Sync methods here return null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace A
{
    /// <summary>
    /// A Backup device derived from iTunes.
    /// </summary>
    internal class iTunesBackupDevice : QUB, LDI, IDeviceModule, ILoadable, IEditable, ISyncVersioned, ICommittable, TXH, IFormatSupport
    {
        /// <summary>
        /// Twelve phase names read through TDH.I. BackupPhases returns this same static array, so a
        /// caller that writes into it changes it for every instance.
        /// </summary>
        private static string[] AVAILABLE_BACKUP_PHASES = new string[] {
            TDH.I(19413),
            TDH.I(19420),
            TDH.I(19429),
            TDH.I(19436),
            TDH.I(19443),
            TDH.I(19450),
            TDH.I(19459),
            TDH.I(19466),
            TDH.I(19100),
            TDH.I(19079),
            TDH.I(19093),
            TDH.I(19086)
        };
        /// <summary>
        /// 【成员】Mediator的成员
        /// </summary>
        private BackupDeviceMediator mediator;
        /// <summary>
        /// Information item manager.
        /// </summary>
        private QInformationItemManager m_quickInformationItemManager;
        /// <summary>
        /// Sync session manager.
        /// </summary>
        private QSyncSessionManager m_syncSessionManager;
        /// <summary>
        /// Lock object.
        /// </summary>
        private object m_syncLockObj = new object();
        /// <summary>
        /// Last command id.
        /// </summary>
        private int m_lastCommandId;
        /// <summary>
        /// Last command sub id.
        /// </summary>
        private int m_lastCommandSubId;
        /// <summary>
        /// Backup identifier.
        /// </summary>
        private string m_backupIdentifier;

        internal iTunesBackupDevice(BackupDeviceMediator paramMediator)
        {
            this.mediator = paramMediator;
            // Both managers get this device as parent and reach back to it for the mediator, the
            // counters and the sync lock.
            this.m_quickInformationItemManager = new QInformationItemManager(this);
            this.m_syncSessionManager = new QSyncSessionManager(this);
        }

        ~iTunesBackupDevice()
        {
            // Finalizer side of the dispose pattern; Dispose() suppresses it once called.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <param name="disposing"></param>
        protected void Dispose(bool disposing)
        {
            // 
            // The disposing parameter is ignored because we have no
            // managed objects to dispose!!
            //
        }

        public IDeviceTask Sync(ZALRELIN.Device.SyncCompletedHandler callbackMethod, object context)
        {
            // Returns null, as does SyncEx; loading runs through XQ.
            return null;
        }
        public IDeviceTask SyncEx(ZALRELIN.Device.SyncCompletedHandler callbackMethod, object context)
        {
            return null;
        }

        /// <summary>
        /// Set last command id.
        /// </summary>
        public void SetLastCommandId(int paramter)
        {
            // Keeps the highest id seen, so smaller values are ignored: 5 then 3 leaves 5, and a
            // later 8 raises it to 8.
            if (paramter > this.m_lastCommandId)
            {
                this.m_lastCommandId = paramter;
            }
        }

        /// <summary>
        /// Get last command id.
        /// </summary>
        /// <returns></returns>
        public int GetLastCommandId()
        {
            // Increments first and returns the new value, so after SetLastCommandId(8) the next
            // call stores and returns 9. At int.MaxValue the increment wraps to int.MinValue in
            // the default unchecked context.
            return this.m_lastCommandId = this.m_lastCommandId + 1;
        }
        /// <summary>
        /// Set last command sub id.
        /// </summary>
        public void SetLastCommandSubId(int paramter)
        {
            // Same keep-the-highest rule for sub ids; XQ raises it from each media it loads.
            if (paramter > this.m_lastCommandSubId)
            {
                this.m_lastCommandSubId = paramter;
            }
        }

        /// <summary>
        /// Get last command sub id.
        /// </summary>
        /// <returns></returns>
        public int GetLastCommandSubId()
        {
            // Same pre-increment as GetLastCommandId, applied to the sub-id counter.
            return this.m_lastCommandSubId = this.m_lastCommandSubId + 1;
        }

        /// <summary>
        /// BackupIdentifier.
        /// </summary>
        public string BackupIdentifier
        {
            get
            {
                return this.m_backupIdentifier;
            }
            set
            {
                this.m_backupIdentifier = value;
            }
        }

        /// <summary>
        /// Find a media item of any information item by its id.
        /// </summary>
        internal NAH FindMedia(int mediaId)
        {
            // Linear search over every album's media collection in list order, returning the first
            // media whose NHB equals the int id, or null; each item is cast to NAH.
            foreach (QDI dataItem in (IEnumerable<QDI>)this.m_quickInformationItemManager)
            {
                foreach (object item in (IEnumerable)dataItem.HBB)
                {
                    NAH media = (NAH)item;
                    if (media.NHB == mediaId)
                    {
                        return media;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Find a media item of any information item by its unique id.
        /// </summary>
        internal NAH FindMedia(Guid mediaId)
        {
            // Same walk as the int overload but matching a Guid; the playlist thumbnail uses it to
            // find its cover.
            foreach (QDI dataItem in (IEnumerable<QDI>)this.m_quickInformationItemManager)
            {
                foreach (object item in (IEnumerable)dataItem.HBB)
                {
                    NAH media = (NAH)item;
                    if (media.NHB == mediaId)
                    {
                        return media;
                    }
                }
            }
            return null;
        }

        public void EnterSyncLock()
        {
            // Monitor.Enter is reentrant on the same thread. Each call must be matched by
            // ExitSyncLock on the same thread, or Monitor.Exit throws
            // SynchronizationLockException.
            Monitor.Enter(this.m_syncLockObj);
        }

        public void ExitSyncLock()
        {
            Monitor.Exit(this.m_syncLockObj);
        }

        internal BackupDeviceMediator Mediator
        {
            get
            {
                return this.mediator;
            }
        }

        /// <summary>
        /// Lock object.
        /// </summary>
        public object SyncLockObj
        {
            // Exposes the same object that EnterSyncLock locks, so a lock statement on it excludes
            // the database reads in XQ and DoSynchronize.
            get
            {
                return this.m_syncLockObj;
            }
        }

        public QInformationItemManager InformationItemManager
        {
            get
            {
                return this.m_quickInformationItemManager;
            }
        }

        RDI LDI.MW
        {
            get
            {
                return this.m_quickInformationItemManager;
            }
        }

        IFavoriteAlbumCollection TXH.TN
        {
            get
            {
                return this.m_syncSessionManager;
            }
        }

        public QSyncSessionManager SyncSessionManager
        {
            get
            {
                return this.m_syncSessionManager;
            }
        }

        /// <summary>
        /// Number of media items of all information items.
        /// </summary>
        public int MediaCount
        {
            get
            {
                int count = 0;
                // Sums MediaList.Count over all albums as they are at the moment of reading.
                foreach (QDI dataItem in (IEnumerable<QDI>)this.m_quickInformationItemManager)
                {
                    QInformationItem informationItem = (QInformationItem)dataItem;
                    count += informationItem.MediaList.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// Number of media items of the library item.
        /// </summary>
        public int LibraryMediaCount
        {
            get
            {
                int count = 0;
                // Reading LibraryItem adds a Library album when it is missing, so this count can
                // change the album list; for a newly added album the result is 0.
                QInformationItem libraryItem = this.m_quickInformationItemManager.LibraryItem;
                if (libraryItem != null)
                {
                    count = libraryItem.MediaList.Count;
                }
                return count;
            }
        }

        public DHK Kind
        {
            get
            {
                return DHK.Backup;
            }
        }

        /// <summary>
        /// Available backup phases.
        /// </summary>
        public string[] BackupPhases
        {
            get
            {
                return iTunesBackupDevice.AVAILABLE_BACKUP_PHASES;
            }
        }

        public IEncodeParameters ItemActionList
        {
            get
            {
                return null;
            }
        }

        public WXH ItemActionState
        {
            get
            {
                return WXH.BackupActions;
            }
        }

        protected override bool XQ(ITK monitor, object context)
        {
            // VF is set to 4 before the work starts, and ZF is then called four times on the
            // success path.
            monitor.VF = 4;
            // The database path is VC.ZHB. Without that file nothing is cleared, and the method
            // goes straight to SyncFailed.
            if (File.Exists(this.mediator.VC.ZHB))
            {
                monitor.ZF();
                VPK.I(this.mediator.SC.DisplayName + TDH.I(19178), UPK.Info);

                // Media that were added or deleted but are not saved yet.
                Dictionary<Guid, Dictionary<Guid, NAH>> pendingMedia = new Dictionary<Guid, Dictionary<Guid, NAH>>();
                foreach (QDI dataItem in (IEnumerable<QDI>)this.m_quickInformationItemManager)
                {
                    QInformationItem informationItem = (QInformationItem)dataItem;
                    Dictionary<Guid, NAH> changedMedia = new Dictionary<Guid, NAH>();
                    // Only media flagged New or Deleted are kept, keyed by their Guid. A duplicate
                    // Guid within one album makes Dictionary.Add throw ArgumentException; this
                    // part is outside the try, so that exception leaves XQ.
                    for (int i = informationItem.MediaList.Count - 1; i >= 0; i--)
                    {
                        NAH media = (NAH)informationItem.MediaList[i];
                        if ((media.OB & QXH.New) != QXH.New)
                        {
                            if ((media.OB & QXH.Deleted) != QXH.Deleted)
                            {
                                continue;
                            }
                        }
                        changedMedia.Add(media.NHB, media);
                    }
                    // Albums with nothing pending get no entry, so the later lookup gives null for
                    // them.
                    if (changedMedia.Count > 0)
                    {
                        pendingMedia.Add(informationItem.UniqueId, changedMedia);
                    }
                }
                monitor.ZF();
                this.EnterSyncLock();
                try
                {
                    // The list is cleared under the lock, so readers that hold it never see it
                    // vanish mid-iteration.
                    this.m_quickInformationItemManager.ListClear();
                    using (PhotoDatabaseReader reader = new PhotoDatabaseReader(this.mediator.VC, this.mediator.VC.ZHB))
                    {
                        IList<QInformationItem.QInformationInfo> itemInfos = reader.AB();
                        Dictionary<Guid, QInformationItem> loadedItems = new Dictionary<Guid, QInformationItem>();
                        foreach (QInformationItem.QInformationInfo itemInfo in itemInfos)
                        {
                            // Only albums with the default state are loaded, and each one raises
                            // the command counter, so GetLastCommandId later returns a higher id.
                            if (itemInfo.State == default(YYG))
                            {
                                this.SetLastCommandId(itemInfo.Id);
                                Dictionary<Guid, NAH> changedMedia;
                                // changedMedia stays null for an album that had nothing pending.
                                pendingMedia.TryGetValue(itemInfo.UniqueId, out changedMedia);
                                QInformationItem informationItem = new QInformationItem(this, itemInfo);
                                this.m_quickInformationItemManager.ListAdd(informationItem);
                                // Dictionary.Add throws on a duplicate Key; the catch below then
                                // turns that into a failed load.
                                loadedItems.Add(informationItem.Key, informationItem);
                                foreach (NAH.MAH mediaInfo in reader.CB(informationItem))
                                {
                                    // The media path is resolved through VC.OHB. Media whose file
                                    // is not on disk are skipped entirely and do not raise the
                                    // sub-id counter.
                                    string mediaPath = this.Mediator.VC.OHB(mediaInfo.BB);
                                    if (!File.Exists(mediaPath))
                                    {
                                        continue;
                                    }
                                    NAH pendingItem = null;
                                    // A database media is loaded unless the same Guid is pending
                                    // with Deleted, so a media deleted in memory but still in the
                                    // database is not read back.
                                    if (changedMedia == null || !changedMedia.TryGetValue(mediaInfo.ia, out pendingItem) || (pendingItem.OB & QXH.Deleted) != QXH.Deleted)
                                    {
                                        this.SetLastCommandSubId(mediaInfo.I);
                                        NAH media;
                                        // Only MediaType values 4 and 2 produce media (NAH and
                                        // OAH); any other type is dropped.
                                        if (mediaInfo.io == (ZALRELIN.Device.MediaType)4)
                                        {
                                            media = new NAH(informationItem, mediaInfo);
                                        }
                                        else if (mediaInfo.io == (ZALRELIN.Device.MediaType)2)
                                        {
                                            media = new OAH(informationItem, mediaInfo);
                                        }
                                        else
                                        {
                                            media = null;
                                        }
                                        if (media != null)
                                        {
                                            // The resolved path is set before the media enters the
                                            // list.
                                            media.LB = mediaPath;
                                            informationItem.MediaList.ListAdd(media);
                                            media.AU();
                                        }
                                    }
                                }
                                // AcceptChanges on the media list and AU on the album run after
                                // all database media are in; the pending media are added only
                                // after this.
                                informationItem.MediaList.AcceptChanges();
                                informationItem.AU();
                            }
                        }

                        // Put the unsaved media back into their information items.
                        foreach (KeyValuePair<Guid, Dictionary<Guid, NAH>> pair in pendingMedia)
                        {
                            QInformationItem informationItem;
                            // Pending media of an album that was not reloaded, for example one no
                            // longer in the database, are not put back anywhere.
                            if (loadedItems.TryGetValue(pair.Key, out informationItem))
                            {
                                foreach (KeyValuePair<Guid, NAH> mediaPair in pair.Value)
                                {
                                    informationItem.MediaList.ListAdd(mediaPair.Value);
                                }
                            }
                        }
                    }
                    monitor.ZF();
                    // The playlist rebuild is handed to the monitor with state false while this
                    // method still holds the device sync lock.
                    monitor.UE(this.m_syncSessionManager.BuildSyncContext(false));
                    monitor.ZF();
                    // Synchronized is set only here, before the lock is released; the failure path
                    // below sets SyncFailed instead.
                    base.I = ZGK.Synchronized;
                    ((FTB)this.m_quickInformationItemManager).NHB();
                    return true;
                }
                catch (Exception exception)
                {
                    // The failure is logged and not rethrown. After finally releases the lock,
                    // control falls through to the SyncFailed code below, and any albums already
                    // loaded stay in the list.
                    VPK.I(TDH.I(19225), exception);
                }
                finally
                {
                    this.ExitSyncLock();
                    // The count message is built only when VPK.I(UPK.Debug) returns true, since
                    // MediaCount walks every album.
                    if (VPK.I(UPK.Debug))
                    {
                        VPK.I(string.Format(TDH.I(19260), this.mediator.SC.DisplayName, this.MediaCount), UPK.Debug);
                    }
                    // Because this message sits in finally, it is logged on both success and
                    // failure.
                    VPK.I(this.mediator.SC.DisplayName + TDH.I(19323), UPK.Info);
                }
            }
            // Reached when the database file is missing or the load threw; the state becomes
            // SyncFailed and NHB is still called on the album manager.
            VPK.I(this.mediator.SC.DisplayName + TDH.I(19366), UPK.Info);
            base.I = ZGK.SyncFailed;
            ((FTB)this.m_quickInformationItemManager).NHB();
            return false;
        }

        public IDeviceTask Sync(ZALRELIN.Device.SyncCompletedHandler callbackMethod, ZALRELIN.Device.SyncItemCompletedHandler itemCallbackMethod, object context)
        {
            // Returns null like the other Sync overloads.
            return null;
        }
    }
}
