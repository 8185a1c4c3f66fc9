/*
 * Keeps the albums of one backup device and finds them by category or by name with linear scans.
 * The Library album is created on demand the first time it is asked for and not found, whereas the
 * CameraRoll album is only looked up. The RDI members forward straight to the base list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace A
{
    /// <summary>
    /// Collection of the information items (albums) of a backup.
    /// </summary>
    internal class QInformationItemManager : ZALRELIN.Device.DataItemList<QInformationItem, QDI>, RDI, ICollection, IEnumerable, HWH
    {
        private iTunesBackupDevice m_backupDevice;

        internal QInformationItemManager(iTunesBackupDevice parentBackupDevice)
        {
            this.m_backupDevice = parentBackupDevice;
        }

        public QDI AddNew(string title, EYH category)
        {
            // Returns the Library album, which the LibraryItem getter adds when it is missing.
            return this.LibraryItem;
        }

        /// <summary>
        /// Makes sure the default items are loaded.
        /// </summary>
        public void EnsureDefaultItems()
        {
            // Reading LibraryItem adds a Library album when none exists. Reading CameraRollItem
            // only searches, so no CameraRoll album is created here.
            QInformationItem informationItem = this.LibraryItem;
            informationItem = this.CameraRollItem;
        }

        public QInformationItem CameraRollItem
        {
            get
            {
                // Returns the first CameraRoll album in list order, or null when there is none.
                foreach (QDI dataItem in (IEnumerable<QDI>)this)
                {
                    QInformationItem informationItem = (QInformationItem)dataItem;
                    if (informationItem.Category == EYH.CameraRoll)
                    {
                        return informationItem;
                    }
                }
                return null;
            }
        }

        QDI RDI.IBB
        {
            get
            {
                return this.CameraRollItem;
            }
        }

        /// <summary>
        /// The library item; it is created when it is missing.
        /// </summary>
        public QInformationItem LibraryItem
        {
            get
            {
                foreach (QDI dataItem in (IEnumerable<QDI>)this)
                {
                    QInformationItem informationItem = (QInformationItem)dataItem;
                    if (informationItem.Category == EYH.Library)
                    {
                        return informationItem;
                    }
                }
                // A missing Library album is created with id 0 and a fresh Guid, added to the
                // list, and then AU is called on it. A second read therefore finds this album
                // instead of creating another.
                QInformationItem libraryItem = new QInformationItem(this.m_backupDevice, 0, Guid.NewGuid(), BJN.I(TDH.I(10048), TDH.I(10081)), EYH.Library);
                base.ListAdd(libraryItem);
                libraryItem.AU();
                return libraryItem;
            }
        }

        public QInformationItem FindByName(string name)
        {
            foreach (QDI dataItem in (IEnumerable<QDI>)this)
            {
                QInformationItem informationItem = (QInformationItem)dataItem;
                // The comparison ignores case and follows the current culture. The first match in
                // list order wins, and null is returned when nothing matches.
                if (string.Compare(informationItem.Name, name, true) == 0)
                {
                    return informationItem;
                }
            }
            return null;
        }

        QDI RDI.OD(string name)
        {
            return this.FindByName(name);
        }

        void RDI.Clear()
        {
            base.Clear();
        }

        bool RDI.RN(QDI item)
        {
            return base.Remove(item);
        }

        void RDI.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        QDI RDI.this[int index]
        {
            get
            {
                return base[index];
            }
        }
    }
}
