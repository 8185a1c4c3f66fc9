using System;
using MediaTagLib;

namespace ZALRELIN.Device.IOS
{
	internal class MovieList : DataItemList<Movie, IVideo>, IVideoList
	{
        MovieFolder folder;

        public MovieList(MovieFolder folder)
		{
            this.folder = folder;
		}

        public IVideo Add(string fileName)
        {
            return Add(fileName, MediaCategoryType.Video);
        }

		public IVideo Add(string fileName, MediaCategoryType category)
		{
            long id;
            // The media id is reserved in the database now; the file is uploaded when the movie is
            // saved.
            folder.MovieManager.MediaDB.BeginAddMedia(out id, IOSMediaManager.CategoryToDBCategory(category));
            // The added time is the local time at which the movie is added to the list.
            Movie movie = new Movie(id, fileName, category, DateTime.Now);
            Add(movie);
            return movie;
		}

		/// <summary>
		/// Raises the ItemChanged event.
		/// </summary>
		protected override void OnItemChanged(DataItemChangeEventArgs e)
		{
			base.OnItemChanged(e);

			// Setting the parent on add and commit lets each movie reach the movie manager through
			// its folder.
			if (e.Action == DataItemAction.Added || e.Action == DataItemAction.Commit)
			{
                Movie movie = (Movie)e.DataItem;
                movie.Parent = folder;
			}
		}
        #region IHamdheldItemList Members

        /// <summary>
        /// Clear the collection contents.
        /// </summary>
        void IVideoList.Clear()
        {
            base.Clear();
        }

        /// <summary>
        /// Remove an element from the collections.
        /// </summary>
        bool IVideoList.Remove(IVideo value)
        {
            return base.Remove(value);
        }

        /// <summary>
        /// Renove the element at given index of the collection.
        /// </summary>
        void IVideoList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        /// <summary>
        /// Get the element at the specifed index.
        /// </summary>
        IVideo IVideoList.this[int index]
        {
            get { return base[index]; }
        }
        #endregion
	}
}
