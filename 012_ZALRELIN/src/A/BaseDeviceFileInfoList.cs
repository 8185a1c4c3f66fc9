/*
 * Keeps the device's file and folder entries in a typed data-item list and exposes them through
 * the YAI and PJL views. The public members take PJL items, turn each one into a stored item with
 * TXB.I, and then add, look up or remove it. The explicit YAI members pass VAI items straight to
 * the base list. The owner and device are fixed by the constructor. The sync state is exposed
 * read-only, and nothing in this class assigns it.
 */
namespace A
{
    using MobileDevice;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using ZALRELIN;
    using ZALRELIN.Device;

    public class BaseDeviceFileInfoList : ZALRELIN.Device.DataItemList<BaseDeviceFileSystemInfo, VAI>, YAI, System.Collections.ICollection, System.Collections.IEnumerable, HWH, ILoadable, IEditable, ISyncVersioned, ICommittable
    {
        private AHK _owner;
        private DHK _device;
        protected ZGK _syncState;

        /// <summary>
        /// Runs a linear scan and returns the first entry whose SG equals path by ordinal string
        /// comparison. It returns null when nothing matches, so the cost grows with the length of
        /// the list.
        /// </summary>
        public VAI OD(string path)
        {
            using (IEnumerator<VAI> enumerator = (this as IEnumerable<VAI>).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    VAI current = enumerator.Current;
                    if (((PJL)current).SG == path)
                    {
                        return current;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The item is converted with TXB.I before it is stored. QN and RN convert the same way, so
        /// their comparisons are made against converted values rather than the PJL passed in.
        /// </summary>
        public void I(PJL item)
        {
            base.Add(TXB.I(item));
        }

        public bool QN(PJL item)
        {
            return base.Contains(TXB.I(item));
        }

        /// <summary>
        /// Goes through the non-generic Array overload of CopyTo, so items is filled starting at
        /// index.
        /// </summary>
        public void YGB(PJL[] items, int index)
        {
            base.CopyTo((Array)items, index);
        }

        public bool RN(PJL item)
        {
            return base.Remove(TXB.I(item));
        }

        /// <summary>
        /// The explicit YAI members skip the TXB.I conversion because they already receive stored
        /// VAI items.
        /// </summary>
        bool YAI.QN(VAI item)
        {
            return base.Contains(item);
        }

        void YAI.Clear()
        {
            base.Clear();
        }

        bool YAI.RN(VAI item)
        {
            return base.Remove(item);
        }

        void YAI.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        VAI YAI.this[int index]
        {
            get
            {
                return base[index];
            }
        }

        public BaseDeviceFileInfoList(AHK owner, DHK device)
        {
            this._owner = owner;
            this._device = device;
        }

        public DHK BB
        {
            get
            {
                return this._device;
            }
        }

        public AHK CB
        {
            get
            {
                return this._owner;
            }
        }

        public ZGK SyncState
        {
            get
            {
                return this._syncState;
            }
        }
    }
}
