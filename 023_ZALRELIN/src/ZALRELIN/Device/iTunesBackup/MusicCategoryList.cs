/*
 * Keeps MusicCategory objects in a private List and exposes them through IAudioCategoryList,
 * forwarding count, removal, indexing, copying, enumeration and synchronization members to that
 * list; Find by title throws NotImplementedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZALRELIN;

using ZALRELIN.Device;

namespace ZALRELIN.Device.iTunesBackup
{
    class MusicCategoryList : IAudioCategoryList
    {
        private List<MusicCategory> list;

        public MusicCategoryList()
        {
            list = new List<MusicCategory>();
        }
        
        
        #region IList Members

        /// <summary>
        /// Returns the index the new item gets, which is the count before adding, e.g. 3 for a list
        /// that held 3 items.
        /// </summary>
        public int Add(MusicCategory value)
        {
            int index = list.Count;
            list.Add(value);
            return index;
        }

        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// The cast throws InvalidCastException for any other IAudioCategory implementation; null
        /// passes the cast and removes nothing.
        /// </summary>
        public void Remove(IAudioCategory value)
        {
            list.Remove((MusicCategory)value);
        }

        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        public IAudioCategory this[int index]
        {
            get { return list[index]; }
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// Goes through the non-generic ICollection so an untyped Array can be filled, starting at
        /// index.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            ((ICollection)list).CopyTo(array, index);
        }

        #endregion

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        #endregion

        #region IAudioCategoryList Members


        /// <summary>
        /// Same cast as Remove, so other IAudioCategory implementations throw InvalidCastException.
        /// </summary>
        public bool Contains(IAudioCategory value)
        {
            return list.Contains((MusicCategory)value);
        }

        public int Count
        {
            get { return list.Count; }
        }

        public bool IsSynchronized
        {
            get { return ((ICollection)list).IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return ((ICollection)list).SyncRoot; }
        }

        #endregion

        #region IAudioCategoryList Members


        public IAudioCategory Find(string title)
        {
            throw new NotImplementedException();
        }

        #endregion


    }
}
