/*
 * Holds an int id and a title for an audio category, both set once by the constructor and read
 * back through IAudioCategory.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    using ZALRELIN.Device.Backup;

    class MusicCategory : IAudioCategory, ILongIdKeyDataItem
    {
        int id;
        string title;

        public MusicCategory(int id, string title)
        {
            this.id = id;
            this.title = title;
        }

        #region IDataItem Members

        long ILongIdKeyDataItem.Id
        {
            get { throw new System.NotImplementedException(); }
        }

        #endregion

        #region IAudioCategory Members

        public string Title
        {
            get { return this.title; }
        }

        /// <summary>
        /// The public Id is an int, separate from the explicit long id of ILongIdKeyDataItem.
        /// </summary>
        public int Id
        {
            get { return this.id; }
        }

        #endregion
    }
}
