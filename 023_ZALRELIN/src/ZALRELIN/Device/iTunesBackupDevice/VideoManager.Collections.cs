/*
 * The folder collection a VideoManager owns. It creates VideoFolder entries with increasing ids,
 * finds them by path or by category, and exposes the list through IVideoFolderList by forwarding
 * to the DataItemList base.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.iTunesBackupDevice.Serialization;
using ZALRELIN.Device.iTunesBackupDevice.Utility;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    internal class VideoFolderList : DataItemList<VideoFolder, IVideoFolder>, IVideoFolderList
    {
        public VideoFolderList(VideoManager owner)
        {
            this.owner = owner;
        }

        #region data member
        private VideoManager owner;
        #endregion

        #region method

        /// <summary>
        /// Last id handed out. Add pre-increments it, so the first folder gets 1, and ids are not
        /// reused after removals or Clear.
        /// </summary>
        private long maxId;
        #endregion

        #region IMediaFolderList 成员

        public IVideoFolder CameraFolder
        {
            get { return null; }
        }

        /// <summary>
        /// The path argument is not stored; the new folder gets only the next id and the category.
        /// </summary>
        public IVideoFolder Add(string path, MediaFolderCategory category)
        {
            VideoFolder result = new VideoFolder(owner, ++maxId, category);
            Add(result);
            return result;
        }

        public IVideoFolder Find(string path)
        {
            foreach (var item in this)
            {
                if (string.Equals(item.Path, path, StringComparison.CurrentCultureIgnoreCase))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first folder with that category, or null.
        /// </summary>
        public VideoFolder Find(MediaFolderCategory id)
        {
            foreach (VideoFolder item in this)
            {
                if (item.Category == id)
                {
                    return item;
                }
            }
            return null;
        }

        #endregion

        #region IVideoFolderList 成员

        IVideoFolder IVideoFolderList.this[int index]
        {
            get { return base[index]; }
        }

        void IVideoFolderList.Clear()
        {
            base.Clear();
        }

        bool IVideoFolderList.Remove(IVideoFolder value)
        {
            return base.Remove(value);
        }

        void IVideoFolderList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        #endregion
    }
}
