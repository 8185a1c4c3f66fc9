using System;
using ZALRELIN.Device;
using MediaTagLib;

namespace ZALRELIN.Device.IOS
{
	/// <summary>
	/// Video folder collection.
	/// </summary>
	internal class MovieFolderList : DataItemList<MovieFolder, IVideoFolder>, IVideoFolderList
	{
		IOSMovieManager owner;

		/// <summary>
		/// Initialize a instance of MovieFolderList.
		/// </summary>
		internal MovieFolderList(IOSMovieManager owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Add a media folder into current collection.
		/// </summary>
		public IVideoFolder Add(string path, MediaFolderCategory category)
		{
            long id;

            // The database reserves the playlist id up front; the playlist itself is created when
            // the folder is saved.
            owner.MediaDB.BeginAddPlaylist(out id);
            // The path argument becomes the folder title; the folder's Path is its id.
            MovieFolder folder = new MovieFolder(id, path, category, MediaAttributes.CanErase | MediaAttributes.CanRename | MediaAttributes.NewAdded);
			Add(folder);

			return folder;
		}

		/// <summary>
		/// Get the camera roll folder, if the folder doesn't exist, create it.
		/// </summary>
		public MovieFolder CameraFolder
		{
			get
			{
                // The first camera-roll folder is returned; if there is none, a new "Camera"
                // folder is added, so reading this property can change the collection.
                foreach (MovieFolder folder in this)
				{
					if (folder.Category == MediaFolderCategory.CameraRoll)
						return folder;
				}
				return (MovieFolder)(Add("Camera", MediaFolderCategory.CameraRoll));
			}
		}

        IVideoFolder IVideoFolderList.CameraFolder
        {
            get
            {
                return CameraFolder;
            }
        }

		/// <summary>
		/// Find a folder by path.
		/// If the folder can't be found, return null.
		/// </summary>
		public MovieFolder Find(string path)
		{
            foreach (MovieFolder folder in this)
			{
				// Path matching ignores case.
				if (string.Compare(folder.Path, path, true) == 0)
					return folder;
			}
			return null;
		}

        IVideoFolder IVideoFolderList.Find(string path)
        {
            return Find(path);
        }

		/// <summary>
		/// Raises the ItemChanged event.
		/// </summary>
		protected override void OnItemChanged(DataItemChangeEventArgs e)
		{
			base.OnItemChanged(e);

			// The parent is set on add and on commit so every folder in the list can reach the
			// movie manager.
			if (e.Action == DataItemAction.Added || e.Action == DataItemAction.Commit)
			{
                MovieFolder folder = (MovieFolder)e.DataItem;
				folder.Parent = this;
			}
		}
		#region IHandheldObjectCollection Members

		/// <summary>
		/// Get the movie manager.
		/// </summary>
		public IOSMovieManager MovieManager
		{
			get { return owner; }
		}
		#endregion

        #region IHamdheldItemList Members

        /// <summary>
        /// Clear the collection contents.
        /// </summary>
        void IVideoFolderList.Clear()
        {
            base.Clear();
        }

        /// <summary>
        /// Remove an element from the collections.
        /// </summary>
        bool IVideoFolderList.Remove(IVideoFolder value)
        {
            return base.Remove(value);
        }

        /// <summary>
        /// Renove the element at given index of the collection.
        /// </summary>
        void IVideoFolderList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        /// <summary>
        /// Get the element at the specifed index.
        /// </summary>
        IVideoFolder IVideoFolderList.this[int index]
        {
            get { return base[index]; }
        }
        #endregion
	}
}
