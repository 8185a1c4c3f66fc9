/*
 * Keeps an ordered list of FDC entries behind the JDI and ICollection interfaces; lookup by title
 * is not supported.
 */
namespace BlackBerryBackup10Device
{
    using BlackBerryBackupDevice;
    using BlackBerryBackupDevice.DataTypes;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    internal class EDC : JDI, ICollection, IEnumerable
    {
        private List<FDC> items;

        public EDC()
        {
            this.items = new List<FDC>();
        }

        /// <summary>
        /// Returns the position the item takes, which is the count before adding, so the first item
        /// gets 0.
        /// </summary>
        public int I(FDC item)
        {
            int index = this.items.Count;
            this.items.Add(item);
            return index;
        }

        public void Clear()
        {
            this.items.Clear();
        }

        /// <summary>
        /// Casts to FDC, so another KDI type throws InvalidCastException; an item that is not in
        /// the list is ignored.
        /// </summary>
        public void RN(KDI item)
        {
            this.items.Remove((FDC)item);
        }

        public void RemoveAt(int index)
        {
            this.items.RemoveAt(index);
        }

        [IndexerName("SN")]
        public KDI this[int index] => this.items[index];

        public void CopyTo(Array array, int index)
        {
            ((ICollection)this.items).CopyTo(array, index);
        }

        public IEnumerator GetEnumerator() => this.items.GetEnumerator();

        /// <summary>
        /// Casts the same way as RN before asking the list.
        /// </summary>
        public bool QN(KDI item) => this.items.Contains((FDC)item);

        public int Count => this.items.Count;

        public bool IsSynchronized => ((ICollection)this.items).IsSynchronized;

        public object SyncRoot => ((ICollection)this.items).SyncRoot;

        public KDI OD(String title)
        {
            throw new NotSupportedException();
        }
    }
}
