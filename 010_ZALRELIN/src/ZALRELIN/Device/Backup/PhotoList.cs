/*
 * Holds the photos of one folder, creates new photos with ids from the manager-wide counter, and
 * marks its folder modified when one of its photos changes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Drawing;

using ZALRELIN.Device;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup {
    internal class PhotoList : ObjectKeyMediaList<Photo, IPhoto>, IPhotoList {
        private PhotoFolder folder;

        public PhotoList(PhotoFolder folder) {
            this.folder = folder;
        }

        /// <summary>
        /// Shortcut for a still image created now: both times get the same current local time.
        /// </summary>
        public IPhoto Add(string destFileName) {
            DateTime now = DateTime.Now;
            return this.Add(destFileName, MediaType.Image, now, now);
        }

        /// <summary>
        /// Invalid file-name characters are replaced before the name is combined with the folder
        /// path. The id is PhotoManager.maxId pre-incremented, so it is unique across folders, and
        /// the photo takes the folder's store medium.
        /// </summary>
        public IPhoto Add(string destFileName, MediaType mediaType, DateTime createTime, DateTime modifiedTime) {
            string fullName = System.IO.UnixPath.Combine(this.folder.Path, System.IO.PathUtils.ReplaceFileNameInvalidChars(destFileName));
            var owner = folder.Owner;
            Photo item = new Photo(this.folder, ++owner.maxId, fullName, mediaType, createTime, modifiedTime);
            item.StoreMedium = folder.StoreMedium;
            this.Add(item);
            return item;
        }

        /// <summary>
        /// Only property, attribute and id changes count; any other action returns early. The
        /// folder is marked modified only while it is Unchanged, so a folder in any other state
        /// keeps it.
        /// </summary>
        protected override void OnItemChanged(DataItemChangeEventArgs e) {
            base.OnItemChanged(e);
            if (e.Action != DataItemAction.AssignProperties &&
                e.Action != DataItemAction.SetAttribute &&
                e.Action != DataItemAction.AssignId)
                return;
            if (this.folder.ItemState == DataItemState.Unchanged)
                this.folder.SetModified();
        }

        #region IPhotoList implementations
        IPhoto IPhotoList.Find(object id) {
            return base.Find(id);
        }

        void IPhotoList.Clear() {
            this.Clear();
        }

        bool IPhotoList.Remove(IPhoto value) {
            return this.Remove(value);
        }
        #endregion

        #region IList<IPhoto> implementations
        void IPhotoList.RemoveAt(int index) {
            this.RemoveAt(index);
        }

        IPhoto IPhotoList.this[int index] {
            get { return this[index]; }
        }
        #endregion
    }
}
