/*
 * Represents one application data file on a device as a media item backed by an AppDataItemRecord,
 * so that app data can be listed, copied and saved through the same file-media and sync interfaces
 * as other media. An item is built either from a path when it is found or from a stored record,
 * whose empty fields are then filled in from its Directory. File access goes through the
 * FileManager reached via the owning AppItem. Each interface member forwards to the matching
 * member inherited from FileMedia.
 */
using System;
using System.IO;
using System.Drawing;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
	internal class AppDataItem : FileMedia<AppDataItemRecord>, IAppDataItem, IFileMedia, IBaseMedia, IMobileItemSync
	{
		/// <summary>
		/// The app this data belongs to. FileManager reaches the device through it, so it must be
		/// set before any file operation runs.
		/// </summary>
		AppItem owner;

		#region Construct

		/// <summary>
		/// Used for newly found files: the base class is given the full name, and then Directory
		/// and StoreMedium are set on the Record it holds.
		/// </summary>
		internal AppDataItem(AppItem owner, string directory,
			string fullName, StoreMedium storeMedium) : base(fullName)
		{
			this.owner = owner;
			this.Record.Directory = directory;
			this.Record.StoreMedium = storeMedium;
		}

		/// <summary>
		/// Rebuilds an item from a stored record. When Directory is set, each empty field is
		/// derived from it. For example, a record holding only Directory gets Path equal to it,
		/// FileName and Extension taken from it with UnixPath, and Title copied from the FileName
		/// just filled in, which is why Title comes last. The passed record is changed in place
		/// before it is adopted.
		/// </summary>
		public AppDataItem(AppItem owner, AppDataItemRecord record)
		{
			this.owner = owner;

			if (!String.IsNullOrEmpty(record.Directory))
			{
				if (String.IsNullOrEmpty(record.Path))
				{
					record.Path = record.Directory;
				}
				if (String.IsNullOrEmpty(record.FileName))
				{
					record.FileName = UnixPath.GetFileName(record.Directory);
				}
				if (String.IsNullOrEmpty(record.Extension))
				{
					record.Extension = UnixPath.GetExtensionWithoutDot(record.Directory);
				}
				if (String.IsNullOrEmpty(record.Title))
				{
					record.Title = record.FileName;
				}
			}

			this.Record = record;
		}

		#endregion

		/// <summary>
		/// Copies the base media fields, and copies Directory as well only when the source is an
		/// app data item.
		/// </summary>
		public override void Assign(object source)
		{
			base.Assign(source);

			if (source is IAppDataItem)
			{
				IAppDataItem item = source as IAppDataItem;

				this.Record.Directory = item.Directory;
			}
		}

		#region Override Property

		/// <summary>
		/// Reached through two hops: owner, then its Owner's Device.
		/// </summary>
		public override FileManager FileManager
		{
			get
			{
				return this.owner.Owner.Device.FileManager;
			}
		}

		#endregion

		#region IAppDataItem

		public string Directory
		{
			get
			{
				return this.Record.Directory;
			}
		}

		#endregion

		#region IDataItem

		/// <summary>
		/// Always -1, since app data items carry no numeric id.
		/// </summary>
		public int Id
		{
			get
			{
				return -1;
			}
		}

		#endregion

		#region IFileMedia

		string IFileMedia.FileName
		{
			get
			{
				return this.FileName;
			}
		}

		string IFileMedia.Path
		{
			get
			{
				return this.Path;
			}
		}

		string IFileMedia.Extension
		{
			get
			{
				return this.Extension;
			}
		}

		string IFileMedia.MimeType
		{
			get
			{
				return this.MimeType;
			}
		}

		StoreMedium IFileMedia.StoreMedium
		{
			get
			{
				return this.StoreMedium;
			}
		}

		MediaAttributes IFileMedia.Attributes
		{
			get
			{
				return this.Attributes;
			}
		}

		Stream IFileMedia.Open(FileStreamAccess mode, FileOptions options)
		{
			return Open(mode, options);
		}

		IAsyncTask IFileMedia.Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
		{
			return Get(storage, completed, userState);
		}

		IAsyncTask IFileMedia.Put(IFileProvider source, SyncCompletedHandler completed, object userState)
		{
			return Put(source, completed, userState);
		}

		IAsyncTask IFileMedia.GetThumbnail(IFileConsumer storage,
			Size resolution, SyncCompletedHandler completed, object userState)
		{
			return GetThumbnail(storage, resolution, completed, userState);
		}

		IAsyncTask IFileMedia.SetThumbnail(IFileProvider source,
			SyncCompletedHandler completed, object userState)
		{
			return SetThumbnail(source, completed, userState);
		}

		#endregion

		#region IBaseMedia

		string IBaseMedia.Title
		{
			get
			{
				return this.Title;
			}
			set
			{
				this.Title = value;
			}
		}

		MediaType IBaseMedia.MediaType
		{
			get
			{
				return this.MediaType;
			}
		}

		long IBaseMedia.Size
		{
			get
			{
				return this.Size;
			}
		}

		DateTime IBaseMedia.AddedTime
		{
			get
			{
				return this.AddedTime;
			}
		}

		DateTime IBaseMedia.ModifiedTime
		{
			get
			{
				return this.ModifiedTime;
			}
		}

		#endregion

		#region IMobileItemSync

		IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
		{
			return Save(completed, userState);
		}

		#endregion
	}
}
