/*
 * Keeps the device's list of RJ folders, finds folders by path without regard to case, and creates
 * an Application-category folder on demand when none exists. JB normalises a path with IN.AB, then
 * builds and adds a folder carrying all DJH flags. The UNH interface members forward to the base
 * list or to these methods.
 */
namespace AndroidDevice
{
    using System.Collections;
    using System.Collections.Generic;
    using A;
    using ZALRELIN.Device;

    /// <summary>  
    /// 分类文件夹列表  
    /// </summary>  
    class MediaItemList : DataItemList<RJ, SNH>, UNH, ICollection, IEnumerable
    {
        private PJ i_Device;

        #region Property

        /// <summary>
        /// 获取分类文件夹，不存在时创建
        /// </summary>
        public RJ CategoryFolder
        {
            // Returns the first folder whose Category is Application. If there is none, it builds
            // one at IN.I of i_Device.GZ.YB.XO.CB and a fixed string, then adds it, so reading
            // this property can change the list.
            get
            {
                RJ itemFolder;
                using (IEnumerator<SNH> enumerator = ((IEnumerable<SNH>)this).GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        itemFolder = (RJ)enumerator.Current;
                        if (itemFolder.Category == QJH.Application)
                        {
                            return itemFolder;
                        }
                    }
                }
                RJ item = new RJ(
                    i_Device, IN.I(
                    i_Device.GZ.YB.XO.CB, UN.I(5620)),
                    QJH.Application, DJH.GetAll & ~DJH.HasFolderName);
                // The new folder is added with ListAdd rather than Add, and then YQ is called on
                // it.
                ListAdd(item);
                item.YQ();
                return item;
            }
        }

        SNH UNH.JT
        {
            get { return CategoryFolder; }
        }

        SNH UNH.this[int index]
        {
            get { return base[index]; }
        }

        #endregion

        internal MediaItemList(PJ device)
        {
            i_Device = device;
        }

        #region Method

        /// <summary>
        /// 创建文件夹项
        /// </summary>
        /// <param name="filePath">文件夹路径</param>
        /// <param name="category"></param>
        /// <returns></returns>
        public SNH JB(string filePath, QJH category)
        {
            filePath = IN.AB(filePath);
            RJ item = new RJ(i_Device, filePath, category, DJH.GetAll);
            Add(item);
            return item;
        }

        /// <summary>
        /// 按路径查找文件夹
        /// </summary>
        /// <param name="path">路径</param>
        /// <returns>找到的文件夹，没有时为null</returns>
        public RJ FindByPath(string path)
        {
            RJ folder;
            using (IEnumerator<SNH> enumerator = ((IEnumerable<SNH>)this).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    folder = (RJ)enumerator.Current;
                    // The comparison ignores case under the current culture, so "/sdcard/Movies"
                    // matches "/SDCARD/movies". The first match wins and null means none was
                    // found.
                    if (string.Compare(folder.NC, path, true) == 0)
                    {
                        return folder;
                    }
                }
            }
            return null;
        }

        SNH UNH.UD(string path)
        {
            return FindByPath(path);
        }

        /// <summary>
        /// 释放
        /// </summary>
        void UNH.Clear()
        {
            base.Clear();
        }

        bool UNH.UL(SNH item)
        {
            return base.Remove(item);
        }

        void UNH.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        #endregion
    }
}
