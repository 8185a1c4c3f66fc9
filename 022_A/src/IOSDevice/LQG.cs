/*
 * Holds the tracks of one playlist (branch). It creates new JQG items with ids from the device and
 * rehosts tracks on branch after Delete or Update syncs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace IOSDevice
{
    internal class LQG : DataItemList<JQG, BDI>, DDI,
        ICollection, IEnumerable,
        HWH
    {
        FQG branch;
        public LQG(FQG branch)
        {
            this.branch = branch;
        }

        #region IPlaylistTrackList Members

        public BDI I(string name)
        {
            return this.I(name, (MediaCategoryType)2);
        }

        /// <summary>
        /// Gets an id in the mapped category, then builds a JQG using name as its path. For name
        /// "song.mp3" the Title is "song", DateAdded is now, and the item is flagged New.
        /// </summary>
        public BDI I(string name, MediaCategoryType category)
        {
            long newId;
            bool created = ((APG)branch.NHB).NHB.NB(out newId, IPG.NHB(category));

            JQG newTrack = new JQG(
                newId, name, category, DateTime.Now);

            Add(newTrack);
            return newTrack;
        }
        #endregion

        /// <summary>
        /// Sets IAB to branch so the synced track can reach the device through its playlist.
        /// </summary>
        protected override void OL(NWH e)
        {
            base.OL(e);
            if (e.SyncMethod == JWH.Delete || e.SyncMethod == JWH.Update)
            {
                JQG track = (JQG)e.SyncItem;
                track.IAB = branch;
            }
        }

        void DDI.Clear()
        {
            base.Clear();
        }

        bool DDI.RN(BDI item)
        {
            return base.Remove(item);
        }

        void DDI.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        BDI DDI.this[int index]
        {
            get
            {
                return base[index];
            }
        }
    }
}
