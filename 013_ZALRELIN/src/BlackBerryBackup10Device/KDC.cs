/*
 * Item list of one HDC album; it holds JDC entries that are created through PCI.I and found or
 * removed by object id.
 */
namespace BlackBerryBackup10Device
{
    using BlackBerryBackupDevice.Types;
    using Multimedia.Device.MTP;
    using System.Collections;
    using System.Collections.Generic;
    using ZALRELIN = Multimedia;

    internal class KDC : ZALRELIN.Device.DataItemList<JDC, OCI>, PCI, ICollection, IEnumerable, HWH
    {
        private HDC album;

        public KDC(HDC album)
        {
            this.album = album;
        }

        OCI PCI.I(object id)
        {
            // Unboxes the id to int, so any other boxed type throws. The id becomes the entry's
            // KL, not its TB.
            JDC item = new JDC((int)id);
            base.Add(item);
            return item;
        }

        public OCI QL(object id)
        {
            // Compares against TB, the random id set by JDC. int.Equals(object) matches only a
            // boxed int of the same value.
            foreach (JDC item in (IEnumerable<OCI>)this)
            {
                if (item.TB.Equals(id))
                {
                    return item;
                }
            }
            return null;
        }

        public bool SL(object id)
        {
            // Walks from the end, removes only the highest-index match, and then stops.
            for (int index = base.Count - 1; index >= 0; index--)
            {
                OCI item = base[index];
                if (((IObjectIdentifiable)item).TB.Equals(id))
                {
                    base.RemoveAt(index);
                    return true;
                }
            }
            return false;
        }

        bool PCI.QN(OCI item) => base.Contains(item);

        void PCI.Clear() => base.Clear();

        bool PCI.RN(OCI item) => base.Remove(item);

        void PCI.RemoveAt(int index) => base.RemoveAt(index);

        OCI PCI.this[int index] => base[index];
    }
}
