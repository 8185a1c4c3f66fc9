/*
 * Wraps a List of MusicCategory behind IAudioCategoryList and forwards each operation to that
 * list. Lookups and removals take an IAudioCategory and cast it back to MusicCategory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZALRELIN.Device;

namespace ZALRELIN.Device.WinPhone
{
    class MusicCategoryList  :  IAudioCategoryList
    {
        List<MusicCategory> list;

        public MusicCategoryList()
        {
            list = new List<MusicCategory>();
        }

        #region IList Members

        /// <summary>
        /// Returns the index the item lands at, which is the count before adding: with three items
        /// already held, the new one gets index 3.
        /// </summary>
        public int Add(MusicCategory value)
        {
            int result = list.Count;
            list.Add(value);
            return result;
        }

        public void Clear()
        {
            list.Clear();
        }

        public void Remove(IAudioCategory value)
        {
            // The cast throws InvalidCastException for an IAudioCategory that is not a
            // MusicCategory; null passes the cast.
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
        /// Goes through the non-generic ICollection view of the list, so the target array may have
        /// any element type the items can be stored in.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            ((ICollection)list).CopyTo(array, index);
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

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

        /// <summary>
        /// Lookup by title is not offered; this throws NotSupportedException.
        /// </summary>
        public IAudioCategory Find(string title)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
