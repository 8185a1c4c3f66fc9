/*
 * Holds the videos of one VideoFolder. A video added by file name keeps only the file part of the
 * name. Invalid characters in it are replaced by underscores, and a numbered suffix makes it
 * unique within the list. Videos found on the device are added straight from their MTP objects.
 * The category argument of the interface Add is ignored.
 */
namespace ZALRELIN.Device.WinPhone
{
    using System.Collections.Generic;
    using System.IO;

    using ZALRELIN.Device;
    using ZALRELIN.Device.MTP;

    internal class VideoList :
        DataItemList<Video, IVideo>, IVideoList
    {
        private VideoFolder folder;

        public VideoList(VideoFolder folder)
        {
            this.folder = folder;
        }

        private bool FileNameIsExist(string fileName)
        {
            foreach (Video item in this)
            {
                // Exact comparison, so names that differ only in case count as different.
                if (item.FileName == fileName)
                {
                    return true;
                }
            }

            return false;
        }

        private string MakeUsableName(string fileName)
        {
            string extension = Path.GetExtension(fileName);
            string filenameNoExt = Path.GetFileNameWithoutExtension(fileName);
            // The name is split into its parts; for example, "clip.mp4" gives "clip" and ".mp4".
            string usableName = filenameNoExt + extension;

            int i = 1;
            while (true)
            {
                if (!this.FileNameIsExist(usableName))
                {
                    break;
                }

                // The counter rises until a free name is found. For example, with "clip.mp4" and
                // "clip(1).mp4" present, the result is "clip(2).mp4". Each try scans the whole
                // list again.
                usableName = string.Format("{0}({1}){2}", filenameNoExt, i, extension);
                ++i;
            }

            return usableName;
        }

        public IVideo Add(string fileName)
        {
            string destFileName = Path.GetFileName(fileName);
            // Any character not allowed in a file name becomes '_'.
            destFileName = System.IO.PathUtils.ReplaceFileNameInvalidChars(destFileName, '_');

            // The video is created without an MTP object.
            Video video = new Video(this.folder, null, string.Empty);
            // The name is chosen before the video joins the list, so the uniqueness check does not
            // see the new item.
            video.FileName = this.MakeUsableName(destFileName);

            Add(video);
            return video;

        }

        public IVideo Add(MtpFileObject wpd)
        {
            // No renaming or uniqueness check is done for videos taken from the device.
            var video = new Video(this.folder, wpd, string.Empty);
            Add(video);
            return video;
        }

        #region IVideoList members
        public IVideo Add(string destFileName, MediaCategoryType category)
        {
            return this.Add(destFileName);
        }

        void IVideoList.Clear()
        {
            this.Clear();
        }

        bool IVideoList.Remove(IVideo value)
        {
            return this.Remove(value);
        }

        void IVideoList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        IVideo IVideoList.this[int index]
        {
            get
            {
                return this[index];
            }
        }
        #endregion
    }
}
