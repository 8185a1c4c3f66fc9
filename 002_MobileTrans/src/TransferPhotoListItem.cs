/*
 * Copies the source device's photos to the destination device as one transfer group, then rebuilds
 * the favorite-folder structure when the destination reports IsTrunFavoriteStruct. Init lists each
 * source photo as a sub-item and sums its size. Transfer runs LoadPhotoInfo (loads both managers
 * and clears the destination when asked), then TransferFolders, which maps each source folder to a
 * destination folder and copies its files in the same order Init listed them. Photos go through
 * TransSinglePhoto; videos found in photo folders may be routed to the destination video manager.
 * Copies are committed in transactions of 20 or saved in batch mode, and pending destination
 * changes are rejected when the step does not end as Finish.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device;
using MobileSync = ZALRELIN.Device.MobileSyncMethods;
using System.IO;


namespace MobileTrans
{
    /// <summary>
    /// One transfer group for photos; curItem, curTask and the step state are shared with the
    /// helper methods below.
    /// </summary>
    public class TransferPhotoListItem : TransferMediaListItem
    {
        /// <summary>
        /// Id of the destination folder with category Library. It is set in TransferFolders, either
        /// from an existing folder or from one it creates, and is passed when adding favorite
        /// folders and their entries.
        /// </summary>
        private object libraryFolderId;

        // 对方已有,减去之后为仍需要的磁盘空间数量
        private long destReleasSpace = 0;
        /// <summary>
        /// Maps a source media id to the photo created for it on the destination, so favorites can
        /// point at the copies. TransferFolders sets it to null when favorites are not
        /// restructured, and that also stops it being filled.
        /// </summary>
        private Dictionary<object, IPhoto> photoDict = new Dictionary<object, IPhoto>();

        /// <summary>
        /// Only sets the list type here; the base constructor receives the devices and the root
        /// task.
        /// </summary>
        public TransferPhotoListItem(int initialID, IMobileDevice srcDevice, IMobileDevice dstDevice, IRootTransferTask rootTask)
            : base(initialID, srcDevice, dstDevice, rootTask)
        {
            this.listType = UI.TransferContent.Photos;
        }

        /// <summary>
        /// Byte total of the source photos, as summed in Init.
        /// </summary>
        public override long TotalSize
        {
            get
            {
                return this.needSpace;
            }
        }

        /// <summary>
        /// Byte total of the destination's photos, recomputed by each PrepareTransfer call.
        /// </summary>
        public override long DestTotalSize
        {
            get
            {
                return destReleasSpace;
            }
        }

        /// <summary>
        /// Adds one TransferItem per non-null photo, walking folders and then their items. Ids
        /// start at groupID + 1 and rise by one (groupID 100 gives 101, 102, ...). TransferFolders
        /// reads SubItems by position in this same order, so both walks must stay in step.
        /// </summary>
        protected override void Init()
        {
            this.GroupName = "Photos";
            this.TotalCount = sourceDevice.PhotoManager == null ? 0 : sourceDevice.PhotoManager.PhotoCount;
            int itemIndex = this.groupID + 1;
            if (sourceDevice.PhotoManager != null)
            foreach (IPhotoFolder folder in sourceDevice.PhotoManager.Folders)
            {
                foreach (IPhoto file in folder.Items)
                {
                    if (file != null)
                    {
                        TransferItem item = new TransferItem(itemIndex, file.Title + '.' + file.Extension, this.groupID, (IMedia)file);
                        this.needSpace += file.Size;
                        this.SubItems.Add(item);
                        itemIndex++;
                    }
                }
            }
            // Passes the root task's clean flag to the destination photo manager before any
            // transfer starts.
            destDevice.PhotoManager.MarkNeedClearAll(rootTask.CleanBeforeTransfer);
        }

        /// <summary>
        /// Returns false on cancel after loading; otherwise it returns true unless TransferFolders
        /// left the step as Failed.
        /// </summary>
        public override bool Transfer()
        {
            this.LoadPhotoInfo();

            if (this.rootTask.IsCanceled)
            {
                return false;
            }
            this.TransferFolders();

            return this.StepState != StepStates.Failed;
        }


        /// <summary>
        /// Resets the total first, so repeated calls do not add up. It loads the destination
        /// manager synchronously when it is not loaded, keeping the running task in curTask while
        /// waiting, then sums the size of every destination photo.
        /// </summary>
        public override void PrepareTransfer()
        {
            destReleasSpace = 0;

            var dstMng = destDevice.PhotoManager;
            if (dstMng.SyncState != SyncState.Loaded)
            {
                PhoneTransferTrace.Log("[PT]  destDevice.PhotoManager.Load");
                this.curTask = dstMng.Load(null, "autofix");
                this.curTask.WaitDone();
                this.curTask = null;
            }

            foreach (IPhotoFolder folder in dstMng.Folders)
            {
                foreach (var item in folder.Items)
                {
                    // Every destination photo is added to destReleasSpace: the space that
                    // clearing the destination frees.
                    destReleasSpace += item.Size;
                }
            }
        }

        /// <summary>
        /// Sets Loading, recomputes the destination total, and makes sure the destination photos
        /// and the source favorites are loaded so TransferFavorites can enumerate them. It then
        /// clears the destination if the root task asks for it. PrepareTransfer runs before the
        /// clear, so the total reflects the photos present beforehand. On cancel it returns with
        /// the state still Loading.
        /// </summary>
        private void LoadPhotoInfo()
        {
            StepState = StepStates.Loading;
            PrepareTransfer();
            var srcMng = sourceDevice.PhotoManager;
            var dstMng = destDevice.PhotoManager;
            if (dstMng.SyncState != SyncState.Loaded)
            {
                PhoneTransferTrace.Log("[PT]  destDevice.PhotoManager.Load");
                this.curTask = dstMng.Load(null, "autofix");
                this.curTask.WaitDone();
                this.curTask = null;
            }
            if (srcMng.FavoriteFolders != null)
            {
                // 确保读取收藏文件夹
                if (srcMng.FavoriteFolders.SyncState != SyncState.Loaded)
                {
                    PhoneTransferTrace.Log("[PT]  destDevice.PhotoManager.Load");
                    this.curTask = srcMng.FavoriteFolders.Load(null);
                    this.curTask.WaitDone();
                    this.curTask = null;
                }
            }
            long destSpace = DestTotalSize;
            if (rootTask.CleanBeforeTransfer)
            {
                // The clear waits to completion before TransferFolders adds anything.
                curTask = dstMng.ClearAll();
                curTask.WaitDone();
                curTask = null;
            }
            if (this.rootTask.IsCanceled)
            {
                return;
            }
            StepState = StepStates.Loaded;
        }

        /// <summary>
        /// Returns the first destination favorite with the same subclass and a title equal when
        /// case is ignored. It returns null when the list is null or nothing matches.
        /// </summary>
        private static IFavoriteFolder FindFavorite(IFavoriteFolders folders, IFavoriteFolder folder)
        {
            if (folders != null)
            {
                foreach (var item in folders)
                {
                    if (item.SubClass == folder.SubClass && string.Compare(item.Title, folder.Title, true) == 0)
                    {
                        return item;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Match for plain photo folders, compared on title only with case ignored, so "Camera"
        /// matches "camera".
        /// </summary>
        private static IFavoriteFolder FindFavorite(IFavoriteFolders folders, IPhotoFolder folder)
        {
            if (folders != null)
            {
                foreach (var item in folders)
                {
                    if (string.Compare(item.Title, folder.Title, true) == 0)
                    {
                        return item;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the first video folder of the given category, or null; the list itself is
        /// iterated without a null check.
        /// </summary>
        private static IVideoFolder FindFolder(IVideoFolderList folders, MediaFolderCategory category)
        {
            foreach (var item in folders)
            {
                if (item.Category == category)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// First pass: each source favorite is matched or created on the destination, and its
        /// members are added when their source media id is in photoDict. Second pass: each source
        /// photo folder becomes a favorite with subclass None, holding the copies of its items. Any
        /// cancel returns before Save.
        /// </summary>
        private void TransferFavorites(bool inTransaction)
        {
            var srcMng = sourceDevice.PhotoManager;
            var dstMng = destDevice.PhotoManager;
            bool hasFav = (srcMng.FavoriteFolders != null);
            bool isSupplistDir = (srcMng.Capacitabilities & MediaCapacitability.IsSupportFolderPath) == MediaCapacitability.IsSupportFolderPath;

            if (hasFav)
            {
                foreach (var item in srcMng.FavoriteFolders)
                {
                    if (rootTask.IsCanceled) { return; }
                    var newFolder = FindFavorite(dstMng.FavoriteFolders, item);
                    if (newFolder == null)
                    {
                        newFolder = dstMng.FavoriteFolders.Add(this.libraryFolderId, item.SubClass, item.Title);
                        IPhoto photo;
                        // The cover is set only on a newly created favorite, and only if its photo
                        // was copied in this run.
                        if (this.photoDict.TryGetValue(item.CoverMediaId, out photo))
                        {
                            newFolder.CoverMediaId = photo.Id;
                        }
                    }
                    foreach (var i in item.Items)
                    {
                        if (rootTask.IsCanceled) { return; }
                        IPhoto photo;
                        if (this.photoDict.TryGetValue(i.MediaId, out photo))
                        {
                            newFolder.Items.Add(this.libraryFolderId, photo.Id);
                        }
                    }
                }
            }
            foreach (var item in srcMng.Folders)
            {
                if (rootTask.IsCanceled) { return; }
                // The Library folder is skipped when the source has favorites but no folder paths.
                if (hasFav && !isSupplistDir && item.Category == MediaFolderCategory.Library)
                {
                    continue;
                }
                var newFolder = FindFavorite(dstMng.FavoriteFolders, item);
                if (newFolder == null)
                {
                    newFolder = dstMng.FavoriteFolders.Add(this.libraryFolderId, FavoriteSubClass.None, item.Title);
                }
                foreach (var ii in item.Items)
                {
                    if (rootTask.IsCanceled) { return; }
                    IPhoto photo;
                    if (this.photoDict.TryGetValue(ii.Id, out photo))
                    {
                        newFolder.Items.Add(this.libraryFolderId, photo.Id);
                    }
                }
            }
            if (!rootTask.IsCanceled)
            {
                curTask = dstMng.FavoriteFolders.Save();
                // Inside a transaction the save task is not waited on; TransferFolders commits the
                // transaction in its finally block.
                if (!inTransaction)
                {
                    curTask.WaitDone();
                }
                curTask = null;
            }
        }
        /// <summary>
        /// Fails the current item for a zero-size source, or for a name whose extension the
        /// destination does not list when it advertises SupportFileExtName. Otherwise it creates
        /// the destination entry with the source's media type and timestamps and hands the content
        /// copy to TransferMedia without conversion. Returns the new photo, or null.
        /// </summary>
        private IPhoto TransSinglePhoto(IMedia sourceMedia, IPhotoFolder destFolder, bool inTransaction)
        {
            if (sourceMedia != null && sourceMedia.Size == 0)
            {
                Console.WriteLine(string.Format("Photo file({0}) size is zero.", (sourceMedia as IFileMedia).Path));
                this.curItem.FailToolTip = "INF_Transfer_Error_File";
                this.curItem.Step = DetialStepStates.Failed;
                return null;
            }

            String fileName, destName;
            // fileName keeps the source name used for reading; only destName may be changed below.
            fileName = destName = (sourceMedia as IFileMedia).FileName;
            if ((destDevice.PhotoManager.Capacitabilities & MediaCapacitability.SupportFileExtName) == MediaCapacitability.SupportFileExtName
                && !TransferUtils.IsSupportFile(destDevice.PhotoManager.SupportFileExtensions, fileName))
            {
                Console.WriteLine(string.Format("Photo file({0}) not Support to copy.", (sourceMedia as IFileMedia).Path));
                this.curItem.FailToolTip = "INF_PhoneTransferMain_NotSupportCopy";
                this.curItem.Step = DetialStepStates.Failed;
                return null;
            }

            // destName is replaced by the name returned for destFolder, while TransferMedia still
            // receives the original fileName.
            destName = TransferUtils.CheckDestPhotoExistModifyFilename(destFolder, destName);
            var newItem = destFolder.Items.Add(destName, sourceMedia.MediaType, sourceMedia.AddedTime, sourceMedia.ModifiedTime);
            if (newItem != null)
            {
                this.TransferMedia(sourceMedia, newItem, fileName, destName, destDevice.PhotoManager, false, inTransaction);
            }
            else
            {
                this.curItem.Step = DetialStepStates.Failed;
            }

            return newItem;
        }

        /// <summary>
        /// Reads capability flags, finds the destination Library folder, opens a transaction if one
        /// is supported, then copies folder by folder. The finally block settles the step state and
        /// saves, commits or rolls back the work. It rejects pending changes when the step does not
        /// end as Finish.
        /// </summary>
        private void TransferFolders()
        {
            this.StepState = StepStates.Start;

            var srcMng = sourceDevice.PhotoManager;
            var dstMng = destDevice.PhotoManager;

            // The card roots are used to turn source folder paths into relative ones and rebase
            // them on the destination card.
            string destSdPath = this.destDevice.StorageInfos.Card.RootPath;
            string srcSdPath = this.sourceDevice.StorageInfos.Card.RootPath;

            // A transaction is used only if the flag is set and the manager also implements
            // IMobileTransaction.
            bool isTransaction = ((dstMng.SupportSyncMethods & MobileSync.Transaction) == MobileSync.Transaction);
            IMobileTransaction transaction = null;
            if (isTransaction)
            {
                transaction = dstMng as IMobileTransaction;
                isTransaction = (transaction != null);
            }
            bool isSupplistDir = ((srcMng.Capacitabilities & MediaCapacitability.IsSupportFolderPath) == MediaCapacitability.IsSupportFolderPath);
            bool isDestSupportDir = ((dstMng.Capacitabilities & MediaCapacitability.IsSupportFolderPath) == MediaCapacitability.IsSupportFolderPath);
            bool isNeedCameFolder =
                ((dstMng.Capacitabilities & MediaCapacitability.IsHasCameraFolder) == MediaCapacitability.IsHasCameraFolder);
            bool isTrunFavoriteStruct = ((dstMng.Capacitabilities & MediaCapacitability.IsTrunFavoriteStruct) == MediaCapacitability.IsTrunFavoriteStruct);

            // Without favorites restructuring, no id mapping is needed; a null dictionary also
            // skips the Add below.
            if (!isTrunFavoriteStruct)
            {
                photoDict = null;
            }
            IPhotoFolder libFolder = null;
            // When the destination has no folder paths, libFolder is also the target of every
            // non-camera copy.
            foreach (var item in dstMng.Folders)
            {
                if (item.Category == MediaFolderCategory.Library)
                {
                    libFolder = item;
                    this.libraryFolderId = item.Id;
                    break;
                }
            }

            bool inTransaction = false;
            if (isTransaction)
            {
                // If BeginTransaction returns false, copies run outside a transaction, with
                // per-folder saves and per-item progress.
                inTransaction = transaction.BeginTransaction();
            }
            // Each photo copied, counted in batchCount, adds to the batch; after 20, the
            // transaction is committed and a new one begun. Videos sent to TransCameraVideo are
            // not counted.
            int maxBatch = 20;
            int batchCount = 0;

            // Continues from CurrentIndex and indexes SubItems in Init's order.
            int fileIndex = this.CurrentIndex;
            bool hasVideo = false;
            try
            {
                foreach (var folder in srcMng.Folders)
                {
                    IPhotoFolder newFolder = null;
                    string folderPath = folder.Title;
                    {
                        string path = folderPath;
                        // With folder paths, the source card root is stripped, e.g.
                        // "/sdcard/DCIM/Camera" with root "/sdcard" gives "/DCIM/Camera". A null
                        // path, or one outside the card root, falls back to the folder title.
                        if (isSupplistDir)
                        {
                            path = folder.Path;
                            if (path != null && !string.IsNullOrEmpty(srcSdPath) && path.StartsWith(srcSdPath))
                            {
                                path = path.Remove(0, srcSdPath.Length);
                            }
                            else
                            {
                                path = folderPath;
                            }
                        }
                        if (isDestSupportDir)
                        {
                            // The relative path is joined to the destination card root; if the
                            // result begins with "/storage/emulated" (case ignored), the folder
                            // title is used instead.
                            path = destDevice.FileManager.Path.Combine(destSdPath, path);
                            if (path.StartsWith("/storage/emulated", StringComparison.CurrentCultureIgnoreCase))
                            {
                                path = folder.Title;
                            }
                        }
                        // The camera roll goes to the destination's camera folder when it lacks
                        // IsHasCameraFolder. With folder paths, an existing folder is looked up by
                        // title and path; otherwise the Library folder is used.
                        if (folder.Category == MediaFolderCategory.CameraRoll && !isNeedCameFolder)
                        {
                            newFolder = dstMng.Folders.CameraFolder;
                        }
                        else
                        {
                            if (isDestSupportDir)
                            {
                                newFolder = TransferUtils.IsPhotoFolderExist(destDevice, folderPath, path);
                            }
                            else
                            {
                                newFolder = libFolder;
                            }
                        }
                        // With no match, a folder is created with the computed path and the source
                        // category; a new Library folder also becomes libFolder for later folders.
                        if (newFolder == null)
                        {
                            var category = folder.Category;
                            var fn = path;
                            newFolder = dstMng.Folders.Add(fn, category);
                            if (libFolder == null && category == MediaFolderCategory.Library)
                            {
                                libFolder = newFolder;
                                this.libraryFolderId = newFolder.Id;
                            }
                        }
                    }
                    if (newFolder != null)
                    {
                        // Outside a transaction, a changed folder is saved before its files are
                        // added. A failed save marks the step Failed and returns, so the finally
                        // block rejects pending changes.
                        if (newFolder.ItemState == DataItemState.Updated && !inTransaction)
                        {
                            curTask = newFolder.Save();
                            if (curTask != null && !curTask.WaitDone())
                            {
                                this.StepState = StepStates.Failed;
                                return;
                            }
                        }
                        curTask = null;

                        foreach (var file in folder.Items)
                        {
                            if (rootTask.IsCanceled) { return; }
                            // curItem is shared with TransSinglePhoto and TransSingleVideo, which
                            // set its Step and FailToolTip.
                            curItem = SubItems[fileIndex];
                            curItem.IsBatch = inTransaction;
                            curItem.Step = DetialStepStates.Start;
                            switch (file.MediaType)
                            {
                                // Both of these media types are copied through TransSinglePhoto
                                // and count toward the batch.
                                case MediaType.Any:
                                case MediaType.Song:
                                    IPhoto newPhoto = this.TransSinglePhoto(file, newFolder, inTransaction);
                                    batchCount++;
                                    if (newPhoto != null && this.photoDict != null)
                                    {
                                        try
                                        {
                                            // If a source id repeats, Add throws and the exception
                                            // is swallowed, so the first mapping is kept.
                                            this.photoDict.Add(file.Id, newPhoto);
                                        }
                                        catch { }
                                    }
                                    break;
                                case MediaType.Video:
                                    // Without IsHasCameraFolder, the video goes to the destination
                                    // video manager and marks hasVideo for the save in the finally
                                    // block. Otherwise it is copied like a photo.
                                    if (!isNeedCameFolder)
                                    {
                                        hasVideo = true;
                                        this.TransCameraVideo(file);
                                    }
                                    else
                                    {
                                        goto case MediaType.Any;
                                    }
                                    break;
                                default:
                                    this.curItem.Step = DetialStepStates.Failed;
                                    break;
                            }
                            // Per-item progress is shown only outside a transaction; inside one,
                            // the item is flagged IsBatch instead.
                            if (!inTransaction)
                            {
                                ShowProgressStep(1, curItem.Step == DetialStepStates.Finish);
                            }
                            fileIndex++;
                            if (rootTask.IsCanceled) { return; }

                            // On the 20th counted copy, the batch is committed, the count resets,
                            // and a new transaction begins; if it cannot begin, later files run
                            // without one.
                            if (inTransaction && batchCount >= maxBatch)
                            {
                                curTask = transaction.Commit();
                                curTask.WaitDone();
                                curTask = null;
                                batchCount = 0;
                                inTransaction = transaction.BeginTransaction();
                            }
                        }
                    }
                }

                // Runs after all folders, so photoDict holds every copied photo.
                if (isTrunFavoriteStruct)
                {
                    this.TransferFavorites(inTransaction);
                }
            }
            finally
            {
                // Batch mode means the Batch flag is set without the Transaction flag. The step
                // becomes Finish only if the save succeeds, or nothing is returned to save, and
                // the step is not Failed. If any videos were copied, the video manager is saved
                // too.
                if ((destDevice.PhotoManager.SupportSyncMethods & (MobileSync.Batch | MobileSync.Transaction))
                     == MobileSync.Batch)
                {
                    //批量模式需要存盘，提高进度
                    IAsyncTask batchSave = (destDevice.PhotoManager as IMobileListSync).Save(this.OnBatchSave);
                    if (batchSave != null)
                    {
                        curTask = batchSave;
                        if (batchSave.WaitDone() && this.StepState != StepStates.Failed)
                        {
                            this.StepState = StepStates.Finish;
                        }
                        curTask = null;
                    }
                    else if (this.StepState != StepStates.Failed)
                    {
                        this.StepState = StepStates.Finish;
                    }

                    if (hasVideo)
                    {
                        batchSave = (this.destDevice.VideoManager as IMobileListSync).Save();
                        if (batchSave != null)
                        {
                            batchSave.WaitDone();
                        }
                    }
                }
                else if (this.StepState != StepStates.Failed)
                {
                    this.StepState = StepStates.Finish;
                }
                // Rolled back on cancel and committed otherwise, which also completes a favorites
                // save left pending.
                if (inTransaction)
                {
                    if (rootTask.IsCanceled)
                    {
                        transaction.Rollback();
                    }
                    else
                    {
                        curTask = transaction.Commit();
                        curTask.WaitDone();
                        curTask = null;
                        batchCount = 0;
                    }
                }

                // Any end state other than Finish discards uncommitted changes on the destination
                // folders, their items and the favorites.
                if (this.StepState != StepStates.Finish)
                {
                    destDevice.PhotoManager.Folders.RejectChanges();
                    foreach (var item in destDevice.PhotoManager.Folders)
                    {
                        (item.Items as IDataItemList).RejectChanges();
                    }
                    IDataItemList favorite = (destDevice.PhotoManager.FavoriteFolders as IDataItemList);
                    if (favorite != null)
                    {
                        favorite.RejectChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Routes a video found in a photo folder to the destination video manager, loading it
        /// first if needed. With IsHasExpandCameraRoll it uses the first Library video folder, or
        /// creates a "Camera" camera-roll folder. Otherwise it uses the camera folder, or creates
        /// one at DCIM\Camera on the card. It returns without touching curItem when the video
        /// manager is null.
        /// </summary>
        private void TransCameraVideo(IMedia sourceMedia)
        {
            if (destDevice.VideoManager == null) { return; }
            if (destDevice.VideoManager.SyncState != SyncState.Loaded)
            {
                curTask = destDevice.VideoManager.Load();
                curTask.WaitDone();
                curTask = null;
            }
            IVideoFolder destFolder;

            if ((destDevice.VideoManager.Capacitabilities & MediaCapacitability.IsHasExpandCameraRoll) == MediaCapacitability.IsHasExpandCameraRoll)
            {
                destFolder = FindFolder(destDevice.VideoManager.Folders, MediaFolderCategory.Library);
                if (destFolder == null)
                {
                    var category = MediaFolderCategory.CameraRoll;
                    destFolder = destDevice.VideoManager.Folders.Add("Camera", category);
                }
            }
            else
            {
                destFolder = destDevice.VideoManager.Folders.CameraFolder;
                if (destFolder == null)
                {
                    string fn = destDevice.FileManager.Path.Combine(destDevice.StorageInfos.Card.RootPath, "DCIM\\Camera");
                    var category = MediaFolderCategory.CameraRoll;
                    destFolder = destDevice.VideoManager.Folders.Add(fn, category);
                }
            }
            if (destFolder != null)
            {
                this.TransSingleVideo(sourceMedia, destFolder, false);
            }
        }

        /// <summary>
        /// Keeps the source file name only when both video managers support folder paths; otherwise
        /// it uses Title + "." + Extension. An unsupported extension is switched to the encoder's
        /// format, e.g. "clip.avi" becomes "clip.mp4" with format ".mp4", and TransferMedia is told
        /// to convert. Invalid characters become '_', then name clashes in destFolder are checked.
        /// </summary>
        private IMedia TransSingleVideo(IMedia sourceMedia, IVideoFolder destFolder, bool inTransaction)
        {
            if (sourceMedia != null && sourceMedia.Size == 0)
            {
                Console.WriteLine(string.Format("Photo file({0}) size is zero.", (sourceMedia as IFileMedia).Path));
                this.curItem.FailToolTip = "INF_Transfer_Error_File";
                this.curItem.Step = DetialStepStates.Failed;
                return null;
            }
            if (destDevice.VideoManager != null && destDevice.VideoManager.SyncState != SyncState.Loaded)
            {
                PhoneTransferTrace.Log("[PT]  destDevice.destMovieMgr.Load");
                this.curTask = destDevice.VideoManager.Load();
                this.curTask.WaitDone();
                this.curTask = null;
            }

            String fileName, destName;
            fileName = destName = (sourceMedia as IFileMedia).FileName;
            bool isDestNameSame = (destDevice.VideoManager.Capacitabilities & MediaCapacitability.IsSupportFolderPath) == MediaCapacitability.IsSupportFolderPath;
            bool isSourceNameSame = (sourceDevice.VideoManager.Capacitabilities & MediaCapacitability.IsSupportFolderPath) == MediaCapacitability.IsSupportFolderPath;
            bool isNameSame = isSourceNameSame && isDestNameSame;

            if (!isNameSame)
            {
                fileName = sourceMedia.Title + "." + (sourceMedia as IFileMedia).Extension;
            }
            bool needConvter = !TransferUtils.IsSupportFile(destDevice.VideoManager.SupportFileExtensions, fileName);
            if (needConvter)
            {
                destName = Path.ChangeExtension(fileName, destDevice.VideoManager.EncodeParams.FormatExt);
            }

            destName = TransferUtils.ReplaceFileNameInvliadChars(destName, '_');
            // 检查重名
            destName = TransferUtils.CheckDestMovieExistModifyFilename(destFolder, destName);
            // A null return fails the current item; otherwise TransferMedia copies or converts
            // into the new entry.
            var newItem = destFolder.Items.Add(destName, sourceMedia.Category);
            if (newItem != null)
            {
                this.TransferMedia(sourceMedia, newItem, fileName, destName, destDevice.VideoManager, needConvter, inTransaction);
            }
            else
            {
                this.curItem.Step = DetialStepStates.Failed;
            }

            return newItem;
        }

    }
}
