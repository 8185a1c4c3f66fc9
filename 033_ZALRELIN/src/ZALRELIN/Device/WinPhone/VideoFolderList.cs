/*
 * Keeps the video folders of a VideoManager and maps requested folder paths onto the device's
 * storage layout. Add rewrites a path so that it sits under a "Videos" directory of a known
 * storage root. If a folder with the resulting path already exists, compared without regard to
 * case, that folder is reused. AddSelf adds a folder exactly as given, without that mapping, and
 * the manager uses it while loading. New folders are accepted at once, so they are not reported as
 * pending additions.
 */
namespace ZALRELIN.Device.WinPhone
{
    using System.Collections.Generic;
    using System.IO;

    using ZALRELIN.Device;
    using ZALRELIN.Device.MTP;

    using StringComparison = System.StringComparison;

    internal class VideoFolderList :
        DataItemList<VideoFolder, IVideoFolder>, IVideoFolderList
    {
        private VideoManager owner;
        public VideoFolderList(VideoManager owner)
        {
            this.owner = owner;
        }

        public IVideoFolder AddSelf(string path, MediaFolderCategory category)
        {
            // No duplicate check is made, so calling this twice with the same path gives two
            // folders.
            var item = new VideoFolder(this.owner, path, category);
            Add(item);
            AcceptChanges();
            return item;
        }

        #region IVideoFolderList Members

        public IVideoFolder Add(string path, MediaFolderCategory category)
        {
            // The raw path is looked up first, and a match skips all the mapping below.
            var folder = this.Find(path);
            if (folder == null)
            {
                // Storage 0 is the fallback root, so this expects the device to report at least
                // one storage.
                MtpObject mtpObject = this.owner.Device.MTPDevice.StorageMtpObjects[0];

                if (string.IsNullOrEmpty(path))
                {
                    // For example, root "/A" gives "/A/Videos".
                    path = mtpObject.FullPath + "/Videos";
                }
                else
                {
                    bool isMnt = false;
                    string fileName = Path.GetFileName(path);
                    var pathMnt = path;
                    // The compared prefix is as long as storage 0's root. For example, root "/A"
                    // and path "/A/Clips" give pathMnt "/A". A path no longer than that root is
                    // compared whole.
                    if (path.Length > mtpObject.FullPath.Length)
                    {
                        pathMnt = path.Substring(0, mtpObject.FullPath.Length);
                    }

                    foreach (var item in this.owner.Device.MTPDevice.StorageMtpObjects)
                    {
                        // Culture-sensitive and case-sensitive, unlike Find, which ignores case.
                        if (string.Compare(pathMnt, item.FullPath) == 0)
                        {
                            isMnt = true;
                            break;
                        }
                    }


                    if (!isMnt)
                    {
                        // With an unknown root only the last segment is kept; for example,
                        // "/Z/Clips" becomes "/A/Videos/Clips" under storage 0.
                        path = mtpObject.FullPath + "/Videos/" + fileName;
                    }
                    else
                    {
                        string audios = "Videos";
                        // Under a known root, a path ending in "Videos" maps to that root's Videos
                        // directory. For example, "/A/Videos" and "/A/X/Videos" both become
                        // "/A/Videos", while "/A/Clips" becomes "/A/Videos/Clips".
                        if (string.Compare(audios, fileName) == 0)
                        {
                            path = pathMnt + "/" + fileName;
                        }
                        else
                        {
                            path = pathMnt + "/Videos/" + fileName;
                        }
                    }
                }
                // The path built here is searched for again before a new folder is added.
                folder = this.Find(path);
                if (folder == null)
                {
                    folder = new VideoFolder(this.owner, path, category);

                    this.Add(folder);
                    AcceptChanges();
                }
            }

            return folder;
        }

        public IVideoFolder Find(string path)
        {
            foreach (IVideoFolder folder in this)
            {
                // Compares without regard to case under the current culture, and the first match
                // wins.
                if (string.Equals(folder.Path, path, StringComparison.CurrentCultureIgnoreCase))
                {
                    return folder;
                }
            }

            return null;
        }

        public VideoFolder Find(MediaFolderCategory id)
        {
            foreach (VideoFolder folder in this)
            {
                // Returns the first folder with that category.
                if (folder.Category == id)
                {
                    return folder;
                }
            }

            return null;
        }

        public IVideoFolder CameraFolder
        {
            // Always null, so no camera folder is reported.
            get { return null; }
        }

        void IVideoFolderList.Clear()
        {
            this.Clear();
        }

        bool IVideoFolderList.Remove(IVideoFolder value)
        {
            return this.Remove(value);
        }

        void IVideoFolderList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        IVideoFolder IVideoFolderList.this[int index]
        {
            get
            {
                return this[index];
            }
        }
        #endregion
    }
}
