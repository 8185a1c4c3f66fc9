namespace A
{
    using System;
    using System.Collections.Generic;
    
    /// <summary>媒体文件夹集合</summary>
    /// <remarks>包含所有的媒体文件夹，注意获取指定文件夹的集合</remarks>
    internal class VideoFolderEntryList : ZALRELIN.Device.DataItemList<VideoFolderEntry, CDI>, EDI, System.Collections.ICollection, System.Collections.IEnumerable, HWH
    {
        private VideoStore library;
        
        private System.Int64 lastId;

        public VideoFolderEntryList(VideoStore I)
        {
            library = I;
        }
        
        /// <summary>添加一个媒体文件夹</summary>
        /// <param name="Z">媒体文件夹的类型</param>
        public CDI I(System.String I, EYH Z)
        {
            // The path is passed through RPK.FB before the folder is built, so the stored path is
            // that form rather than the caller's text.
            I = RPK.FB(I);
            VideoFolderEntry folder = new VideoFolderEntry(library, ++(lastId), I, Z);
            this.Add(folder);
            return folder;
        }

        public CDI OD(System.String I)
        {
            System.Collections.Generic.IEnumerator<CDI> enumerator = ((System.Collections.Generic.IEnumerable<CDI>)(this)).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    CDI folder = ((CDI)(enumerator.Current));
                    // The path match uses a current-culture, case-insensitive comparison, so
                    // "Pictures/Camera" and "pictures/camera" find the same folder. The first
                    // match is returned, or null if none matches.
                    if ((System.String.Equals(((CYH)(folder)).LB, I, System.StringComparison.CurrentCultureIgnoreCase)))
                    {
                        return folder;
                    }
                }
            }
            finally
            {
                if ((enumerator != null))
                {
                    enumerator.Dispose();
                }
            }
            return null;
        }

        public VideoFolderEntry IBB
        {
            get
            {
                System.Collections.Generic.IEnumerator<CDI> enumerator = ((System.Collections.Generic.IEnumerable<CDI>)(this)).GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        // JMB.I turns each entry into a VideoFolderEntry before its RM category is
                        // checked.
                        VideoFolderEntry folder = JMB.I(((CDI)(enumerator.Current)));
                        if ((folder.RM == EYH.LogicalRoot))
                        {
                            return folder;
                        }
                    }
                }
                finally
                {
                    if ((enumerator != null))
                    {
                        enumerator.Dispose();
                    }
                }
                // When no root is found, a new LogicalRoot folder is built with the path RPK.AB of
                // the UQ storage name and "Pictures". It is added with ListAdd rather than Add,
                // and AU is then called on it, which also accepts its item list's changes. Later
                // reads find it in the loop and return the same instance.
                VideoFolderEntry root = new VideoFolderEntry(library, ++(lastId), RPK.AB(library.PS.CC.UQ.CB, ("Pictures")), EYH.LogicalRoot);
                this.ListAdd(root);
                root.AU();
                return root;
            }
        }
        
        CDI EDI.IBB
        {
            get
            {
                return this.IBB;
            }
        }
        
        /// <summary>查找指定的媒体文件夹</summary>
        /// <param name="I">媒体文件夹类型</param>
        public VideoFolderEntry OD(EYH I)
        {
            // Returns the first folder whose RM equals the given category, or null; unlike IBB, it
            // never creates one.
            System.Collections.Generic.IEnumerator<CDI> enumerator = ((System.Collections.Generic.IEnumerable<CDI>)(this)).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    VideoFolderEntry folder = JMB.I(((CDI)(enumerator.Current)));
                    if ((folder.RM == I))
                    {
                        return folder;
                    }
                }
            }
            finally
            {
                if ((enumerator != null))
                {
                    enumerator.Dispose();
                }
            }
            return null;
        }
        
        /// <summary>媒体项的总数量</summary>
        public System.Int32 NM
        {
            get
            {
                System.Int32 count = 0;
                System.Collections.Generic.IEnumerator<CDI> enumerator = ((System.Collections.Generic.IEnumerable<CDI>)(this)).GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        CDI folder = ((CDI)(enumerator.Current));
                        // Each folder's item list is counted through ICollection.Count; for
                        // example, folders with 3, 0 and 5 items give 8.
                        count = (count + ((System.Collections.ICollection)(folder.HBB)).Count);
                    }
                }
                finally
                {
                    if ((enumerator != null))
                    {
                        enumerator.Dispose();
                    }
                }
                return count;
            }
        }
        
        /// <summary>媒体项的总大小</summary>
        public System.Int64 NHB
        {
            get
            {
                System.Int64 size = 0;
                System.Collections.Generic.IEnumerator<CDI> enumerator = ((System.Collections.Generic.IEnumerable<CDI>)(this)).GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        CDI folder = ((CDI)(enumerator.Current));
                        System.Collections.IEnumerator items = ((System.Collections.IEnumerable)(folder.HBB)).GetEnumerator();
                        try
                        {
                            while (items.MoveNext())
                            {
                                // KMB.I turns each item into a VideoEntry, and its QB size is
                                // added to the Int64 total; for example, sizes 1000 and 2500 give
                                // 3500.
                                VideoEntry item = KMB.I(items.Current);
                                size = (size + item.QB);
                            }
                        }
                        finally
                        {
                            // The non-generic enumerator is disposed only when it implements
                            // IDisposable.
                            System.IDisposable disposable;
                            if ((disposable = (items as System.IDisposable)) != null)
                            {
                                disposable.Dispose();
                            }
                        }
                    }
                }
                finally
                {
                    if ((enumerator != null))
                    {
                        enumerator.Dispose();
                    }
                }
                return size;
            }
        }
        
        void EDI.Clear()
        {
            base.Clear();
        }
        
        Boolean EDI.RN(CDI I)
        {
            return base.Remove(I);
        }
        
        void EDI.RemoveAt(Int32 I)
        {
            base.RemoveAt(I);
        }
        
        CDI EDI.get_SN(Int32 I)
        {
            return base[I];
        }
    }
}
