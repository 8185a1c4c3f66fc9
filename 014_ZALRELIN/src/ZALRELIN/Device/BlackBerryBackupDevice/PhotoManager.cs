/*
 * Exposes the photos held in a BlackBerry backup through a photo manager. PhotoItemList loads
 * every photo path from the FileManager, reads each image and shrinks it to a thumbnail at most 50
 * pixels on its long side; items whose image could not be read are left out. The manager's Save
 * first deletes the photos queued for deletion. It then copies each newly added photo's local file
 * into the backup and reports progress through OnDirectoryChanged. SetRootDirectory, Contains and
 * ClearAll throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerryBackupDevice
{
	partial class PhotoManager : IPhotoManager, IMobileWriteSync, IMobileClearAll
	{
		private BlackBerryDevice device;

		private PhotoItemList photoList;

		/// <summary>
		/// A fixed value, returned by RootDirectory.
		/// </summary>
		private const string rootDirectoryName = "sdcard/downloads";

		public PhotoManager(BlackBerryDevice device)
		{
			this.device = device;

			this.photoList = new PhotoItemList(this);
		}

		public BlackBerryDevice Device
		{
			get { return this.device; }
		}

		public IPhotoItemList PhotoList
		{
			get { return this.photoList; }
		}

		public event ZALRELIN.Device.Backup.DirectoryChangedEventHandler DirectoryChanged;

		public PhotoCapacitabilities Capacitabilities
		{
			get { return PhotoCapacitabilities.Clear | PhotoCapacitabilities.Delete; }
		}

		public bool Contains(string path, string name)
		{
			throw new NotSupportedException();
		}

		public string RootDirectory
		{
			get { return rootDirectoryName; }
		}

		public PhotoRootDirectory RootDirectoryType
		{
			get { return PhotoRootDirectory.All; }
		}

		public IAsyncTask SetRootDirectory(SyncCompletedHandler callback, PhotoRootDirectory photoRoot)
		{
			throw new NotSupportedException();
		}

		public IAsyncTask SetRootDirectory(SyncCompletedHandler callback, string path)
		{
			throw new NotSupportedException();
		}

		#region IMobileWriteSync 成员

		public MobileSyncMethods SupportSyncMethods
		{
			get { return MobileSyncMethods.AllNonBlock; }
		}

		public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
		{
			AsyncTask task = new AsyncTask(this.SaveWork, itemCompleted, allCompleted, userState);
			task.Start();
			return task;
		}

		public IAsyncTask Save(SyncCompletedHandler callback, object userState)
		{
			return this.Save(callback, null, userState);
		}
		#endregion

		/// <summary>
		/// Runs the list's own Save and blocks on it; the callbacks given to the manager's Save are
		/// attached only to the outer task.
		/// </summary>
		private bool SaveWork(AsyncTask task, object userState)
		{
			// A null userState means the list's per-item reporting is skipped.
			var task2 = this.photoList.Save(null, null);
			var result = task2.WaitDone();
			task2 = null;
			return result;
		}

		internal class PhotoItemList : ReadWriteSyncItemList<PhotoItem, IPhotoItem>, IPhotoItemList
		{
			private PhotoManager manager;

			public PhotoItemList(PhotoManager manager)
			{
				this.manager = manager;
			}

			public MobileSyncMethods SupportSyncMethods
			{
				get { return MobileSyncMethods.None; }
			}

			protected override bool OnLoad(AsyncTask task, object userState)
			{
				// Emptied first so a reload replaces the previous items.
				this.ListClear();

				var files = manager.device.FileManager.LoadPhotowPaths();
				if (files != null)
				{
					foreach (var file in files)
					{
						// The item gets a backslash form of the path, while the image is read with
						// the original path.
						var file2 = file.Replace("/", "\\");
						var info = new PhotoItem(manager, file2);
						var bitmap = manager.device.FileManager.LoadImageFromAbsolutePath(file);
						// A path whose image cannot be read adds no item.
						if (bitmap != null)
						{
							using (var stream = new MemoryStream())
							{
								stream.Position = 0L;

								#region 创建缩略图
								// The long side becomes 50 pixels and the other side keeps the
								// ratio, truncated. Example: 800 wide by 600 high gives 50 by 37,
								// and 600 by 800 gives 37 by 50. A square image takes the else
								// branch and becomes 50 by 50.
								const double scale = 50;

								var width = bitmap.Width;
								var height = bitmap.Height;

								var width2 = 0;
								var Height2 = 0;

								if (height > width)
								{
									Height2 = (int)scale;
									width2 = (int)(width * (scale / height));
								}
								else
								{
									width2 = (int)scale;
									Height2 = (int)(height * (scale / width));
								}

								var original = bitmap;
								bitmap = new Bitmap(original, width2, Height2);
								original.Dispose();

								#endregion

								// The thumbnail is written as PNG and read back; new Bitmap(image)
								// copies it, so the copy stays valid after the image and stream
								// are disposed.
								bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
								bitmap.Dispose();
								stream.Position = 0L;
								using (var image = Image.FromStream(stream))
								{
									info.SetThumbnail(new Bitmap(image), true);
								}
								// Orientation and aspect ratio come from the thumbnail, whose
								// proportions match the original apart from truncation.
								BitmapHelper.GetImageOrientation(info.Thumbnail, out info.isPortrait, out info.aspectRatio);
								base.ListAdd(info);
								info.AcceptChanges();
							}
						}
					}
				}
				else
				{
				}
				return true;
			}



			protected override bool OnSave(AsyncTask task, object userState)
			{
				try
				{
					// Queued items still in the Added state are only accepted; the others are also
					// removed from the backup by their source path.
					foreach (var item in this.ForDeleteItems)
					{
						if (item.ItemState != DataItemState.Added)
						{
							this.manager.device.FileManager.DeletePhoto(item.SourcePath);
						}
						item.AcceptChanges();
					}

					this.ForDeleteItems.Clear();

					// The cast requires the base Items collection to be a List<PhotoItem>.
					var items = (List<PhotoItem>)this.Items;
					int count = 0;

					for (int i = 0; i < this.Count; i++)
					{
						var item = items[i];

						if (item.ItemState == DataItemState.Added)
						{
							string fromFile = item.PhotoPath;
							string toFile = item.SourcePath;

							// An added item whose local file is missing is skipped and not
							// accepted, so a later save tries it again.
							if (File.Exists(fromFile))
							{
								// Progress is reported before the copy; count numbers only the
								// copied items, while the total in the message is the whole list.
								this.OnAddOneItem(this.manager, task, count);
								this.manager.device.FileManager.AddPhoto(toFile, File.ReadAllBytes(fromFile));
								count++;
								item.AcceptChanges();
							}
						}
					}

					return true;

				}
				catch (ThreadAbortException)
				{
					return false;
				}

			}

			protected override void OnAddOneItem(object owner, AsyncTask task, int index)
			{
				string msg = string.Format("正在同步第{0}/{1}条数据……", index + 1, this.Count);
				this.AddMessage(task, msg);
				// The percentage uses the index before this item. Example: index 2 in a 4-item
				// list shows 3/4 and 50.
				this.manager.OnDirectoryChanged(null, msg, (index) * 100 / this.Count);
			}
		}

		#region IMobileClearAll 成员

		public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
