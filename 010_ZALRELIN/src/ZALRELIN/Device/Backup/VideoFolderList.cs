/*
 * Holds all video folders of one VideoManager. Add normalizes the path's separators and creates a
 * folder with the next id. The CameraFolder getter returns the first folder in the Camera
 * category, or creates one under the card root named "DCIM" if none exists, so it can change the
 * list as a side effect. The two totals walk every folder's video list.
 */
using System;
using System.Collections.Generic;
using System.IO;

using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// Video folders of one manager; ids count up from 1, past the loaded folders' ids, and are
    /// never reused within this instance.
    /// </summary>
    internal class VideoFolderList : DataItemList<VideoFolder, IVideoFolder>, IVideoFolderList
    {
        private VideoManager owner;
        /// <summary>
        /// Left internal so that VideoManager.OnLoad can raise it to the largest loaded folder id.
        /// This keeps new ids from clashing with loaded ones.
        /// </summary>
        internal long maxId = 0;

        public VideoFolderList(VideoManager owner)
        {
            this.owner = owner;
        }

        public IVideoFolder Add(string path, MediaFolderCategory category)
        {
            // Only Add normalizes separators. Find compares paths as given, so callers should pass
            // paths in the same normalized form.
            path = UnixPath.PathRepaceDirectorySeperatorChars(path);

            VideoFolder folder = new VideoFolder(owner, ++maxId, path, category);
            Add(folder);

            return folder;
        }

        public IVideoFolder Find(string path)
        {
            foreach (IVideoFolder folder in this)
            {
                // The comparison ignores case under the current culture, so "Card/DCIM" matches
                // "card/dcim". The first match is returned, or null if none matches.
                if (string.Equals(folder.Path, path, StringComparison.CurrentCultureIgnoreCase))
                {
                    return folder;
                }
            }
            return null;
        }

        public VideoFolder CameraFolder
        {
            get
            {
                // The first Camera folder in list order wins, and a folder is created only when
                // none exists, so this getter never returns null.
                foreach (VideoFolder folder in this)
                {
                    if (folder.Category == MediaFolderCategory.Camera)
                    {
                        return folder;
                    }
                }

                // The new folder is added with ListAdd and then AcceptChanges, the same pair
                // VideoManager.OnLoad uses for loaded folders. The folder gets the next id, and
                // its path joins the card root path with "DCIM".
                VideoFolder newFolder = new VideoFolder(owner, ++maxId,
                    UnixPath.Combine(owner.Device.StorageInfos.Card.RootPath, "DCIM"), MediaFolderCategory.Camera);
                this.ListAdd(newFolder);
                newFolder.AcceptChanges();

                return newFolder;
            }
        }

        IVideoFolder IVideoFolderList.CameraFolder
        {
            get
            {
                return this.CameraFolder;
            }
        }

        /// <summary>
        /// Unlike CameraFolder, this lookup never creates a folder and returns null when no folder
        /// has the category.
        /// </summary>
        public VideoFolder Find(MediaFolderCategory id)
        {
            foreach (VideoFolder folder in this)
            {
                if (folder.Category == id)
                {
                    return folder;
                }
            }
            return null;
        }

        #region IVideoCapacitability

        public int VideoCount
        {
            get
            {
                int value = 0;

                foreach (IVideoFolder folder in this)
                {
                    value += folder.Items.Count;
                }

                return value;
            }
        }

        public long TotalSize
        {
            get
            {
                long value = 0;

                foreach (IVideoFolder folder in this)
                {
                    // Each item is cast to Video to read its Size, so every list must hold Video
                    // objects. For example, folders holding videos of 10 MB and of 5 MB plus 3 MB
                    // give a total of 18 MB.
                    foreach (Video video in folder.Items)
                    {
                        value += video.Size;
                    };
                }

                return value;
            }
        }

        #endregion

        #region IMediaFolderList 成员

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

        IVideoFolder IVideoFolderList.this[int index]
        {
            get { return base[index]; }
        }
        #endregion
    }
}
