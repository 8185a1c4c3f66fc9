/*
 * Holds the Real photo folders, finds the Camera and Library folders by category, and creates the
 * Library folder when it is absent.
 */
using System;
using System.Collections.Generic;
using WUL.Localization;

namespace ZALRELIN.Device.iTunesBackup
{
	internal class PhotoFolderList : DataItemList<PhotoFolder, IPhotoFolder>, IPhotoFolderList
	{
		PhotoManager owner;

		internal PhotoFolderList(PhotoManager owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Whatever path and category are given, this returns the library folder, creating it if it
		/// is missing.
		/// </summary>
		public IPhotoFolder Add(string path, MediaFolderCategory category)
		{
			return LibraryFolder;
		}

		/// <summary>
		/// Reading LibraryFolder adds the library folder when none exists; reading CameraFolder
		/// only looks it up and creates nothing.
		/// </summary>
		public void InitDefaultFolders()
		{
			PhotoFolder f = this.LibraryFolder;
			f = this.CameraFolder;
		}

		public PhotoFolder CameraFolder
		{
			get
			{
				foreach (PhotoFolder folder in this)
				{
					if (folder.Category == MediaFolderCategory.Camera)
					{
						return folder;
					}
				}
				return null;
			}
		}

		IPhotoFolder IPhotoFolderList.CameraFolder
		{
			get { return this.CameraFolder; }
		}

		/// <summary>
		/// Never returns null: when no Library folder exists, it adds one with id 0, a new uid and
		/// a localized title.
		/// </summary>
		public PhotoFolder LibraryFolder
		{
			get
			{
				foreach (PhotoFolder folder in this)
				{
					if (folder.Category == MediaFolderCategory.Library)
					{
						return folder;
					}
				}
				PhotoFolder newFolder = new PhotoFolder(owner, 0, Guid.NewGuid(),
					ML.GetText("INF_PhotoLibrary", "Photo Library"), MediaFolderCategory.Library);
				ListAdd(newFolder);
				newFolder.AcceptChanges();
				return newFolder;
			}
		}

		/// <summary>
		/// Case-insensitive comparison against each folder's title; returns the first match, or
		/// null.
		/// </summary>
		public PhotoFolder Find(string path)
		{
			foreach (PhotoFolder folder in this)
			{
				if (string.Compare(folder.Path, path, true) == 0)
				{
					return folder;
				}
			}
			return null;
		}

		IPhotoFolder IPhotoFolderList.Find(string path)
		{
			return Find(path);
		}
		
		void IPhotoFolderList.Clear()
		{
			base.Clear();
		}

		bool IPhotoFolderList.Remove(IPhotoFolder value)
		{
			return base.Remove(value);
		}

		void IPhotoFolderList.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		IPhotoFolder IPhotoFolderList.this[int index]
		{
			get
			{
				return base[index];
			}
		}
	}
}
