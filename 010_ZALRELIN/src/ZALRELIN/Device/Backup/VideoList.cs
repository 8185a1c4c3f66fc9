/*
 * Holds the videos of one folder. Add builds the full path from the folder path and the cleaned
 * file name, picks the next free id, and copies the folder's storage medium onto the new video.
 * Once the folder is in the Loaded state, any add, remove or update in the list marks the folder
 * as modified, so VideoManager knows there is something to save.
 */
using System;
using System.Collections.Generic;
using System.IO;

using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    internal class VideoList : ObjectKeyMediaList<Video, IVideo>, IVideoList
    {
        private VideoFolder folder;

        /// <summary>
        /// This counter is not seeded when the list is loaded, which is why Add skips ids that are
        /// already present.
        /// </summary>
        private long maxId = 0;

        public VideoList(VideoFolder folder)
        {
            this.folder = folder;
        }

        public IVideo Add(string destFileName)
        {
            return Add(destFileName, MediaCategoryType.Video);
        }

        public IVideo Add(string destFileName, MediaCategoryType category)
        {
            string fullName = UnixPath.Combine(folder.Path, PathUtils.ReplaceFileNameInvalidChars(destFileName));

            // Ids count up from 1 per list and skip ids already held by loaded videos.
            do { ++maxId; } while (Find((object)maxId) != null);
            // After the loop, maxId is the first free id above the previous value. For example,
            // with loaded ids 1, 2 and 5, successive Adds get 3, 4 and then 6.
            Video item = new Video(folder, maxId, fullName, category);

            // New videos take the medium that the folder worked out from its own path when it was
            // constructed.
            item.StoreMedium = folder.StoreMedium;

            Add(item);

            return item;
        }

        protected override void OnItemChanged(DataItemChangeEventArgs e)
        {
            base.OnItemChanged(e);

            switch (e.Action)
            {
                case DataItemAction.Add:
                case DataItemAction.Remove:
                case DataItemAction.Update:
                    // Only a folder in the Loaded state is marked modified. Folders in any other
                    // state are left as they are.
                    if (folder.ItemState == DataItemState.Loaded)
                    {
                        folder.SetModified();
                    }
                    break;
            }
        }

        #region IVideoList
        void IVideoList.Clear()
        {
            base.Clear();
        }

        bool IVideoList.Remove(IVideo value)
        {
            return base.Remove(value);
        }

        void IVideoList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IVideo IVideoList.this[int index]
        {
            get { return base[index]; }
        }
        #endregion
    }
}
