/*
 * Holds the Music items built during a device scan and exposes them through IAudioList.
 * MusicManager adds entries with AddMusic, passing the file listing and the FileManager each item
 * will use for transfers. The IAudioList members that add or look up by path or id throw or return
 * nothing, and the explicit members forward to the DataItemList base.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.Symbian
{
    internal class MusicList : DataItemList<Music, IAudio>, IAudioList
    {
        public MusicList()
        {
        }

        /// <summary>
        /// Builds a Music from the listing, appends it without checking for duplicates, and returns
        /// it so the caller can accept its changes.
        /// </summary>
        public IAudio AddMusic(IDeviceFileInfo fileInfo, FileManager fileManager)
        {
            Music song = new Music(fileManager, fileInfo);
            this.Add(song);
            return song;
        }

        #region IAudioList 成员

        /// <summary>
        /// Forwards to the category overload, which throws NotSupportedException, so this call
        /// throws too.
        /// </summary>
        public IAudio Add(string fileName)
        {
            return this.Add(fileName, MediaCategoryType.Music);
        }

        public IAudio Add(string destFileName, MediaCategoryType category)
        {
            throw new NotSupportedException();
        }
        public IAudio Add(string sMusicPath, string destFileName)
        {
            return null;
        }

        public IAudio Find(string path)
        {
            throw new NotSupportedException();
        }

        public IAudio Find(object id)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The explicit interface members pass straight through to the base list, so the IAudioList
        /// view and the typed list share one set of items.
        /// </summary>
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
