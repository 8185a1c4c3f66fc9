/*
 * Keeps audio categories in a List of MusicCategory and exposes them through IAudioCategoryList
 * and ICollection, forwarding each call to the inner list.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    class MusicCategoryList : IAudioCategoryList
    {
        List<MusicCategory> list;

        public MusicCategoryList()
        {
            this.list = new List<MusicCategory>();
        }

        #region IAudioCategoryList Members

        public IAudioCategory this[int index]
        {
            get { return this.list[index]; }
        }

        public int Count
        {
            get { return this.list.Count; }
        }

        #endregion

        #region ICollection Members

        public bool IsSynchronized
        {
            // Both synchronisation members come from the inner List through its ICollection
            // implementation.
            get { return ((ICollection)this.list).IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return ((ICollection)this.list).SyncRoot; }
        }

        #endregion

        public int Add(MusicCategory value)
        {
            // The count before adding is the new item's index, e.g. with three items Add returns
            // 3.
            int index = this.list.Count;
            this.list.Add(value);
            return index;
        }

        public void Clear()
        {
            this.list.Clear();
        }

        public void Remove(IAudioCategory value)
        {
            // Casts to MusicCategory, so any other IAudioCategory implementation throws
            // InvalidCastException while null passes the cast; the same holds for Contains.
            this.list.Remove((MusicCategory)value);
        }

        public void RemoveAt(int index)
        {
            this.list.RemoveAt(index);
        }

        public void CopyTo(Array array, int index)
        {
            ((ICollection)this.list).CopyTo(array, index);
        }

        public IEnumerator GetEnumerator()
        {
            return this.list.GetEnumerator();
        }

        public bool Contains(IAudioCategory value)
        {
            return this.list.Contains((MusicCategory)value);
        }

        public IAudioCategory Find(string title)
        {
            throw new NotImplementedException();
        }
    }
}
