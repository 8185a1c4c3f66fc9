/*
 * Copies the music library, and the playlist entries that refer to it, from the source device to
 * the destination device. Init turns each non-null source track into a sub-item. PrepareTransfer
 * adds up the size of the music already on the destination. Transfer can first clear all
 * destination music through CleanSourceMusic, then runs TransferMusic. For each track,
 * TransferMusic uses TransSingleMusic to create and fill a destination entry, then
 * TransMusicPlayList to add that entry to playlists. When the destination supports transactions,
 * it commits the work in batches of 20 tracks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using ZALRELIN.Device;
using MediaCapacitiabilities = ZALRELIN.Device.MediaCapacitability;
using Microsoft.Win32;

using ZALRELIN.Device.Android;
using MobileTrans.UI;

namespace MobileTrans
{
	public class TransferAudioListItem: TransferMediaListItem
	{
		/// <summary>
		/// Sum of the sizes of all music on the destination, filled by PrepareTransfer and reported
		/// as DestTotalSize.
		/// </summary>
		private long destReleasSpace;
		
		public TransferAudioListItem (int initialID, IMobileDevice srcDevice, IMobileDevice dstDevice, IRootTransferTask rootTask)
			: base (initialID, srcDevice, dstDevice, rootTask)
		{
			this.listType = TransferContent.AUDIO;
		}

		public override long DestTotalSize {
			get {
				return destReleasSpace;
			}
		}

		protected override void Init ()
		{
			GroupName = "Musics";
            // Counts every entry in Musics, including null entries that the loop below skips, so
            // TotalCount can be larger than SubItems.
            TotalCount = sourceDevice.MusicManager == null ? 0 : sourceDevice.MusicManager.Musics.Count;
			int itemID = groupID + 1;
			// With no MusicManager there is nothing to list, as in the line above.
			if (sourceDevice.MusicManager == null) {
				return;
			}
			foreach (IAudio layout in sourceDevice.MusicManager.Musics) {
				if (layout != null) {
					// Item titles join Title and Extension with a dot, so "Song" and "mp3" give
					// "Song.mp3".
					TransferItem subItem= new TransferItem(itemID, layout.Title
						+'.'
						+layout.Extension, groupID, layout);
					needSpace += layout.Size;
					SubItems.Add (subItem);
					itemID ++;
				}
			}
		}

		public override bool Transfer ()
		{
			// Only cancellation before any work returns false; later cancellation still returns
			// true.
			if (rootTask.IsCanceled) {
				return false;
			}
			CleanSourceMusic();
			TransferMusic();
            return true;
		}

		public override void PrepareTransfer ()
		{
			this.destReleasSpace = 0;
			IMusicManager  destMusicMgr = this.destDevice.MusicManager;
			// Blocks until the destination music list is loaded, so all of its current tracks are
			// summed.
			if (destMusicMgr.SyncState != SyncState.Synced) {
				PhoneTransferTrace.Log("[PT]  destDevice.PhotoManager.Load");
				curTask = destMusicMgr.Load(null, null);
				curTask.WaitDone ();
				curTask = null;
			}
			foreach (IAudio destMusic in destMusicMgr.Musics)
			{
                destReleasSpace += destMusic.Size;
			}
		}

		/// <summary>
		/// Clears all music on the destination when CleanBeforeTransfer is set. StepState moves
		/// from Loading to Loaded, and stays at Loading if the transfer was cancelled.
		/// </summary>
		private void CleanSourceMusic()
		{
			StepState = StepStates.Loading;
			IMusicManager sourceMusicMgr = this.sourceDevice.MusicManager;
			IMusicManager destMusicMgr = this.destDevice.MusicManager;
			PhoneTransferTrace.Log ("[PT] TransferCalllog: sourceMusicMgr.Load");
			if (rootTask.IsCanceled) { 
				return; 
			}
			if (rootTask.CleanBeforeTransfer)
			{
				curTask = destMusicMgr.ClearAll(null, null);
				curTask.WaitDone();
				curTask = null;
			}
			StepState = StepStates.Loaded;
		}

		private void TransferMusic()
		{
			StepState = StepStates.Start;
			IMusicManager destMusicMgr = this.destDevice.MusicManager;
			// Transactions are used only when the manager reports support for them and also
			// implements IMobileTransaction.
			bool useTransaction = ((destMusicMgr.SupportSyncMethods & MobileSyncMethods.Transaction) == MobileSyncMethods.Transaction);
			IMobileTransaction mobileTransaction = null;
			if (useTransaction) {
				mobileTransaction = destMusicMgr as IMobileTransaction;
				useTransaction = (mobileTransaction != null);
			}
			bool inTransaction = false;
			if (useTransaction) {
				// If BeginTransaction returns false, the tracks are written one by one with no
				// batching.
				inTransaction = mobileTransaction.BeginTransaction();
			}
			// Commits after every 20 copied tracks; with 45 tracks, commits happen after 20 and
			// 40, and the last 5 are committed in the finally block.
			int unitCount = 20;
			int count = 0;
			try {
				foreach (TransferItem item in SubItems)
				{
					if (rootTask.IsCanceled) {
						return;
					}
					this.curItem = item;
					// Tells the item whether it is being written as part of an open transaction.
					item.IsBatch = inTransaction;
					item.Step = DetialStepStates.Start;
					IPlayableMedia srcMedia = (IPlayableMedia)item.TransferObject;
					IPlayableMedia destMedia = TransSingleMusic(srcMedia, inTransaction);
					if (destMedia != null) {
						TransMusicPlayList(srcMedia, destMedia, inTransaction);
						count++;
					}
					// Progress is advanced per track only when no transaction is open.
					if (!inTransaction) {
	                	ShowProgressStep (1, true);
					}
					if (rootTask.IsCanceled) {
						return;
					}
		            // A new transaction is opened right after each commit; if opening it fails,
		            // the remaining tracks are written without batching.
		            if (inTransaction && count >= unitCount) {
			            curTask = mobileTransaction.Commit(null, null);
			            curTask.WaitDone ();
			           	curTask = null;
			           	count = 0;
                        inTransaction = mobileTransaction.BeginTransaction();
                    }
				}
				
				// The wait on the playlist save is skipped while a transaction is open.
				IAsyncTask task = destDevice.MusicManager.Playlists.Save (null, null, null);
				if (task != null && !inTransaction) {
					curTask = task;
					task.WaitDone ();
					curTask = null;
				}
				// True only when SaveAll is supported but WriteItem is not; a batch save then
				// commits the music, and StepState becomes Finish if it succeeds or returns no
				// task.
				if ((this.destDevice.MusicManager.SupportSyncMethods & (MobileSyncMethods.SaveAll | MobileSyncMethods.WriteItem)) == MobileSyncMethods.SaveAll) {
					task = destDevice.MusicManager.Save (new SyncCompletedHandler (OnBatchSave), null, null);
					if (task != null) {
						curTask = task;
						if (task.WaitDone ()) {
							StepState = StepStates.Finish;
						}
						curTask = null;
					} else {
						StepState = StepStates.Finish;
					}
				} else {
					StepState = StepStates.Finish;
				}
			}
			finally {
				// Runs on every exit, including returns on cancellation: an open transaction is
				// rolled back if the task was cancelled and committed otherwise.
				if (inTransaction) {
					if (rootTask.IsCanceled) {
						mobileTransaction.Rollback();
					} else {
						curTask = mobileTransaction.Commit(null, null);
			            curTask.WaitDone ();
			           	curTask = null;
			           	count = 0;
					}				
				}
				// Anything short of Finish, such as cancellation, a failed save or an exception,
				// discards pending changes to the destination music and playlists.
				if (this.StepState != StepStates.Finish) {
					destDevice.MusicManager.Musics.RejectChanges ();
					destDevice.MusicManager.Playlists.RejectChanges ();
				}
			}
		}

		/// <summary>
		/// For every source playlist that contains srcMedia, finds the destination playlist with
		/// the same title (ignoring case) or creates it, then adds dstMedia's Id to it. A source
		/// playlist with no items is recreated by title if missing, but nothing is added to it.
		/// </summary>
		private void TransMusicPlayList(IPlayableMedia srcMedia, IPlayableMedia dstMedia, bool inTransaction)
		{
			IMusicManager destMusicMgr = this.destDevice.MusicManager;
			if (srcMedia == null || dstMedia == null) {
				return;
			}
			IPlaylists destPlaylists = null;
			if (destMusicMgr != null) {
				destPlaylists = destMusicMgr.Playlists;
				// Both playlist collections are loaded on first use and then reused for later
				// tracks.
				if (destMusicMgr.Playlists.SyncState != SyncState.Synced) {
					curTask = destMusicMgr.Playlists.Load (null, null);
					curTask.WaitDone ();
					curTask = null;
				}
			}
			if (destPlaylists == null) {
				return;
			}
			IPlaylists sourcePlaylists = null;
			if (this.sourceDevice.MusicManager.Playlists != null) {
				sourcePlaylists = this.sourceDevice.MusicManager.Playlists;
				if (this.sourceDevice.MusicManager.Playlists.SyncState != SyncState.Synced) {
					curTask = this.sourceDevice.MusicManager.Playlists.Load (null, null);
					curTask.WaitDone ();                                                                            
					curTask = null;
				}
			}
			if (sourcePlaylists == null) {
				return;
			}
			// When the destination supports writing single items, each newly created playlist is
			// saved on its own.
			bool usesPlaylistAdd = (destPlaylists.SupportSyncMethods & MobileSyncMethods.WriteItem) == MobileSyncMethods.WriteItem;
			foreach (IPlaylist srcPlaylist in sourcePlaylists) {
				IPlaylist destPlaylist = null;
				string newPlaylistName = string.Empty;
				bool matchSrcContent = true;
				if (srcPlaylist.Items != null && srcPlaylist.Items.Count > 0) {
					foreach (IPlaylistItem srcPlaylistItem in srcPlaylist.Items) {
						// Ids are matched either directly or by their string form, so ids of
						// different types with the same text still match.
						if (srcMedia.Id.Equals (srcPlaylistItem.MediaId) 
							|| (srcMedia.Id != null && srcPlaylistItem.MediaId != null && srcMedia.Id.ToString ().Equals (srcPlaylistItem.MediaId.ToString ()))) {
							newPlaylistName = srcPlaylist.Title;
							foreach (IPlaylist destPlaylist2 in destPlaylists) {
								if (String.Compare (srcPlaylist.Title, destPlaylist2.Title, true) == 0) {
									destPlaylist = destPlaylist2;
									newPlaylistName = srcPlaylist.Title;
									break;
								}
							}
							break;
						}
					}
				} else {
					matchSrcContent = false;
					newPlaylistName = srcPlaylist.Title;
					foreach (IPlaylist destPlaylist2 in destPlaylists) {
						if (String.Compare (srcPlaylist.Title, destPlaylist2.Title, true) == 0) {
							destPlaylist = destPlaylist2;
							break;
						}
					}
				}
                
				// The name stays empty when a non-empty source playlist does not contain this
				// track, so no playlist is created for it.
				if (destPlaylist == null && !string.IsNullOrEmpty(newPlaylistName))
				{
					destPlaylist = destPlaylists.Add(newPlaylistName);
					if (usesPlaylistAdd) {
						curTask = destPlaylist.Save (null, null);
						if (curTask != null && !inTransaction) {
							curTask.WaitDone ();
						}
						curTask = null;
					}
				}
				if (destPlaylist != null)
				{
					if (matchSrcContent) {
						destPlaylist.Items.Add(dstMedia.Id);
					
					}
				}
			}
		}
		
		/// <summary>
		/// Scans the destination files once, ignoring case; each match replaces the name with its
		/// AutoIncreaceFileName form, and the scan goes on with the new name.
		/// </summary>
		private string CheckDestMusicExistModifyFilename(IAudioList destlist, string fileName)
		{
			string newFileName = fileName;
			if (destlist != null)
			{
				foreach (IAudio destPhoto in destlist) 
				{
					if (String.Compare(destPhoto.FileName, newFileName, true) == 0)
					{
						newFileName = TransferUtils.AutoIncreaceFileName(newFileName);
					}
				}
			}
			return newFileName;					
		}

		// return media in dest device
		private IPlayableMedia TransSingleMusic(IPlayableMedia sourceMedia, bool inTransaction)
		{
			IMusicManager sourceMusicMgr = this.sourceDevice.MusicManager;
			IMusicManager destMusicMgr = this.destDevice.MusicManager;
			string originFileName = sourceMedia.FileName;
			string destName = originFileName;

			string ext = Path.GetExtension(sourceMedia.Path);
			
			// If both devices' video managers support Transfer, the source FileName is kept;
			// otherwise the name is Title plus the path's extension, so "Song" and "/x/a.m4a" give
			// "Song.m4a".
			bool destDeviceSupportVideo = 
				(destDevice.VideoManager.Capacitabilities & MediaCapacitiabilities.Transfer) == MediaCapacitiabilities.Transfer;
			bool srcDeviceSupportVideo = 
				(sourceDevice.VideoManager.Capacitabilities & MediaCapacitiabilities.Transfer) == MediaCapacitiabilities.Transfer;			
			bool transcodading = srcDeviceSupportVideo && destDeviceSupportVideo;
			if (!transcodading)
			{
				destName = sourceMedia.Title + ext;
			}
			
			//Compare input file name
			string inputFileName = originFileName;

			destName = TransferUtils.ReplaceFileNameInvliadChars(destName);

			// A zero-size source fails the item with a message key, and nothing is created on the
			// destination.
			if (sourceMedia != null && sourceMedia.Size == 0) {
				Console.WriteLine (string.Format ("Audio file({0}) size is zero.", sourceMedia.Path));
				curItem.FailToolTip = "INF_Transfer_Error_File";
				curItem.Step = DetialStepStates.Failed;
				return null;
			}
			// If the destination does not accept the original extension, the name takes the
			// encoder's FormatExt, and TransferMedia is told to convert.
			bool needConvert = !TransferUtils.IsSupportFile (destMusicMgr.SupportFileExtensions, originFileName);
			if (needConvert) {
				destName = Path.ChangeExtension (destName, destMusicMgr.EncodeParams.FormatExt);
			}
			//Create new file name
			destName = this.CheckDestMusicExistModifyFilename(destMusicMgr.Musics, destName);
            // The destination entry is added before the copy; if TransferMedia fails it is removed
            // again, and any error during removal is logged and ignored.
            IPlayableMedia destMusic = destMusicMgr.Musics.Add(destName, sourceMedia.Category);
			if (destMusic != null) {
				if (!TransferMedia (sourceMedia, destMusic, originFileName, destName, destMusicMgr, needConvert, inTransaction)) {
					try {
						IAudio dest = destMusicMgr.Musics.Find(destMusic.Id);
			            destMusicMgr.Musics.Remove(dest);
            		} catch (Exception e) {
						Console.WriteLine ("TransferMedia failed:"+e.Message);					
					}				
					destMusic = null;
				}
			}
		    return destMusic;
        }

	}
}
