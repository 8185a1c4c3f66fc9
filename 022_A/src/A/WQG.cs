/*
 * Keeps an ordered in-memory list of XQG playlists behind the JDI and ICollection interfaces, with
 * lookup by title and by index. Most members forward straight to the underlying List.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device;
using ZALRELIN.VirtualFS;
using System.Collections;
using System.Runtime.CompilerServices;

namespace A
{
    internal class WQG : JDI, ICollection
    {
        private List<XQG> playlists;

        public WQG()
        {
            this.playlists = new List<XQG>();
        }

        /// <summary>
        /// Returns the index the playlist lands at, which is the count before adding, so with three
        /// items it returns 3. Duplicates and null are accepted.
        /// </summary>
        public int I(XQG playlist)
        {
            int count = playlists.Count;
            playlists.Add(playlist);
            return count;
        }

        KDI JDI.OD(String title)
        {
            return OD(title);
        }

        /// <summary>
        /// Scans in list order and returns the first playlist whose title matches by ordinal string
        /// equality, or null when none does.
        /// </summary>
        public XQG OD(String title)
        {
            foreach (object item in this)
            {
                XQG playListFile = (XQG)item;
                if (playListFile.Title == title)
                {
                    return playListFile;
                }
            }
            return null;
        }

        public void Clear()
        {
            this.playlists.Clear();
        }

        /// <summary>
        /// Casts to XQG, so any other KDI type throws InvalidCastException; only the first matching
        /// entry is removed.
        /// </summary>
        public void RN(KDI item)
        {
            bool removed = this.playlists.Remove((XQG)item);
        }

        public void RemoveAt(int index)
        {
            this.playlists.RemoveAt(index);
        }

        /// <summary>
        /// IndexerName exposes this indexer under the property name SN instead of Item.
        /// </summary>
        [IndexerName("SN")]
        public KDI this[int index]
        {
            get { return this.playlists[index]; }
        }

        public void CopyTo(System.Array array, int index)
        {
            ((ICollection)this.playlists).CopyTo(array, index);
        }

        public IEnumerator GetEnumerator()
        {
            return this.playlists.GetEnumerator();
        }

        public bool QN(KDI item)
        {
            return this.playlists.Contains((XQG)item);
        }

        public int Count
        {
            get { return this.playlists.Count; }
        }

        public bool IsSynchronized
        {
            get { return ((ICollection)this.playlists).IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return ((ICollection)this.playlists).SyncRoot; }
        }
    }
}
