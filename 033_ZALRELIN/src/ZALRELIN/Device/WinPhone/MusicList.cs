/*
 * Keeps the phone's tracks as Music items. Tracks are added either from MTP objects found on load
 * or from a destination path for a later upload. Lookups scan the list linearly, by Path or by MTP
 * object ID, and the IAudioList members pass straight through to the base list.
 */
namespace ZALRELIN.Device.WinPhone
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using ZALRELIN.Device.MTP;

    internal class MusicList : DataItemList<Music, IAudio>, IAudioList
    {
        private MusicManager owner;

        public MusicList(MusicManager owner)
        {
            this.owner = owner;
        }

        public MusicManager MusicManager { get { return this.owner; } }

        public IAudio Add(MtpFileObject wpd)
        {
            var music = new Music(this, wpd);
            this.Add(music);
            return music;
        }

        /// <summary>
        /// Uses an exact, case-sensitive string match on each track's Path, which is the MTP full
        /// path when the track has an MTP object.
        /// </summary>
        private bool FileIsExist(string filePath) {
            string curfilePath;
            foreach (Music one in this) {
                curfilePath = one.Path;
                if (curfilePath == filePath) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns only a free file name, not a path. With "X\Music\song.mp3" the directory becomes
        /// "X/Music" and the first try is "song.mp3". If that is taken, it tries "song(1).mp3",
        /// then "song(2).mp3", until FileIsExist finds no match.
        /// </summary>
        private string MakeUsableName(string filePath) {
            int counter = 1;
            string baseDir = Path.GetDirectoryName(filePath);
            //替换文件分割的符号
            baseDir = baseDir.Replace('\\', '/');
            string extension = Path.GetExtension(filePath);
            string filename = Path.GetFileNameWithoutExtension(filePath);
            string newname = filename + extension;
            string newPath;
            while (true) {
                newPath = baseDir + "/" + newname;
                if (FileIsExist(newPath)) {
                    newname = string.Format("{0}({1}){2}", filename, counter, extension);
                } else {
                    break;
                }
                counter++;
            }
            return newname;
        }

        /// <summary>
        /// Only the file name of the argument survives, with invalid characters replaced by '_'.
        /// Until the storage info reports Synced, the folder is "Music" under the first MTP
        /// storage, the same folder Put uploads into; after that it is the storage info's music
        /// directory. The track gets id 0 and has no MTP object until it is uploaded.
        /// </summary>
        public IAudio Add(string destFilePath)
        {
            string filename = Path.GetFileName(destFilePath);
            filename = System.IO.PathUtils.ReplaceFileNameInvalidChars(filename, '_');
            string dir;
            if (owner.Device.StorageInfos.SyncState != SyncState.Synced)
            {
                dir = owner.Device.MTPDevice.StorageMtpObjects[0].FullPath + "/Music";
            }
            else
            {
                dir = owner.Device.StorageInfos.WINPHONE_DIRECTORY_MUSIC;
            }
            
            destFilePath = (dir + "/") + filename;

            var music = new Music(this, destFilePath, 0);
            music.FileName = filename;
            music.Path = destFilePath;
            Add(music);
            return music;
        }

        public IAudio Add(string destFileName, MediaCategoryType category)
        {
            // The category is not used; this is Add(string) with the same path.
            IAudio music = Add(destFileName);
            return music;
        }

        public IAudio Find(string path)
        {
            foreach (Music music in this)
            {
                if (music.Path == path)
                {
                    return music;
                }
            }

            return null;
        }

        public IAudio Find(object id)
        {
            foreach (Music music in this)
            {
                // The id is cast to string, so a non-string id throws InvalidCastException.
                if (music.Id == (string)id)
                {
                    return music;
                }
            }

            return null;
        }

        #region IAudioList members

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

        IAudio IAudioList.this[int index]
        {
            get { return base[index]; }
        }

        #endregion
    }
}
