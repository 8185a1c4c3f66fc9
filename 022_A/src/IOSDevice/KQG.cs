/*
 * Holds the device's playlists as FQG items. Creating a playlist asks the device for a new id,
 * builds the list flagged New, and adds it locally. Lookups find the master list, creating one if
 * missing, or a list by path. After a Delete or Update sync, the list's host is reattached so it
 * can reach the device again.
 */
using System.Collections;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace IOSDevice
{
    internal class KQG : DataItemList<FQG, CDI>, EDI, ICollection, IEnumerable, HWH
    {
        #region Fields
        CQG device;
        #endregion
        #region Constructors
        internal KQG(CQG device)
        {
            this.device = device;
        }
        #endregion

        #region EDI Members
        /// <summary>
        /// The returned success flag is not checked; newId is used as given.
        /// </summary>
        public CDI I(string name, EYH category)
        {
            long newId;
            bool created = ((APG)device).NHB.TB(out newId);

            FQG newPlaylist = new FQG(
                newId, name, category, QXH.Readable | QXH.Writable | QXH.New);
            Add(newPlaylist);
            return newPlaylist;
        }

        public FQG IBB
        {
            get
            {
                foreach (FQG playlist in (IEnumerable<CDI>)this)
                {
                    if (playlist.Category == EYH.Master)
                    {
                        return playlist;
                    }
                }
                FQG newList = (FQG)this.I(MRG.I(82561), EYH.Master);

                return newList;
            }
        }
        CDI EDI.IBB
        {
            get
            {
                return IBB;
            }
        }
        /// <summary>
        /// Compares path to name ignoring case. Returns the first match, or null.
        /// </summary>
        public FQG OD(string name)
        {
            foreach (FQG playlist in (IEnumerable<CDI>)this)
            {
                if (string.Compare(playlist.LB, name, true) == 0) return playlist;
            }

            return null;
        }
        CDI EDI.OD(string name)
        {
            return OD(name);
        }

        /// <summary>
        /// After the base handling, Delete and Update syncs point the list's IAB back at this
        /// collection.
        /// </summary>
        protected override void OL(NWH e)
        {
            base.OL(e);
            if (e.SyncMethod == JWH.Delete || e.SyncMethod == JWH.Update)
            {
                FQG list = (FQG)e.SyncItem;
                list.IAB = this;
            }
        }
        #endregion


        /// <summary>
        /// Gets the Device.
        /// </summary>
        public CQG NHB
        {
            get
            {
                return device;
            }
        }

        void EDI.Clear()
        {
            base.Clear();
        }

        bool EDI.RN(CDI item)
        {
            return base.Remove(item);
        }

        void EDI.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        CDI EDI.this[int index]
        {
            get
            {
                return base[index];
            }
        }
    }
}
