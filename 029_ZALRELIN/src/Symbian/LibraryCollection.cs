using System;
using System.Collections.Generic;
using A;
using ZALRELIN.Device;

namespace Symbian
{
    internal class LibraryCollection : List<CAI>, NZH, ISyncVersioned
    {
        private NokiaDevice link;
        private ZGK syncState;
        private int syncVersion;

        internal LibraryCollection(NokiaDevice link)
        {
            this.link = link;
            syncVersion = 0;
        }

        public IDeviceTask Z(SyncCompletedHandler handler, object userData)
        {
            return null;
        }

        public CAI I()
        {
            throw new NotSupportedException();
        }

        public CAI I(string name)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the first library whose BE matches name ignoring case, or null. A null name
        /// matches a library whose name is null, because string.Compare treats two nulls as equal.
        /// </summary>
        public CAI OD(string name)
        {
            foreach (CAI library in this)
            {
                if (string.Compare(library.BE, name, true) == 0)
                {
                    return library;
                }
            }
            return null;
        }

        public DHK BB
        {
            get
            {
                return (DHK)3;
            }
        }

        public ZGK SyncState
        {
            get
            {
                return syncState;
            }
            internal set
            {
                syncState = value;
            }
        }

        public int SyncVersion
        {
            get
            {
                return syncVersion;
            }
        }

        public AHK CB
        {
            get
            {
                return (AHK)0;
            }
        }

        /// <summary>
        /// Forwards to List.RemoveAt, so an index outside the list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        void NZH.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        CAI NZH.this[int index]
        {
            get
            {
                return base[index];
            }
        }
    }
}
