/*
 * Holds the Music items of one MusicManager. The manager is fixed at construction and handed out
 * through MusicManager, and the explicit IAudioList members forward to the DataItemList base.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    using ZALRELIN.Device.Backup;

    class MusicList : DataItemList<Music, IAudio>, IAudioList
    {
        private MusicManager owner;

        public MusicList(MusicManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Music.MusicManager reaches the manager through this property of its parent list.
        /// </summary>
        public MusicManager MusicManager
        {
            get { return owner; }
        }

        public IAudio Add(string destFileName)
        {
            throw new System.NotImplementedException();
        }

        public IAudio Add(string destFileName, MediaCategoryType category)
        {
            throw new System.NotImplementedException();
        }

        public IAudio Find(string path)
        {
            throw new System.NotImplementedException();
        }

        public IAudio Find(object id)
        {
            throw new System.NotImplementedException();
        }

        public IAudio Add(string destPath, string destFileName)
        {
            throw new System.NotImplementedException();
        }

        #region IAudioList Members


        IAudio IAudioList.this[int index]
        {
            // This and the other explicit members below call the base list directly, so IAudioList
            // callers see the same contents as the typed list.
            get { return base[index]; }
        }

        bool IAudioList.Contains(IAudio value)
        {
            return base.Contains(value);
        }

        void IAudioList.Clear()
        {
            base.Clear();
        }

        bool IAudioList.Remove(IAudio value)
        {
            return base.Remove(value);
        }

        void IAudioList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        #endregion
    }
}
