/*
 * Holds the entries of one playlist and marks the playlist as changed when entries are added,
 * removed or reset. Entries are created with AddEntry, and they are found and removed by their
 * unique id. The ICI members unbox their object keys as Guid and forward to these methods or to
 * the base list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace A
{
    /// <summary>
    /// Entries of a sync session.
    /// </summary>
    internal class QSyncSessionEntryManager : ZALRELIN.Device.DataItemList<QSyncSessionEntry, JCI>, ICI, ICollection, IEnumerable
    {
        private QSyncSessionItem m_sessionItem;

        internal QSyncSessionEntryManager(QSyncSessionItem sessionItem)
        {
            this.m_sessionItem = sessionItem;
        }

        protected override void OL(NWH e)
        {
            // Base handling runs first. Then, as with the album's media handler, a structural
            // change calls BAB on the owning playlist, but only while its FAB reads Unchanged.
            base.OL(e);
            JWH changeType = e.I;
            if (changeType == JWH.Reset || changeType == JWH.ItemRemoved || changeType == JWH.ItemAdded)
            {
                if (this.m_sessionItem.FAB == IWH.Unchanged)
                {
                    this.m_sessionItem.BAB();
                }
            }
        }

        JCI ICI.I(object folderId, object mediaId)
        {
            // Both keys must be boxed Guids; anything else fails on the unboxing cast.
            return this.AddEntry((Guid)folderId, (Guid)mediaId);
        }

        public QSyncSessionEntry AddEntry(Guid folderId, Guid mediaId)
        {
            // New entries are flagged new and get order 0 and a fresh Guid.
            QSyncSessionEntry entry = new QSyncSessionEntry(this.m_sessionItem, folderId, mediaId, true);
            Add(entry);
            return entry;
        }

        JCI ICI.QL(object key)
        {
            return this.Find((Guid)key);
        }

        public JCI Find(Guid key)
        {
            foreach (JCI item in (IEnumerable<JCI>)this)
            {
                QSyncSessionEntry entry = (QSyncSessionEntry)item;
                if (entry.UniqueId == key)
                {
                    return entry;
                }
            }
            return null;
        }

        bool ICI.SL(object key)
        {
            return this.RemoveByKey((Guid)key);
        }

        public bool RemoveByKey(Guid key)
        {
            // Scans from the end and stops at the first hit, so with duplicate ids only the last
            // one is removed. For example, matches at indexes 1 and 4 remove index 4 and return
            // true. An empty list returns false.
            for (int i = base.Count - 1; i >= 0; i--)
            {
                QSyncSessionEntry entry = this[i];
                if (entry.UniqueId == key)
                {
                    base.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Hides the base indexer to return QSyncSessionEntry; the getter's cast throws if some
        /// other JCI was stored.
        /// </summary>
        public new QSyncSessionEntry this[int index]
        {
            get
            {
                return (QSyncSessionEntry)base[index];
            }
            set
            {
                base[index] = value;
            }
        }

        bool ICI.QN(JCI item)
        {
            return base.Contains(item);
        }

        void ICI.Clear()
        {
            base.Clear();
        }

        bool ICI.RN(JCI item)
        {
            return base.Remove(item);
        }

        void ICI.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        JCI ICI.this[int index]
        {
            get
            {
                return base[index];
            }
        }
    }
}
