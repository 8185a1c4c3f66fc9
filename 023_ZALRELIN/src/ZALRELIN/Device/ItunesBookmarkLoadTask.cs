using System.Linq;
using System.Data.SqlClient;
using System.Data.SQLite;
using ZALRELIN.Tasks;
using ZALRELIN.Device.iTunesBackup;
namespace ZALRELIN.Device
{
    /// <summary>
    /// A task that loads the bookmarks of a device backup from its bookmark database.
    /// </summary>
    partial class ItunesBookmarkLoadTask : ITK
    {
        ItunesBookmarks _BkSrc;
        string _BkFilePath;
        /// <summary>
        /// A task that loads the bookmarks of a device backup from its bookmark database.
        /// </summary>
        /// <param name="source">The bookmarks to fill</param>
        /// <param name="bkFilePath">Bookmark database file path</param>
        public ItunesBookmarkLoadTask(ItunesBookmarks source, string bkFilePath)
        {
            _BkSrc = source;
            _BkFilePath = bkFilePath;
        }
        /// <summary>
        /// Runs the task.
        /// </summary>
        /// <param name="state">Not used.</param>
        /// <returns>A result of an operation</returns>
        protected override bool I(object state)
        {
            return Load();
        }
        /// <summary>
        /// Opens the bookmark database and loads its data.
        /// </summary>
        /// <returns></returns>
        private bool Load()
        {
            bool _result;
            #region Loading

            // The reader is disposed after loading, even if VF throws. The second argument comes
            // from the device, not from the path.
            using (ASB _file = new FSB(_BkFilePath, _BkSrc.Device.SC.IU))
            {
                _result = VF(_file);
            }
            #endregion
            return _result;
        }
    }
}
