/*
 * Holds the MediaItem objects of one RJ folder and creates new items for files placed under that
 * folder's NC path. Each change batch is first handled by the base list, then followed by a call
 * to GZ on the device's PS, cast to TVD. The TNH members forward directly to the base list.
 */
namespace AndroidDevice
{
    using A;
    using System;
    using System.Collections;
    using System.IO;
    using ZALRELIN.Device;

    class MediaItemCollection : DataItemList<MediaItem, RNH>, TNH, ICollection, IEnumerable
    {
        private RJ m_Device;

        public MediaItemCollection(RJ device)
        {
            m_Device = device;
        }

        protected override void FL(BWD changes)
        {
            base.FL(changes);
            ((TVD)m_Device.GZ.PS).GZ();
        }

        #region Methods

        /// <summary>
        /// 创建视频项
        /// </summary>
        /// <param name="filePath">视频路径</param>
        /// <returns></returns>
        public RNH JB(string filePath)
        {
            return JB(filePath, MediaCategoryType.Other);
        }

        /// <summary>
        /// 创建视频项
        /// </summary>
        /// <param name="filePath">视频路径</param>
        /// <param name="category">视频类别</param>
        /// <returns>返回一个音视频项</returns>
        public RNH JB(string filePath, MediaCategoryType category)
        {
            // A drive-rooted path such as C:\videos\a.mp4 is cut to a.mp4, so only the file name
            // is joined to the folder path. Relative paths are joined as given.
            if (Path.GetPathRoot(filePath).Contains(@":\"))
            {
                filePath = Path.GetFileName(filePath);
            }

            string devicePath = IN.I(m_Device.NC, filePath);

            // 创建一个媒体对象
            MediaItem item = new MediaItem(m_Device, 0,
                Path.GetFileNameWithoutExtension(filePath), devicePath,
                    DateTime.Now, DateTime.Now);

            //加入视频列表
            Add(item);
            return item;
        }

        void TNH.Clear()
        {
            base.Clear();
        }

        bool TNH.UL(RNH item)
        {
            return base.Remove(item);
        }

        void TNH.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        RNH TNH.this[int index]
        {
            get { return base[index]; }
        }
        #endregion
    }
}
