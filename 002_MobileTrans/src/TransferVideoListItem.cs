 /*
  * Copies videos from a source mobile device to a destination device as one group within a larger
  * transfer task. Init builds one sub-item per video in every source folder not marked Other and
  * totals their sizes. PrepareTransfer makes sure the destination library is loaded and totals the
  * videos already there. Transfer optionally clears the destination, then copies folder by folder:
  * it finds or creates a matching destination folder and renames or re-encodes each file as
  * needed. Copies are grouped into transactions of ten when the destination allows it, and pending
  * changes are rejected if the step does not finish.
  */
 using System;
 using System.Collections.Generic;
 using ZALRELIN.Device;
 using MediaItemCapabilities = ZALRELIN.Device.MediaCapacitability;
 using SyncMethods = ZALRELIN.Device.MobileSyncMethods;
 using System.Drawing;
 using System.IO;
 using MobileTrans;
 using System.Media;

 using MobileTrans.UI;


namespace MobileTrans
{
    // Transfer: Video
    public class TransferVideoListItem : TransferMediaListItem
    {
        /// <summary>
        /// Combined size of the videos already on the destination. PrepareTransfer resets it to
        /// zero on every call, and DestTotalSize reports it.
        /// </summary>
        private long destReleasSpace;

        /// <summary>
        /// The base constructor receives the ID, both devices and the parent task, and this
        /// constructor then tags the list as video content.
        /// </summary>
        public TransferVideoListItem(int initialID, IMobileDevice srcDevice, IMobileDevice dstDevice, IRootTransferTask rootTask)
            : base(initialID, srcDevice, dstDevice, rootTask)
        {
            listType = MobileTrans.UI.TransferContent.Video;
        }

        /// <summary>
        /// Reports needSpace, which Init accumulates. For example, two videos of 100 and 250 bytes
        /// give 350.
        /// </summary>
        public override long TotalSize { get { return needSpace; } }

        public override long DestTotalSize { get { return destReleasSpace; } }

        protected override void Init()
        {
            GroupName = "Videos";
            // With no source video manager the count is zero, and the early return below leaves
            // SubItems empty.
            TotalCount = (sourceDevice.VideoManager == null) ? 0 : sourceDevice.VideoManager.VideoCount;
            if (sourceDevice.VideoManager == null)
            {
                return;
            }

            // Sub-item IDs start one past groupID. For example, groupID 100 yields 101, 102 and so
            // on, and each sub-item also records groupID as its parent.
            int id = groupID + 1;
            foreach (IVideoFolder folder in sourceDevice.VideoManager.Folders)
            {
                // Other folders are skipped here. TransferMovie skips them too, so sub-item
                // order matches its copy loop.
                if (folder.Category == MediaFolderCategory.Other)
                {
                    continue;
                }

                foreach (IVideo video in folder.Items)
                {
                    // The display name joins the title and extension, so "Clip" and "mp4" give
                    // "Clip.mp4". The video itself is stored as the transfer object that
                    // TransferMovie later copies.
                    TransferItem sub = new TransferItem(id, video.Title + '.' + video.Extension, groupID, video);
                    this.needSpace += video.Size;
                    this.SubItems.Add(sub);
                    ++id;
                }
            }
        }

        public override void PrepareTransfer()
        {
            destReleasSpace = 0;
            IVideoManager destMgr = destDevice.VideoManager;
            // The destination is loaded only when it is not fully synced. The wait is synchronous,
            // and curTask holds the running task only while it is awaited.
            if (destMgr != null && destMgr.SyncState != SyncState.Full)
            {
                PhoneTransferTrace.Log("[PT]  destDevice.destMovieMgr.Load");
                this.curTask = destMgr.Load(null, null);
                this.curTask.WaitDone();
                this.curTask = null;
            }
            // When there is no destination manager, nothing is loaded and destReleasSpace stays
            // zero.
            if (destMgr == null)
            {
                return;
            }

            // Every destination folder is summed here, including folders marked Other.
            foreach (IVideoFolder folder in destMgr.Folders)
            {
                foreach (IVideo video in folder.Items)
                {
                    destReleasSpace = destReleasSpace + video.Size;
                }
            }
        }

        public override bool Transfer()
        {
            // Clearing runs first, and the cancel check between the two steps stops any copying
            // from starting after a cancel. The method returns true even when single items fail,
            // because those failures are recorded on the items themselves.
            CleanDestMovie();
            if (rootTask.IsCanceled) return false;

            TransferMovie();
            return true;
        }

        private IMedia TransSingleMovie(IMedia sourceMedia, IVideoFolder destFolder, bool inTransaction)
        {
            // A zero-byte source is marked failed and yields null. When not in a transaction, the
            // caller reports null as a failed progress step.
            if ((sourceMedia != null) && (sourceMedia.Size == 0))
            {
                Console.WriteLine(string.Format("Video file({0}) size is zero.", ((ZALRELIN.Device.IFileMedia)sourceMedia).Path));
                curItem.FailToolTip = "INF_Transfer_Error_File";
                curItem.Step = DetialStepStates.Failed;
                return null;
            }

            string srcMovieName = ((IFileMedia)sourceMedia).FileName;
            string dstMovieName = srcMovieName;
            bool dstSupportVideoProperty = ((destDevice.VideoManager.Capacitabilities & MediaItemCapabilities.Name) == MediaItemCapabilities.Name);
            bool srcSupportVideoProperty = ((sourceDevice.VideoManager.Capacitabilities & MediaItemCapabilities.Name) == MediaItemCapabilities.Name);
            bool bothSupportVideoProperty = (srcSupportVideoProperty && dstSupportVideoProperty);
            // If either device lacks the Name capability, the destination name is rebuilt from the
            // title and extension instead of the source file name.
            if (!bothSupportVideoProperty)
            {
                dstMovieName = sourceMedia.Title + "." + ((IFileMedia)sourceMedia).Extension;
            }

            // The file is re-encoded when its extension is not in the destination's supported
            // list, and the name takes the encoder's extension. For example, "Clip.avi" becomes
            // "Clip.mp4" when FormatExt is "mp4".
            bool encodeDest = !TransferUtils.IsSupportFile(destDevice.VideoManager.SupportFileExtensions, srcMovieName);
            if (encodeDest)
            {
                dstMovieName = Path.ChangeExtension(dstMovieName, destDevice.VideoManager.EncodeParams.FormatExt);
            }

            // Invalid characters are replaced before the existence check, so the check sees the
            // final name.
            dstMovieName = TransferUtils.ReplaceFileNameInvliadChars(dstMovieName, '_');
            dstMovieName = TransferUtils.CheckDestMovieExistModifyFilename(destFolder, dstMovieName);
            // If Add returns null, the item is marked failed and null is returned. If the copy
            // itself fails, null is returned as well.
            IMedia destMedia = destFolder.Items.Add(dstMovieName, sourceMedia.Category);
            if (destMedia != null)
            {
                if (!TransferMedia(sourceMedia, destMedia, srcMovieName, dstMovieName, destDevice.VideoManager, encodeDest, inTransaction))
                {
                    return null;
                }
            }
            else
            {
                curItem.Step = DetialStepStates.Failed;
            }
            return destMedia;
        }

        private void TransferMovie()
        {
            this.StepState = StepStates.Start;

            IVideoManager sourceMovieMgr = sourceDevice.VideoManager;
            IVideoManager destMovieMgr = destDevice.VideoManager;
            string dstCardRootPath = destDevice.StorageInfos.Card.RootPath;
            string srcCardRootPath = sourceDevice.StorageInfos.Card.RootPath;
            // Transactions are used only when the manager both advertises Transaction support and
            // implements IMobileTransaction.
            bool batchJobSaveSupported = (destDevice.VideoManager.SupportSyncMethods & SyncMethods.Transaction) == SyncMethods.Transaction;
            IMobileTransaction tranRoot = null;
            if (batchJobSaveSupported)
            {
                tranRoot = destMovieMgr as IMobileTransaction;
                batchJobSaveSupported = (tranRoot != null);
            }
            bool srcSupportFolderName = (sourceDevice.VideoManager.Capacitabilities & MediaItemCapabilities.Name) == MediaItemCapabilities.Name;
            bool dstSupportFolderName = (destDevice.VideoManager.Capacitabilities & MediaItemCapabilities.Name) == MediaItemCapabilities.Name;
            bool bothSupportFolderName = (srcSupportFolderName && dstSupportFolderName);
            IVideoFolder destRootFolder = null;
            object id = null;
            // The first destination folder in the Camera category serves as the fallback target
            // when the destination lacks folder names.
            foreach (IVideoFolder item in destMovieMgr.Folders)
            {
                if (item.Category == MediaFolderCategory.Camera)
                {
                    destRootFolder = item;
                    id = (item as IObjectIdKeyDataItem).Id;
                    break;
                }
            }

            bool inTransaction = false;
            if (batchJobSaveSupported)
            {
                inTransaction = tranRoot.BeginTransaction();
            }

            // In transaction mode, a commit and a new transaction happen after every ten copied
            // items.
            int maxCountForTransaction = 10;
            int countForTransaction = 0;
            // transIndex starts at CurrentIndex and advances once per source item. It walks
            // SubItems in the order Init built them, because both loops skip Other folders.
            int transIndex = CurrentIndex;
            //Foreach Movie folder
            try
            {
                foreach (IVideoFolder sourceFolder in sourceMovieMgr.Folders)
                {
                    if (sourceFolder.Category == MediaFolderCategory.Other)
                    {
                        continue;
                    }
                    IVideoFolder destFolder = null;

                    string srcSplitFolder = sourceFolder.Title;
                    string dstSplitFolder = srcSplitFolder;
                    // With source names available, the path is made relative to the source card
                    // root. For example, root "/sdcard" and path "/sdcard/Movies/Trip" give
                    // "/Movies/Trip". A path outside the root falls back to the folder title.
                    if (srcSupportFolderName)
                    {
                        dstSplitFolder = sourceFolder.Path;
                        if (null != dstSplitFolder && !string.IsNullOrEmpty(srcCardRootPath)
                            && dstSplitFolder.StartsWith(srcCardRootPath))
                        {
                            dstSplitFolder = dstSplitFolder.Remove(0, srcCardRootPath.Length);
                        }
                        else
                        {
                            dstSplitFolder = srcSplitFolder;
                        }
                    }

                    if (dstSupportFolderName)
                    {
                        // The relative path is joined to the destination card root. If the result
                        // starts with "/storage/emulated" (ignoring case), the plain source title
                        // is used instead.
                        dstSplitFolder = destDevice.FileManager.Path.Combine(dstCardRootPath, dstSplitFolder);
                        if (dstSplitFolder.StartsWith("/storage/emulated", StringComparison.CurrentCultureIgnoreCase))
                        {
                            dstSplitFolder = sourceFolder.Title;
                        }
                    }

                    //Target movie folders to create
                    if (sourceFolder.Category == MediaFolderCategory.Itunes)
                    {
                        // Source folders in the iTunes category always go into the destination
                        // camera folder.
                        destFolder = destMovieMgr.Folders.CameraFolder;
                    }
                    else if (dstSupportFolderName)
                    {
                        destFolder = TransferUtils.IsMovieFolderExist(destDevice, srcSplitFolder, dstSplitFolder);
                    }
                    else
                    {
                        destFolder = destRootFolder;
                    }
                    //If the tartget movie folder doesn't exist, create it

                    if (destFolder == null)
                    {
                        // The new folder keeps the source category and uses the computed path or
                        // title as its name.
                        MediaFolderCategory destCategory = sourceFolder.Category;
                        string title = dstSplitFolder;
                        destFolder = destMovieMgr.Folders.Add(title, destCategory);
                    }

                    if (destFolder != null)
                    {
                        // A dirty folder is saved first. If, outside a transaction, waiting on
                        // that save fails, every item in this source folder is marked failed with
                        // a progress step, and the outer loop then stops, so later folders are
                        // skipped.
                        if (destFolder.ItemState == DataItemState.Dirty && null != (curTask = destFolder.Save((SyncItemCompletedHandler)null, null)) && !inTransaction && !curTask.WaitDone())
                        {
                            foreach (IMedia sourceMedia in sourceFolder.Items)
                            {
                                if (rootTask.IsCanceled)
                                {
                                    return;
                                }
                                curItem = SubItems[CurrentIndex];
                                curItem.Step = DetialStepStates.Failed;
                                this.ShowProgressStep(1, true);
                            }
                            break;
                        }
                        curTask = null;
                    }

                    //Transfer the movies in the movie folder 
                    foreach (IMedia sourceMedia in sourceFolder.Items)
                    {
                        if (rootTask.IsCanceled)
                        {
                            return;
                        }
                        // This stops the copy when the source folder now holds more items than
                        // Init created sub-items for.
                        if (transIndex >= this.SubItems.Count)
                        {
                            break;
                        }
                        curItem = SubItems[transIndex];
                        curItem.IsBatch = inTransaction;
                        curItem.Step = DetialStepStates.Start;
                        // The copy uses the object captured by Init rather than the loop variable,
                        // so the loop serves only as a counter.
                        IMedia movie = curItem.TransferObject as IMedia;

                        IMedia destMovie = TransSingleMovie(movie, destFolder, inTransaction);
                        // Inside a transaction, progress is not shown per item. Items are flagged
                        // IsBatch instead.
                        if (!inTransaction)
                        {
                            this.ShowProgressStep(1, (destMovie != null));
                        }
                        ++countForTransaction;
                        ++transIndex;
                        if (rootTask.IsCanceled)
                        {
                            return;
                        }
                        if (inTransaction && countForTransaction >= maxCountForTransaction)
                        {
                            curTask = tranRoot.Commit(null, null);
                            curTask.WaitDone();
                            curTask = null;
                            countForTransaction = 0;
                            inTransaction = tranRoot.BeginTransaction();
                        }
                    }
                }
            }
            finally
            {
                // This block runs on normal completion, on each cancel return and on exceptions.
                // An open transaction is rolled back on cancel and otherwise committed, and the
                // step reaches Finish only if the commit's wait succeeds.
                if (inTransaction)
                {
                    if (rootTask.IsCanceled)
                    {
                        tranRoot.Rollback();
                    }
                    else
                    {
                        curTask = tranRoot.Commit(null, null);
                        if (curTask.WaitDone())
                        {
                            this.StepState = StepStates.Finish;
                        }
                        curTask = null;
                        countForTransaction = 0;
                    }
                }
                else
                {
                    // A cancel without a transaction leaves StepState short of Finish, so the
                    // rejection below runs.
                    if (!rootTask.IsCanceled)
                    {
                        // When masking with ListOrBatch leaves exactly List, one Save with
                        // OnBatchSave persists the changes. A null task from that Save counts as
                        // finished.
                        if ((destDevice.VideoManager.SupportSyncMethods & SyncMethods.ListOrBatch) == SyncMethods.List)
                        {
                            var rstTask = destDevice.VideoManager.Save(OnBatchSave, null, null);
                            if (rstTask != null)
                            {
                                this.curTask = rstTask;
                                if (rstTask.WaitDone())
                                {
                                    this.StepState = StepStates.Finish;
                                }
                                curTask = null;
                            }
                            else
                            {
                                this.StepState = StepStates.Finish;
                            }
                        }
                        else
                        {
                            this.StepState = StepStates.Finish;
                        }
                    }
                }
                // If the step did not finish, pending changes are rejected on the folder list and
                // on each folder's items.
                if (this.StepState != StepStates.Finish)
                {
                    (destDevice.VideoManager.Folders as IDataItemList).RejectChanges();
                    foreach (IVideoFolder fd in destDevice.VideoManager.Folders)
                    {
                        (fd.Items as IDataItemList).RejectChanges();
                    }
                }

            }
        }

        /// <summary>
        /// Moves StepState from Loading to Loaded, in between clearing all destination videos when
        /// the root task asks for a clean transfer. The result of that clear's wait is not checked.
        /// </summary>
        private void CleanDestMovie()
        {
            this.StepState = StepStates.Loading;
            IVideoManager sourceMovieMgr = sourceDevice.VideoManager;
            IVideoManager destMovieMgr = destDevice.VideoManager;

            PhoneTransferTrace.Log("[PT] TransferMovie: sourceMovieMgr.Load");
            
            if (rootTask.CleanBeforeTransfer)
            {
                curTask = destMovieMgr.ClearAll(null, null);
                curTask.WaitDone();
                curTask = null;
            }
            this.StepState = StepStates.Loaded;
        }
    }

 }
