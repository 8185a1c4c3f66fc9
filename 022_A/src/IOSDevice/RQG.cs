/*
 * Holds the device's tracks as VQG items. Tracks can be found by numeric id or by path. Creating a
 * track asks the device for an id first, and the track is added only if that succeeds. After a
 * Delete or Update sync, each synced track's host is set back to this list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace IOSDevice
{
    internal class RQG : DataItemList<VQG, IDI>, HDI, HWH, IEnumerable, ICollection
    {
        QQG device;
        public RQG(QQG device)
        {
            this.device = device;
        }

        #region IMediaItemList Members

        /// <summary>
        /// Unboxes straight to long, so a boxed int or any other type throws InvalidCastException.
        /// </summary>
        IDI HDI.OD(object deviceID)
        {
            return this.OD((long)deviceID);
        }

        public IDI OD(long deviceId)
        {
            foreach (VQG track in (IEnumerable<IDI>)this)
            {
                if (track.TB == deviceId)
                {
                    return track;
                }
            }

            return null;
        }
        /// <summary>
        /// Uses a case-sensitive, culture-aware comparison, unlike the playlist lookup in KQG,
        /// which ignores case.
        /// </summary>
        public IDI OD(string saveFilePath)
        {
            foreach (VQG track in (IEnumerable<IDI>)this)
            {
                if (string.Compare(track.LB, saveFilePath) == 0)
                {
                    return track;
                }
            }

            return null;
        }
        public IDI I(string name)
        {
            return this.I(name, (MediaCategoryType)1);
        }
        /// <summary>
        /// Returns null if the device fails to create the track; otherwise newId is given to the track as returned.
        /// </summary>
        public IDI I(string name, MediaCategoryType category)
        {
            // Built before the device call but added only once an id is obtained; ND then assigns
            // that id.
            VQG track = new VQG(name, category);
            long newId;
            bool created = ((APG)device).NHB.NB(out newId, IPG.NHB(category));
            if (!created)
            {
                return null;
            }
            
            track.ND(newId);
            this.Add(track);
            return track;
        }
        /// <summary>
        /// Always returns null.
        /// </summary>
        public IDI I(string p, string p_2)
        {
            return null;
        }

        /// <summary>
        /// Rehosts Delete and Update synced tracks here so they can reach the device again.
        /// </summary>
        protected override void OL(NWH e)
        {
            base.OL(e);
            if (e.SyncMethod == JWH.Delete || e.SyncMethod == JWH.Update)
            {
                VQG track = (VQG)e.SyncItem;
                track.IAB = this;
            }
        }
        #endregion
        /// <summary>
        /// Gets the Device.
        /// </summary>
        public QQG NHB
        {
            get
            {
                return device;
            }
        }

        bool HDI.QN(IDI item)
        {
            return base.Contains(item);
        }

        void HDI.Clear()
        {
            base.Clear();
        }

        bool HDI.RN(IDI item)
        {
            return base.Remove(item);
        }

        void HDI.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IDI HDI.this[int index]
        {
            get
            {
                return base[index];
            }
        }
    }
}
