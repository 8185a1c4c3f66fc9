/*
 * Album list of a photo device, holding HDC albums and exposing them through KCI with int ids.
 * Only lookup and the base list operations work. Creating an album and syncing throw
 * NotSupportedException, and the load hook reports success without reading anything.
 */
namespace BlackBerryBackup10Device
{
    using BlackBerryBackup10Device.Types;
    using Multimedia.Device.MTP;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using ZALRELIN = Multimedia;

    internal class LDC : OUB<HDC, LCI>, KCI, ICollection, IEnumerable, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
    {
        private ADC owner;

        public LDC(ADC owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Unboxes the id to int, so ids of any other type throw InvalidCastException.
        /// </summary>
        LCI KCI.OD(object id) => this.OD((int)id);

        /// <summary>
        /// Returns the first album in list order that has this id, or null.
        /// </summary>
        public HDC OD(int id)
        {
            foreach (HDC album in (IEnumerable<LCI>)this)
            {
                if (album.TB == id)
                {
                    return album;
                }
            }
            return null;
        }

        public DHK BB => DHK.ReadWrite;

        public LCI I(String title)
        {
            throw new NotSupportedException();
        }

        public IDeviceTask AB(ZALRELIN.Device.SyncCompletedHandler completed, ZALRELIN.Device.SyncItemCompletedHandler itemCompleted, Object state)
        {
            throw new NotSupportedException();
        }

        public IDeviceTask AB(ZALRELIN.Device.SyncCompletedHandler completed, Object state)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns true at once, so a load leaves the list as it is.
        /// </summary>
        protected override bool XQ(ITK task, Object state)
        {
            return true;
        }

        bool KCI.QN(LCI item)
        {
            return base.Contains(item);
        }

        void KCI.Clear()
        {
            base.Clear();
        }

        bool KCI.RN(LCI item)
        {
            return base.Remove(item);
        }

        void KCI.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        LCI KCI.this[int index] => base[index];
    }
}
