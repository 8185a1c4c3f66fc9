/*
 * Represents a device directory as a photo album that holds a NokiaPhotoList of its pictures. The
 * record keeps an id, a title and the directory path. The file-info constructor sets the id from
 * the category, while the title-and-path constructor leaves it 0. Renaming through Title rewrites
 * the stored path as well. The thumbnail and transfer members throw NotSupportedException, and AB
 * returns null.
 */
using System;
using System.IO;

using WUL.Localization;

namespace VelvaVel.DeviceSymbian
{
    internal class NokiaPhotoFolder : GTB<NokiaPhotoFolder.FolderRecord>, QDI, CYH, AYH, IEditableTitle, IRecordTitle, IObjectIdentifiable, IDeviceItem, ISyncItem, ECI, IThumbnailSource
    {
        NokiaPhotoList mediaFiles;
        EYH category;
        QXH location;

        public NokiaPhotoFolder(ABI info, EYH category)
        {
            this.BT.EB(0, info.I, info.Z);

            this.category = category;
            // Fixed ids by category: DisplayPicture gets 3, Current gets 4, and any other category
            // gets 0.
            switch (category)
            {
                case EYH.DisplayPicture:
                    BT.I = 3;
                    break;
                case EYH.Current:
                    BT.I = 4;
                    break;
                default:
                    BT.I = 0;
                    break;

            }
            // The photo list gets this folder, so every photo it creates points back here.
            this.mediaFiles = new NokiaPhotoList(this);

            location = QXH.Local;
        }

        public NokiaPhotoFolder(string title, string path, EYH category)
        {
            this.BT.EB(0, title, path);

            this.category = category;

            this.mediaFiles = new NokiaPhotoList(this);

            location = QXH.Local;
        }

        public NokiaPhotoList HBB
        {
            get
            {
                return this.mediaFiles;
            }
        }

        IAlbumPhotoCollection QDI.HBB
        {
            get
            {
                return this.mediaFiles;
            }
        }

        public string Title
        {
            get
            {
                return BT.et;
            }
            set
            {
                // String.Compare is case-sensitive here, so a change of case alone still rewrites
                // the path.
                if (String.Compare(value, BT.et) != 0)
                {
                    BT.et = value;
                    // Keeps the parent directory and replaces the last segment. For example, the
                    // path "E:\Images\Old" with the value "New" becomes "E:\Images\New". Only the
                    // stored path changes.
                    BT.Z = System.IO.Path.GetDirectoryName(BT.Z) + @"\" + value;
                }
            }
        }

        public string LB
        {
            get
            {
                return BT.Z;
            }
            set
            {
                BT.Z = value;
            }
        }

        public EYH Category
        {
            get
            {
                return category;
            }
        }

        public BYH Kind
        {
            get
            {
                return BYH.Default;
            }
        }

        public QXH OB
        {
            get
            {
                return location;
            }
        }

        public object TB
        {
            get
            {
                return BT.I;
            }
            set
            {
                // TryParse stores 0 when the value's text is not an integer; "abc", for example,
                // gives id 0.
                if (BT != null)
                    int.TryParse(value.ToString(), out BT.I);
            }
        }


        #region IWXI Members

        public IDeviceTask AB(ZALRELIN.Device.SyncItemCompletedHandler itemCompleted, object state)
        {
            return null;
        }

        #endregion

        #region IMediaPhoto Members

        public IDeviceTask HB(IDataTarget target, System.Drawing.Size size, ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            throw new NotSupportedException();
        }

        public IDeviceTask IB(IDataSource target, ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            throw new NotSupportedException();
        }

        #endregion

        public class FolderRecord : HTB
        {
            public int I;
            public string et;
            /// <summary>
            /// directory path
            /// </summary>
            public string Z;

            public FolderRecord()
            {
            }

            /// <summary>
            /// Sets all three fields at once. Both constructors call it with id 0; only the first
            /// constructor then replaces the id by category.
            /// </summary>
            public void EB(int id, string title, string path)
            {
                this.I = id;
                et = title;
                this.Z = path;
            }
        }
    }
}
