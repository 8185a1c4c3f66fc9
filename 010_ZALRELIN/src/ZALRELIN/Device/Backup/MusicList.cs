/*
 * Holds the device's Music items and lets callers look them up by object id or by path. Add turns
 * a file name into a device path, picks an id no current item uses, and appends a new track.
 * TotalSize adds up every track's size on each call. The explicit IAudioList members forward to
 * the inherited list operations.
 */
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    internal class MusicList : ObjectKeyMediaList<Music, IAudio>, IAudioList
    {
        /// <summary>
        /// Subfolder under the card root that receives files given without a directory.
        /// </summary>
        const string musicFolder = "Music";

        private MusicManager owner;
        /// <summary>
        /// Highest id handed out by Add; it starts at 0 and Add skips ids already held in the list.
        /// </summary>
        private long maxId;

        internal MusicList(MusicManager owner)
            : base()
        {
            this.owner = owner;
        }

        public IAudio Add(string destFileName)
        {
            return Add(destFileName, MediaCategoryType.Music);
        }

        public IAudio Add(string destFileName, MediaCategoryType category)
        {
            string path;
            // Example: "song.mp3" has no directory part, so invalid file-name characters are
            // replaced and the name becomes card root + "Music/song.mp3". A name such as
            // "x/song.mp3" keeps its own directory and goes through ReplacePathInvalidChars with '
            // '.
            if (string.IsNullOrEmpty(UnixPath.GetDirectoryName(destFileName)))
            {
                path = UnixPath.Combine(this.owner.Device.StorageInfos.Card.RootPath,
                    UnixPath.Combine(musicFolder,
                    PathUtils.ReplaceFileNameInvalidChars(destFileName)));
            }
            else
            {
                path = PathUtils.ReplacePathInvalidChars(destFileName,' ');
            }
            // maxId starts at 0 and is never set from loaded items, so this probe is what keeps
            // new ids clear of existing ones. Example: with ids 1 and 2 present and maxId 0, the
            // loop tries 1, then 2, then settles on 3.
            do { ++this.maxId; } while (this.Find((object)this.maxId) != null);
            Music item = new Music(this.owner, this.maxId,
                                   path, MediaCategoryType.Music);
            base.Add(item);
            return item;
        }

        IAudio IAudioList.Find(string path)
        {
            return this.Find(path);
        }

        IAudio IAudioList.Find(object id)
        {
            return this.Find(id);
        }

        bool IAudioList.Contains(IAudio value)
        {
            return this.Contains(value);
        }

        void IAudioList.Clear()
        {
            this.Clear();
        }

        bool IAudioList.Remove(IAudio value)
        {
            return this.Remove(value);
        }

        void IAudioList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        IAudio IAudioList.this[int index]
        {
            get { return this[index]; }
        }

        public long TotalSize
        {
            get 
            {
                long fileSize = 0;
                // Every item is enumerated on each get, and an empty list gives 0.
                foreach (IAudio music in this)
                {
                    fileSize += music.Size;
                }
                return fileSize; 
            }
        }
    }
}
