/*
 * Keeps the photo folders built during a scan and finds them by full path or by category. The
 * path-based NHB reuses a folder whose LB matches ignoring case, while the title-and-path NHB
 * always adds a new one. IBB returns the DisplayPicture folder, creating and marking a default one
 * when none is listed.
 */
using System;
using System.Collections.Generic;

namespace VelvaVel.DeviceSymbian
{
    internal class NokiaPhotoFolderList : ZALRELIN.Device.DataItemList<NokiaPhotoFolder, QDI>, RDI, System.Collections.ICollection, System.Collections.IEnumerable, HWH
    {
        NokiaPhotoManager device;

        public NokiaPhotoFolderList(NokiaPhotoManager device)
        {
            this.device = device;
        }

        public QDI NHB(ABI info, EYH category)
        {
            // The lookup key is info.Z. A second directory with the same path, in any case,
            // returns the first folder, and that folder's category is left unchanged.
            QDI folder = this.OD(info.Z);
            if (folder == null)
            {
                folder = new NokiaPhotoFolder(info, category);
                this.Add(folder);
            }
            return folder;
        }

        public QDI NHB(string title, string path, EYH category)
        {
            QDI folder = new NokiaPhotoFolder(title, path, category);
            this.Add(folder);
            return folder;
        }

        public NokiaPhotoFolder NHB()
        {
            // The first match wins; any later DisplayPicture folder is never returned here.
            foreach (NokiaPhotoFolder fold in this)
                if (fold.Category == EYH.DisplayPicture)
                    return fold;
            return null;
        }

        public NokiaPhotoFolder IBB
        {
            get
            {
                NokiaPhotoFolder fold = NHB();
                if (fold == null)
                {
                    // The base path from the manager's store chain is joined directly with
                    // "Photos"; no separator is added here. The new folder is added to the list
                    // and marked with AU.
                    string realcard = device.ZQ.PS.CC.UQ.CB + @"Photos";
                    fold = new NokiaPhotoFolder(@"My Device", realcard, EYH.DisplayPicture);
                    this.Add(fold);
                    fold.AU();
                }
                return fold;
            }
        }

        QDI RDI.IBB
        {
            get
            {
                return this.IBB;
            }
        }

        /// <summary>
        /// Case-insensitive match on LB; returns null when no folder has that path.
        /// </summary>
        public QDI OD(string path)
        {
            foreach (NokiaPhotoFolder fold in this)
                if (String.Compare(fold.LB, path, true) == 0)
                    return fold;
            return null;
        }

        public QDI I(string name, EYH category)
        {
            throw new NotSupportedException();
        }

        void RDI.Clear()
        {
            this.Clear();
        }

        bool RDI.RN(QDI item)
        {
            return this.Remove(item);
        }

        void RDI.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        QDI RDI.get_SN(int index)
        {
            return this[index];
        }
    }
}
