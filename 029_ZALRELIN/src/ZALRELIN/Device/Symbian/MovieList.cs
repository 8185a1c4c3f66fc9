/*
 * Holds the Movie items of one MovieFolder. AddMovie is the only member here that adds items,
 * building each Movie from the owning folder, the file manager and the file entry. Find and both
 * Add overloads throw NotSupportedException, because Add(fileName) forwards to the two-argument
 * overload.
 */
using ZALRELIN.Device;

namespace ZALRELIN.Device.Symbian
{
    internal class MovieList: DataItemList<Movie, IVideo>, IVideoList
    {
        private MovieFolder folder;

        public MovieList(MovieFolder folder)
        {
            this.folder = folder;
        }
        #region IVideoList Members

        public IVideo Find(object id)
        {
            throw new System.NotSupportedException();
        }

        public IVideo Add(string fileName)
        {
            return this.Add(fileName, MediaCategoryType.Work);
        }

        public IVideo AddMovie(IDeviceFileInfo fileInfo, FileManager fileManager)
        {
            // Each movie receives the folder passed to the constructor, so all items in this list
            // point back to the same folder.
            Movie movie = new Movie(folder, fileManager, fileInfo);
            this.Add(movie);
            return movie;
        }

        public IVideo Add(string destFileName, MediaCategoryType category)
        {
            throw new System.NotSupportedException();
        }

        void IVideoList.Clear()
        {
            this.Clear();
        }

        bool IVideoList.Remove(IVideo value)
        {
            return this.Remove(value);
        }

        void IVideoList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        IVideo IVideoList.this[int index]
        {
            get { return this[index]; }
        }
        #endregion
    }
}
